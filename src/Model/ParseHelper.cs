namespace CCCT.Model
{
    /// <summary>
    /// Reads one tagged parameter of a card command: a tag byte, then a size marker
    /// (cardCommand.size_int8 to size_int64) followed by that many value bytes, low byte first.
    /// </summary>
    public static class ParseHelper
    {
        public static int GetIntParam(byte[] buf, int index, ref int length)
        {
            return (int)GetUIntParam(buf, index, ref length);
        }

        /// <summary>
        /// Returns the unsigned value and sets length to the bytes the parameter takes, tag
        /// included. A byte below the size markers is a plain length instead (as in 0x61 0x00 or
        /// 0x65 n): length is 2 plus that byte and the value is 0.
        /// </summary>
        public static uint GetUIntParam(byte[] buf, int index, ref int length)
        {
            int count;
            switch (buf[index + 1])
            {
                case cardCommand.size_int8:
                    count = 1;
                    break;
                case cardCommand.size_int16:
                    count = 2;
                    break;
                case cardCommand.size_int32:
                    count = 4;
                    break;
                case cardCommand.size_int64:
                    count = 8;
                    break;
                default:
                    length = 2 + buf[index + 1];
                    return 0;
            }

            ulong value = 0;
            for (int i = count - 1; i >= 0; i--)
            {
                value = (value << 8) | buf[index + 2 + i];
            }
            length = 2 + count;
            return (uint)value;
        }
    }
}
