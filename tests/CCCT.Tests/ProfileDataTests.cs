/*
 * Checks that a ProfileData survives being written as card command bytes and parsed back. Each
 * test builds its own profiles and shares no state. Profiles go out through getCardBytes and come
 * back through setFromCardBytes, with ReadBack adding the Copy step. Further tests cover the Block
 * to Sector split and the short byte form used for ReadAllUID.
 */
using CCCT.Model;
using Xunit;

namespace CCCT.Tests
{
    /// <summary>
    /// A card profile written as a config card command and read back, as ConfigCard does with
    /// getCardBytes, setFromCardBytes and Copy into its own profile of the parsed type.
    /// </summary>
    public class ProfileDataTests
    {
        /// <summary>
        /// The parsed profile is not returned directly. Its values are copied into a fresh profile
        /// whose CardType is set to the target before Copy runs.
        /// </summary>
        private static ProfileData ReadBack(byte[] bytes, ProfileData.cardType target)
        {
            ProfileData parsed = new ProfileData();
            parsed.setFromCardBytes(bytes);
            ProfileData profile = new ProfileData { CardType = target };
            profile.Copy(ref parsed);
            return profile;
        }

        [Fact]
        public void DesFireReadMemoryProfileComesBackFieldForField()
        {
            ProfileData written = new ProfileData
            {
                CardType = ProfileData.cardType.DesFire,
                Use = true,
                Action = ProfileData.action.ReadMemory,
                Application = "A1B2C3",
                FileID = 5,
                Offset = 16,
                Length = 64,
                Communication = ProfileData.communication.Encrypted,
                ReadKeyStoreIndex = 0x0102,
                KeyCardIndex = 7,
                Diversify = 1,
                DataFormat = ProfileData.dataFormat.ByteSwap,
            };

            byte[] bytes = written.getCardBytes(ConfigCard.cardProfileConfiguration.ConfigureProfiles, true);

            // The application ID "A1B2C3" must appear in reverse byte order, C3 B2 A1, right after
            // the bytes 63 03.
            Assert.Contains("6303C3B2A1", StringToHex.ToString(bytes));
            ProfileData read = ReadBack(bytes, ProfileData.cardType.DesFire);
            Assert.True(read.Use);
            Assert.Equal(ProfileData.action.ReadMemory, read.Action);
            Assert.Equal("A1B2C3", read.Application);
            Assert.Equal(5, read.FileID);
            Assert.Equal(16, read.Offset);
            Assert.Equal(64, read.Length);
            Assert.Equal(ProfileData.communication.Encrypted, read.Communication);
            Assert.Equal(0x0102, read.ReadKeyStoreIndex);
            Assert.Equal(7, read.KeyCardIndex);
            Assert.Equal(1, read.Diversify);
            Assert.Equal(ProfileData.dataFormat.ByteSwap, read.DataFormat);
        }

        [Theory]
        [InlineData(false, -1)]
        [InlineData(true, 3)]
        public void ClassicAndPlusSL1ShareOneCommandByteAndAreToldApartByCardAuthIndex(bool plusSL1, int cardAuthStoreIndex)
        {
            ProfileData.cardType type = plusSL1 ? ProfileData.cardType.PlusSL1 : ProfileData.cardType.Classic;
            ProfileData written = new ProfileData
            {
                CardType = type,
                Use = true,
                Action = ProfileData.action.ReadMemory,
                Sector = 1,
                BlockInSector = 0,
                Offset = 0,
                Length = 32,
                CardAuthStoreIndex = cardAuthStoreIndex,
            };

            byte[] bytes = written.getCardBytes(ConfigCard.cardProfileConfiguration.ConfigureProfiles, true);

            // Both Classic and PlusSL1 write the profileClassic command byte at index 2, so the
            // type cannot be read from that byte.
            Assert.Equal(cardCommand.profileClassic, bytes[2]);
            // CardAuthStoreIndex is written low byte first. So -1 becomes FF FF and 3 becomes 03
            // 00.
            Assert.Contains(cardAuthStoreIndex == -1 ? "6BFDFFFF" : "6BFD0300", StringToHex.ToString(bytes));
            ProfileData parsed = new ProfileData();
            parsed.setFromCardBytes(bytes);
            // The parsed card type is recovered from the card auth index alone. An index of -1
            // gives Classic, and 3 gives PlusSL1.
            Assert.Equal(type, parsed.CardType);
            Assert.Equal(cardAuthStoreIndex, parsed.CardAuthStoreIndex);
        }

        /// <summary>
        /// The expected values follow this trace. Block 146 is past block 128, so (146-128)=18
        /// gives sector 32+18/16=33 and block 18%16=2. Block 127 gives 127/4=31 with remainder 3.
        /// </summary>
        [Theory]
        [InlineData(146, 33, 2)]
        [InlineData(127, 31, 3)]
        public void BlockSplitsIntoSectorAndBlockInSectorAndBack(int block, int sector, int blockInSector)
        {
            ProfileData profile = new ProfileData { Block = block };

            Assert.Equal(sector, profile.Sector);
            Assert.Equal(blockInSector, profile.BlockInSector);
            Assert.Equal(block, new ProfileData { Sector = sector, BlockInSector = blockInSector }.Block);
        }

        [Fact]
        public void ProfileForReadAllUIDIsOnlyHeaderClearAndEnd()
        {
            ProfileData profile = new ProfileData { CardType = ProfileData.cardType.DesFire, Use = true, Action = ProfileData.action.ReadMemory };

            byte[] bytes = profile.getCardBytes(ConfigCard.cardProfileConfiguration.ReadAllUID, true);

            // The ReadMemory fields set on the profile are left out here. Only the three header
            // bytes and the two byte pairs after them are written.
            Assert.Equal(new byte[] { 0x41, 0xFC, cardCommand.profileDesFire, 0x61, 0x00, 0x45, 0x00 }, bytes);
        }
    }
}
