/*
 * Tests that drive ConfigCard only through its public members. File round trips use a random name
 * in the temp folder, deleted in a finally block. Card round trips pass the five arrays from
 * CreateConfigCardFiles straight into LoadConfigCardFromCard, with no reader involved. The export
 * is decrypted here with the card's own key and IV. Assertions check what reads back rather than
 * the byte layout, except for the export, whose plain text is compared byte for byte.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CCCT.Model;
using Xunit;

namespace CCCT.Tests
{
    /// <summary>
    /// The card jobs as the program runs them through ConfigCard: save and open a card file, write
    /// a card and read it back, export for the integrated system, and the validation that Save and
    /// Write rest on.
    /// </summary>
    public class ConfigCardTests
    {
        /// <summary>
        /// Turns on profile configuration and the Classic profile set to read memory, so the key
        /// passed in is one that Validate checks and SaveFile keeps.
        /// </summary>
        private static ConfigCard CardWithClassicKey(string key)
        {
            ConfigCard card = ConfigCard.CreateConfigCard();
            card.CardProfileConfiguration = ConfigCard.cardProfileConfiguration.ConfigureProfiles;
            card.UseClassic = true;
            card.ActionClassic = ProfileData.action.ReadMemory;
            card.KeyClassic = key;
            return card;
        }

        [Fact]
        public void SavedCardOpensWithItsKeyBehindThePassword()
        {
            ConfigCard card = CardWithClassicKey("A1B2C3D4E5F6");
            card.DescriptionText = "Lobby";
            card.KeyPressVolume = 7;
            // With a password set, the saved keys come back encrypted: the opened card reports
            // HasEncryptedKeys until DecryptKeys runs.
            card.Password = "secret";
            string fileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".3ct");

            try
            {
                Assert.True(card.SaveFile(fileName));
                ConfigCard opened = ConfigCard.LoadConfigCardFromFile(fileName);

                Assert.True(opened.HasEncryptedKeys);
                // A wrong password is refused before any key is touched. The key is restored only
                // after the right password is put in Password and DecryptKeys is called, while the
                // description and volume read back with no password at all.
                Assert.False(opened.VerifyEnteredPassword("wrong"));
                Assert.True(opened.VerifyEnteredPassword("secret"));
                opened.Password = "secret";
                opened.DecryptKeys();
                Assert.Equal("A1B2C3D4E5F6", opened.KeyClassic);
                Assert.Equal("Lobby", opened.DescriptionText);
                Assert.Equal(7, opened.KeyPressVolume);
            }
            finally
            {
                // Runs even when an assertion fails, so no card file is left behind.
                File.Delete(fileName);
            }
        }

        [Fact]
        public void OpenedCardSavesItsEditedKeyUnderANewPassword()
        {
            ConfigCard card = CardWithClassicKey("A1B2C3D4E5F6");
            card.Password = "secret";
            string fileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".3ct");

            try
            {
                Assert.True(card.SaveFile(fileName));
                ConfigCard opened = ConfigCard.LoadConfigCardFromFile(fileName);
                opened.Password = "secret";
                opened.DecryptKeys();
                // The key is edited and the password changed before saving over the same file, so
                // the keys must be stored again under the new password; afterwards the old one no
                // longer verifies.
                opened.KeyClassic = "0F0E0D0C0B0A";
                opened.Password = "changed";
                Assert.True(opened.SaveFile(fileName));

                ConfigCard reopened = ConfigCard.LoadConfigCardFromFile(fileName);
                Assert.False(reopened.VerifyEnteredPassword("secret"));
                Assert.True(reopened.VerifyEnteredPassword("changed"));
                reopened.Password = "changed";
                reopened.DecryptKeys();
                Assert.Equal("0F0E0D0C0B0A", reopened.KeyClassic);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Theory]
        [InlineData(ConfigCard.configCardType.FactoryReset, ConfigCard.cardProfileConfiguration.KeepConfiguration, ConfigCard.systemType.Auto)]
        [InlineData(ConfigCard.configCardType.AddressOnly, ConfigCard.cardProfileConfiguration.KeepConfiguration, ConfigCard.systemType.Auto)]
        [InlineData(ConfigCard.configCardType.AddressAndConfig, ConfigCard.cardProfileConfiguration.ReadAllUID, ConfigCard.systemType.Auto)]
        [InlineData(ConfigCard.configCardType.AddressAndConfig, ConfigCard.cardProfileConfiguration.KeepConfiguration, ConfigCard.systemType.Auto)]
        [InlineData(ConfigCard.configCardType.ConfigOnly, ConfigCard.cardProfileConfiguration.ConfigureProfiles, ConfigCard.systemType.Auto)]
        [InlineData(ConfigCard.configCardType.SetSystem, ConfigCard.cardProfileConfiguration.KeepConfiguration, ConfigCard.systemType.Omnis)]
        public void WrittenCardReadsBackAsItsTypeAndProfileConfiguration(ConfigCard.configCardType type, ConfigCard.cardProfileConfiguration profiles, ConfigCard.systemType system)
        {
            ConfigCard card = ConfigCard.CreateConfigCard();
            card.ConfigCardType = type;
            card.CardProfileConfiguration = profiles;
            card.SystemType = system;
            // DesFire is switched on only for the ConfigureProfiles row and UseClassic is never
            // set, so every row expects Classic off after reading back.
            card.UseDesFire = profiles == ConfigCard.cardProfileConfiguration.ConfigureProfiles;
            byte[] description = null, configuration = null, keys = null, settings = null, encipheredKeys = null;
            // Null arrays go in, and the arrays returned through ref are read back directly, as a
            // card's files would be.
            Assert.True(card.CreateConfigCardFiles(ref description, ref configuration, ref keys, ref settings, ref encipheredKeys));

            ConfigCard read = ConfigCard.LoadConfigCardFromCard(ref description, ref configuration, ref keys, ref settings, ref encipheredKeys);

            Assert.Equal(type, read.ConfigCardType);
            Assert.Equal(system, read.SystemType);
            Assert.Equal(profiles, read.CardProfileConfiguration);
            Assert.Equal(card.UseDesFire, read.UseDesFire);
            Assert.False(read.UseClassic);
        }

        /// <summary>
        /// The two rows flip both values, so a mode or colour that always read back the same would
        /// fail one of them.
        /// </summary>
        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 4)]
        public void IdleLedModeAndColourReadBackFromTheCard(bool idleMode, int colour)
        {
            ConfigCard card = ConfigCard.CreateConfigCard();
            card.IdleModeEnable = idleMode;
            card.IdleColourValue = colour;
            byte[] description = null, configuration = null, keys = null, settings = null, encipheredKeys = null;
            Assert.True(card.CreateConfigCardFiles(ref description, ref configuration, ref keys, ref settings, ref encipheredKeys));

            ConfigCard read = ConfigCard.LoadConfigCardFromCard(ref description, ref configuration, ref keys, ref settings, ref encipheredKeys);

            Assert.Equal(idleMode, read.IdleModeEnable);
            Assert.Equal(colour, read.IdleColourValue);
        }

        [Fact]
        public void ExportForIntegratedIsConfigurationAndItsHashUnderThePassword()
        {
            ConfigCard card = ConfigCard.CreateConfigCard();
            card.Password = "secret";
            byte[] description = null, configuration = null, keys = null, settings = null, encipheredKeys = null;
            // The configuration array produced here is the plain text the exported file is checked
            // against.
            card.CreateConfigCardFiles(ref description, ref configuration, ref keys, ref settings, ref encipheredKeys);
            string fileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ccct");
            string error = null;

            try
            {
                Assert.True(card.ExportForIntegrated(fileName, ref error));

                byte[] decrypted;
                using (Aes aes = Aes.Create())
                {
                    aes.Key = card.EncryptionKey;
                    // No padding mode is given, so every decrypted byte is kept and the padding
                    // can be checked. The result must be the configuration followed by its 64-byte
                    // SHA-512 hash, then fewer than 16 zero bytes filling the last block. For
                    // example, a 100-byte configuration plus the hash is 164 bytes, padded to 176
                    // with 12 zeros.
                    decrypted = aes.DecryptCbc(File.ReadAllBytes(fileName), card.EncryptionIV, PaddingMode.None);
                }
                byte[] expected = configuration.Concat(SHA512.HashData(configuration)).ToArray();
                Assert.Equal(expected, decrypted.Take(expected.Length));
                Assert.True(decrypted.Length - expected.Length < 16);
                Assert.All(decrypted.Skip(expected.Length), b => Assert.Equal(0, b));
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void ClassicKeyOfTheWrongLengthFailsValidation()
        {
            // Six hex digits are half of the twelve named in the error, so Validate fails and
            // names KeyClassic. The card's IDataErrorInfo indexer then gives the message for that
            // property.
            ConfigCard card = CardWithClassicKey("A1B2C3");
            string failingProperty = null;

            Assert.False(card.Validate(ref failingProperty));

            Assert.Equal("KeyClassic", failingProperty);
            Assert.Contains("12 digits", ((IDataErrorInfo)card)[failingProperty]);
        }
    }
}
