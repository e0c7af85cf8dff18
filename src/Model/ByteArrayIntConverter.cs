namespace CCCT.Model
{
    /// <summary>
    /// Writes numbers into command buffers low byte first, the order ParseHelper reads them in.
    /// </summary>
    public static class ByteArrayIntConverter
    {
        public static void ByteArrayBytesFromInt(ref byte[] buffer, int value, int offset, int count)
        {
            ByteArrayBytesFromUInt(ref buffer, (uint)value, offset, count);
        }

        public static void ByteArrayBytesFromUInt(ref byte[] buffer, uint value, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                buffer[offset + i] = (byte)(value >> (8 * i));
            }
        }
    }
}
