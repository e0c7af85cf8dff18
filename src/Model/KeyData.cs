namespace CCCT.Model
{
    /// <summary>
    /// One key of a config card: a profile key (array index 0-7) or the OSDP key (200).
    /// </summary>
    public class KeyData
    {
        public enum keyType { Crypto1, AES128 }

        private string _keyString = "";

        public byte KeyDataArrayIndex { get; set; }

        public keyType KeyType { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The hex text as typed, kept unchanged; null is kept as "" (no key).
        /// </summary>
        public string KeyString
        {
            get
            {
                return _keyString;
            }
            set
            {
                _keyString = value ?? "";
            }
        }

        /// <summary>
        /// The bytes of KeyString; setting them, as the card parser does, sets KeyString to their
        /// hex.
        /// </summary>
        public byte[] KeyBytes
        {
            get
            {
                return StringToHex.ToByteArray(KeyString);
            }
            set
            {
                KeyString = StringToHex.ToString(value);
            }
        }

        public byte KeyBytesLength
        {
            get
            {
                return (byte)KeyBytes.Length;
            }
        }

        /// <summary>
        /// Hex length of a whole key of this type: 12 for Crypto1 (6 bytes), 32 for AES128.
        /// </summary>
        public int KeyStringLength
        {
            get
            {
                return KeyType == keyType.AES128 ? 32 : 12;
            }
        }

        public int version { get; set; }
    }
}
