namespace CCCT.Model
{
    public static class ByteExtension
    {
        /// <summary>
        /// 1 when the bit (0 the lowest) is set in value, else 0.
        /// </summary>
        public static int IsBitSet(byte value, int bit)
        {
            return (value >> bit) & 1;
        }
    }
}
