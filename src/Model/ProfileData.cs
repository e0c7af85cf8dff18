/*
 * Models one card-reading profile and converts it to and from the tagged byte commands of a config
 * card. getCardBytes writes a header holding the card type, then action, data format, memory
 * location, communication mode, key indices and diversify value as each case needs, and closes
 * with the end command. setFromCardBytes walks the same tags back into the properties and only
 * then resolves the card type. The card type drives which fields are written and copied.
 * CardAuthStoreIndex also decides between Classic and PlusSL1 when the type is read back.
 */
using System;

namespace CCCT.Model
{
    public class ProfileData
    {
        public enum action { ReadUID, Suppress, ReadMemory }
        public enum cardType { Ultralight, Classic, PlusSL1, PlusSL2, PlusSL3, DesFire, VCA }
        public enum communication { Plain, PlainMAC, Encrypted }
        public enum dataFormat { AsIs, BitSwap, ByteSwap }

        /// <summary>
        /// Starts true and stays true only while parsing meets nothing but clearOption, end or
        /// unknown tags.
        /// </summary>
        private bool _readClearCommandOnly = true;

        public ProfileData()
        {
            // -1 means no card authentication index, so SetCardType maps the Classic command to
            // Classic rather than PlusSL1.
            CardAuthStoreIndex = -1;
        }

        public cardType CardType { get; set; }

        public void SetCardType(byte cmdIndex)
        {
            switch (cmdIndex)
            {
                case cardCommand.profileUltralight: CardType = cardType.Ultralight; break;
                // Classic and PlusSL1 share one command index, so CardAuthStoreIndex must already
                // be set before this call. An index that matches no case leaves CardType
                // unchanged.
                case cardCommand.profileClassic: if (CardAuthStoreIndex == -1) CardType = cardType.Classic; else CardType = cardType.PlusSL1; break;
                case cardCommand.profileVCA: CardType = cardType.VCA; break;
                case cardCommand.profilePlusSL2: CardType = cardType.PlusSL2; break;
                case cardCommand.profilePlusSL3: CardType = cardType.PlusSL3; break;
                case cardCommand.profileDesFire: CardType = cardType.DesFire; break;
            }
        }

        public byte cmdIndex
        {
            get
            {
                switch (CardType)
                {
                    // PlusSL1 maps back to profileClassic, so a round trip relies on
                    // CardAuthStoreIndex to restore it.
                    case cardType.Ultralight: return cardCommand.profileUltralight;
                    case cardType.Classic: return cardCommand.profileClassic;
                    case cardType.PlusSL1: return cardCommand.profileClassic;
                    case cardType.PlusSL2: return cardCommand.profilePlusSL2;
                    case cardType.PlusSL3: return cardCommand.profilePlusSL3;
                    case cardType.DesFire: return cardCommand.profileDesFire;
                    case cardType.VCA:     return cardCommand.profileVCA;
                }
                return cardCommand.profileUltralight;
            }
        }

        public bool HasClearCommandOnly
        {
            get { return _readClearCommandOnly; }
            private set { _readClearCommandOnly = value; }
        }

        public action Action { get; set; }

        public bool Use { get; set; }

        public byte ActionCardCommand
        {
            // The value 1 stands for "not used" and reads back as Use false with ReadUID. For
            // example, 2 sets Use true with ReadMemory, and 0 sets Use true with ReadUID.
            get { return Use ? (byte)Action : (byte)1; }
            set { if (value == 1) { Use = false; Action = action.ReadUID; } else { Use = true; Action = (action)value; } }
        }

        public String Application { get; set; }

        public int? Block
        {
            // Sectors 0–31 have 4 blocks each, and higher sectors have 16 blocks starting at block
            // 128. For example, Sector 5 with block 2 gives 22, and Sector 33 with block 3 gives
            // 128+16+3=147. BlockInSector must have a value whenever Sector does.
            get { return Sector == null ? 4 : (Sector <= 31 && Sector != null ? 4 * Sector.Value + BlockInSector.Value : 128 + (Sector.Value - 32) * 16 + BlockInSector.Value); }  // 4 for UID
            set
            {
                if (value == null) { return; }
                // The inverse of the getter: 22 gives Sector 5 with block 2, and 147 gives
                // 147-128=19, so Sector 33 with block 3. A null value leaves both unchanged.
                if (value <= 31 * 4 + 3 && value != null) { Sector = value.Value / 4; BlockInSector = value.Value % 4; }  // Special case: Block is in a sector of a Classic card
                else { int block = value.Value - 128; Sector = 32 + block / 16; BlockInSector = block % 16; }            // Standard case otherwise
            }
        }

        public int? Sector { get; set; }

        public int? BlockInSector { get; set; }

        public int? FileID { get; set; }

        public int? Offset { get; set; }

        public int? Length { get; set; }

        public communication Communication { get; set; }

        private byte Mode
        {
            get
            {
                Byte bEncrypted = 0, bMAC = 0, bSessionKey = 0;
                switch (Communication)
                {
                    case communication.PlainMAC: bSessionKey = 1; bMAC = 1; break;
                    case communication.Encrypted: bEncrypted = 1; break;
                }
                // Plain gives 0, PlainMAC gives 1+2=3, and Encrypted gives 4.
                return (byte)(bSessionKey + (bMAC << 1) + (bEncrypted << 2));
            }
            set
            {
                int bMAC = 0, bSessionKey = 0, bEncrypted = 0;
                bMAC = ByteExtension.IsBitSet(value, 0);
                bSessionKey = ByteExtension.IsBitSet(value, 1);
                bEncrypted = ByteExtension.IsBitSet(value, 2);
                // Any set bit in 0–2 means a secured mode, and bit 2 selects Encrypted over
                // PlainMAC. For example, 3 gives PlainMAC, while 4 and 6 give Encrypted.
                if (bSessionKey == 0 && bMAC == 0 && bEncrypted == 0) Communication = communication.Plain;
                else
                    if (bEncrypted != 0) Communication = communication.Encrypted; else Communication = communication.PlainMAC;
            }
        }

        public Int32 ReadKeyStoreIndex { get; set; }

        public Int32 KeyCardIndex { get; set; }

        public Int32 CardAuthStoreIndex { get; set; }

        public Int32 Diversify { get; set; }

        public dataFormat DataFormat { get; set; }

        /// <summary>
        /// Emits a card type header, then action settings unless the card reads only the UID
        /// (ReadAllUID), and always ends with the 0x45 end marker. Block, FileID, Offset and Length
        /// must have values when ReadMemory is used.
        /// </summary>
        public byte[] getCardBytes(ConfigCard.cardProfileConfiguration cardProfileConfiguration, bool includeKeyData)
        {
            ByteArrayCollection bac = new ByteArrayCollection();

            // The parser expects this three-byte header and takes the card type from byte 2.
            bac.Add(new byte[] { cardCommand.profileCmd, cardCommand.size_int8, cmdIndex });
            bac.Add(new byte[] { cardCommand.clearOption, 0x00 });

            // ReadAllUID emits only the header and the end command.
            if (cardProfileConfiguration != ConfigCard.cardProfileConfiguration.ReadAllUID)
            {
                bac.Add(new byte[] { cardCommand.profileAction, cardCommand.size_int8, ActionCardCommand });
                if (Use)
                {
                    bac.Add(new byte[] { cardCommand.profileDataFormat, cardCommand.size_int8, (byte)DataFormat });
                    if (Action == action.ReadMemory)
                    {
                        if (CardType == cardType.DesFire)
                        {
                            // The tag is followed by a length of 3 and three application bytes.
                            // setFromCardBytes reads these back as 5 bytes in all.
                            bac.Add(new byte[] { cardCommand.profileApplication, 0x03 });
                            bac.Add(StringToHex.ToByteArrayInverted(Application));
                        }

                        // Byte 5 is actually unused, as we are using block rather than sector and block
                        if (CardType != cardType.DesFire) bac.Add(new byte[] { cardCommand.profileBlock, cardCommand.size_int8, (byte)Block.Value });
                        if (CardType == cardType.DesFire) bac.Add(new byte[] { cardCommand.profileFileID, cardCommand.size_int8, (byte)FileID.Value });

                        bac.Add(new byte[] { cardCommand.profileOffset, cardCommand.size_int8, (byte)Offset.Value });
                        bac.Add(new byte[] { cardCommand.profileLength, cardCommand.size_int8, (byte)Length.Value });
                        // Only Plus SL2, SL3 and DesFire carry a communication mode.
                        if (CardType == cardType.PlusSL2 || CardType == cardType.PlusSL3 || CardType == cardType.DesFire) bac.Add(new byte[] { cardCommand.profileMode, cardCommand.size_int8, Mode });                        

                        byte[] b = new byte[] { cardCommand.profileKeyStoreIndex, cardCommand.size_int16, 0, 0 };
                        Int32 ks = ReadKeyStoreIndex;
                        ByteArrayIntConverter.ByteArrayBytesFromInt(ref b, ReadKeyStoreIndex, 2, 2);
                        // Writes the index low byte first. For example, 0x0102 gives b[2]=0x02 and
                        // b[3]=0x01.
                        for (int i = 0; i < 2; i++)
                        {
                            b[2 + i] = System.Convert.ToByte((ks >> (8 * i)) & 0xFF);
                        }
                        bac.Add(b);

                        if (includeKeyData)
                        {
                            // The key index is sent as a 16-bit value whose high byte is always 0.
                            if (CardType != cardType.Ultralight) bac.Add(new byte[] { cardCommand.profileCardKeyIndex, cardCommand.size_int16, (byte)KeyCardIndex, 0x00 });
                            if (CardType == cardType.Classic || CardType == cardType.PlusSL1 || CardType == cardType.PlusSL2)
                            {
                                b = new byte[] { cardCommand.profileCardAuthentication, cardCommand.size_int16, 0, 0 };
                                ks = CardAuthStoreIndex;
                                // The default -1 is written as 0xFF 0xFF, and setFromCardBytes
                                // maps 0xFFFF back to -1.
                                for (int i = 0; i < 2; i++)
                                {
                                    b[2 + i] = System.Convert.ToByte((ks >> (8 * i)) & 0xFF);
                                }
                                bac.Add(b);
                            }
                        }

                        if (CardType != ProfileData.cardType.Ultralight) bac.Add(new byte[] { cardCommand.profileDiversify, cardCommand.size_int8, (byte)Diversify });

                    }
                }
            }


            byte[] e = new byte[2];
            // Sets the first byte to the end command and leaves the second as 0.
            ApplyEndCommand(ref e);
            bac.Add(e);

            // The pieces are joined in the order they were added, which is the tag order the
            // parser walks.
            byte[] buf = bac.GetConcatenated();

            return buf;
        }

        private void ApplyEndCommand(ref byte[] command)
        {
            command[command.Length - 2] = cardCommand.end;
        }

        public void setFromCardBytes(byte[] buf)
        {
            // Byte 2 of the header holds the card type. It is applied only after the loop, once
            // CardAuthStoreIndex is known.
            byte cmdIndex = buf[2];

            int i = 3;
            // i moves forward by bytesParsed, which each case fills in from the length of the tag
            // it read. The end tag stops the loop by moving i to the buffer length.
            while (i < buf.Length)
            {
                int bytesParsed = 0;

                switch (buf[i])
                {
                    // clearOption always takes two bytes and does not clear HasClearCommandOnly.
                    case cardCommand.clearOption: bytesParsed = 2; break;

                    case cardCommand.profileAction: ActionCardCommand = (byte)ParseHelper.GetIntParam(buf, i, ref bytesParsed); HasClearCommandOnly = false; break;
                    case cardCommand.profileApplication:
                        byte[] applicationId = new byte[3];
                        Array.Copy(buf, i + 2, applicationId, 0, 3);
                        Application = StringToHex.ToStringInverted(applicationId);
                        bytesParsed = 5; HasClearCommandOnly = false;
                        break;
                    case cardCommand.profileBlock: Block = ParseHelper.GetIntParam(buf, i, ref bytesParsed); HasClearCommandOnly = false; break;
                    case cardCommand.profileFileID: FileID = ParseHelper.GetIntParam(buf, i, ref bytesParsed); HasClearCommandOnly = false; break;
                    case cardCommand.profileOffset: Offset = ParseHelper.GetIntParam(buf, i, ref bytesParsed); HasClearCommandOnly = false; break;
                    case cardCommand.profileLength: Length = ParseHelper.GetIntParam(buf, i, ref bytesParsed); HasClearCommandOnly = false; break;
                    case cardCommand.profileMode: Mode = (byte)ParseHelper.GetIntParam(buf, i, ref bytesParsed); HasClearCommandOnly = false; break;
                    case cardCommand.profileKeyStoreIndex: ReadKeyStoreIndex = ParseHelper.GetIntParam(buf, i, ref bytesParsed); HasClearCommandOnly = false; break;
                    case cardCommand.profileDiversify: Diversify = ParseHelper.GetIntParam(buf, i, ref bytesParsed); HasClearCommandOnly = false; break;
                    case cardCommand.profileCardKeyIndex: KeyCardIndex = ParseHelper.GetIntParam(buf, i, ref bytesParsed); HasClearCommandOnly = false; break;
                    case cardCommand.profileCardAuthentication:
                        int ks = ParseHelper.GetIntParam(buf, i, ref bytesParsed);
                        HasClearCommandOnly = false;
                        // 0xFFFF is read back as -1, the value that marks no authentication index.
                        CardAuthStoreIndex = (ks == 0xFFFF) ? -1 : ks;
                        break;
                    case cardCommand.profileDataFormat: DataFormat = (dataFormat)ParseHelper.GetIntParam(buf, i, ref bytesParsed); HasClearCommandOnly = false; break;
                    // The checksum tag is read for its length only, and its value is not kept.
                    case 0x6E: HasClearCommandOnly = false; ParseHelper.GetIntParam(buf, i, ref bytesParsed); break;  // Checksum
                    case cardCommand.end: i = buf.Length; break;
                    default:
                    // Unknown tags are skipped by their parsed length and leave
                    // HasClearCommandOnly as it is.
                    ParseHelper.GetIntParam(buf, i, ref bytesParsed); break;
                }
                i += bytesParsed;
            }

            SetCardType(cmdIndex);
        }

        /// <summary>
        /// Copies into this instance from pfd. This instance's own CardType, not pfd's, decides
        /// which location fields are taken. CardType itself is not copied.
        /// </summary>
        public void Copy(ref ProfileData pfd)
        {
            Action = pfd.Action;
            Use = pfd.Use;
            if (Use)
            {
                // The remaining fields are copied only when the action is in use, and most of them
                // only for ReadMemory.
                DataFormat = pfd.DataFormat;
                if (Action == action.ReadMemory)
                {
                    if (CardType == cardType.DesFire) { Application = pfd.Application; FileID = pfd.FileID; }
                    else if (CardType != ProfileData.cardType.VCA) Block = pfd.Block;
                    CardAuthStoreIndex = pfd.CardAuthStoreIndex;
                    Diversify = pfd.Diversify;
                    Communication = pfd.Communication;
                    Offset = pfd.Offset;
                    Length = pfd.Length;
                    KeyCardIndex = pfd.KeyCardIndex;
                    ReadKeyStoreIndex = pfd.ReadKeyStoreIndex;
                }
            }
        }
    }
}
