using System;

namespace CCCT.Model
{
    /// <summary>
    /// Converts between hex text, two digits a byte, and bytes. The inverted forms reverse the byte
    /// order: a DESFire application id is stored low byte first.
    /// </summary>
    public static class StringToHex
    {
        /// <summary>
        /// Digits of either case; null or "" gives an empty array.
        /// </summary>
        public static byte[] ToByteArray(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return new byte[0];
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Upper-case hex; null gives null.
        /// </summary>
        public static string ToString(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        public static byte[] ToByteArrayInverted(string hex)
        {
            byte[] bytes = ToByteArray(hex);
            Array.Reverse(bytes);
            return bytes;
        }

        public static string ToStringInverted(byte[] bytes)
        {
            byte[] reversed = (byte[])bytes.Clone();
            Array.Reverse(reversed);
            return ToString(reversed);
        }
    }
}
