using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Security.Cryptography;
using System.IO;
using System.Windows;
using CCCT_CardFunctions;
using CCCT.Properties;

namespace CCCT.Model
{
    /// <summary>
    /// A representation of a configuration card in memory
    /// </summary>
    public class ConfigCard : IDataErrorInfo
    {
        // Eventual private field, for which public property might exist, start with underscore
        private KeyData _keyOSDP;

        /// <summary>
        /// Set by parseMiscCardString when a unit-address parameter is read. Together with
        /// _hasConfig and _hasFactoryReset it decides ConfigCardType in LoadConfigCardFiles when
        /// the settings block did not supply a type. These parse flags are only ever set to true in
        /// this class, so they describe everything parsed into this instance since construction,
        /// the configuration file and the key file together.
        /// </summary>
        private bool _hasAddress;

        /// <summary>
        /// Set when a buzzer, frame, key, profile or timeout command is parsed, or when the misc
        /// command carries a code page; other misc parameters on their own leave it false.
        /// </summary>
        private bool _hasConfig;

        /// <summary>
        /// Set by the file-system erase command; during type inference it takes precedence over the
        /// address and config flags, so such a card becomes FactoryReset whatever else it carries.
        /// </summary>
        private bool _hasFactoryReset;

        /// <summary>
        /// Backing fields for the two OSDP switches. The property setters keep at most one of them
        /// true, which gives the three states exposed by the OSDP property and written to settings
        /// byte 1.
        /// </summary>
        private bool _secureOSDP;
        private bool _deactivateSecureOSDP;

        /// <summary>
        /// The 16-byte AES key copied from bytes 0 to 15 of the password's SHA-512 hash; null while
        /// no password is set. Once allocated, the same buffer is reused by later assignments.
        /// </summary>
        private byte[] _encryptionKey;

        /// <summary>
        /// The 16-byte AES IV copied from bytes 16 to 31 of the same SHA-512 hash, paired with
        /// _encryptionKey for every encrypt and decrypt call in this class.
        /// </summary>
        private byte[] _encryptionIV;

        /// <summary>
        /// Ciphertext caches that are serialised in place of the secrets. Each plain-key setter
        /// nulls its cache; while a cache is empty, the matching Encrypted getter encrypts the
        /// current plain key on every read without storing the result, and a stored value is
        /// returned only after one is assigned, for example by deserialisation.
        /// </summary>
        private byte[] _passwordMD5Encrypted;
        private byte[] _keyOSDPEncrypted;

        private byte[] _keyUltralightEncrypted;
        private byte[] _keyClassicEncrypted;
        private byte[] _keyPlusSL1Encrypted;
        private byte[] _keyPlusSL2Encrypted;
        private byte[] _keyPlusSL3Encrypted;

        private byte[] _keyDesFireEncrypted;

        /// <summary>
        /// Encrypted forms of the AES card-authentication keys held in _keyData slots 3 and 5 for
        /// the PlusSL1 and PlusSL2 profiles.
        /// </summary>
        private byte[] _cardAuthKeyPlusSL1Encrypted;
        private byte[] _cardAuthKeyPlusSL2Encrypted;

        /// <summary>
        /// Turns true as soon as any profile command is parsed; LoadConfigCardFiles uses it to
        /// choose between keeping the reader's profile configuration and replacing it.
        /// </summary>
        private bool _hasProfileData;

        /// <summary>
        /// Public entry point for a new card, since both constructors are protected; the result
        /// carries the SetDefaults values and IsDirty true.
        /// </summary>
        public static ConfigCard CreateConfigCard()
        {
            return new ConfigCard();
        }


        /// <summary>
        /// Deserialises the XML file into a new instance and marks it clean with its file name, or
        /// returns null when opening or deserialising the file throws.
        /// </summary>
        public static ConfigCard LoadConfigCardFromFile(string fileName)
        {
            ConfigCard card = new ConfigCard();
            // ReadFile replaces card with the deserialised instance on success, so the object
            // created above only serves as the type source.
            if (ReadFile(fileName, ref card))
            {
                // A stored display timeout above 60000 ms switches App.AllowMaximumDisplayTimeout
                // on for the whole application, so a file saved with, for example, 120000 ms
                // passes the extended range in ValidationGetError instead of failing the 1 to 60
                // second check. A null timeout compares false and leaves the switch alone.
                if (card.DisplayTimeout > 60000 && card.DisplayTimeout.HasValue)
                {
                    App.AllowMaximumDisplayTimeout = true;
                }

                // FileName and IsDirty are XmlIgnore and are not restored by deserialisation, so
                // both are set explicitly here.
                card.FileName = fileName;
                card.IsDirty = false;
                
                return card;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a card from the raw files read off a physical card and returns null when
        /// LoadConfigCardFiles rejects them, for example for an unknown settings version. The byte
        /// arrays are passed by ref but none of them is reassigned along the way.
        /// </summary>
        public static ConfigCard LoadConfigCardFromCard(ref byte[] descriptionFile, ref byte[] configurationFile, ref byte[] keyFile, ref byte[] settingsFile, ref byte[] encipheredKeyFile)
        {
            ConfigCard card = new ConfigCard();
            if (card.LoadConfigCardFiles(ref descriptionFile, ref configurationFile, ref keyFile, ref settingsFile, ref encipheredKeyFile))
            {
                return card;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// normal constructor
        /// </summary>
        protected ConfigCard()
        {
            // Every instance starts from SetDefaults; field initialisers run before the
            // constructor body, so _profileData and _keyData already exist when SetDefaults fills
            // their slots.
            SetDefaults();
        }

        /// <summary>
        /// special constructor to use when creating a new configuration card from scratch
        /// specify configuration card type - useful for e.g. creating a factory default card etc.
        /// </summary>
        /// <param name="cardType"></param>
        protected ConfigCard(configCardType cardType)
        {
            // The type is assigned after SetDefaults so it overrides the default AddressAndConfig.
            SetDefaults();
            this.ConfigCardType = cardType;
        }


        /// <summary>
        /// Slot order is fixed: 0 Ultralight, 1 Classic, 2 PlusSL1, 3 PlusSL2, 4 PlusSL3, 5
        /// DesFire, 6 VCA. parseProfileCardString indexes this array by (int)CardType, so the
        /// numbering of ProfileData.cardType must follow the same order.
        /// </summary>
        private ProfileData[] _profileData = new ProfileData[7];

        /// <summary>
        /// Key slots: 0 Ultralight, 1 Classic, 2 and 3 the PlusSL1 read and card-authentication
        /// keys, 4 and 5 the same pair for PlusSL2, 6 PlusSL3, 7 DesFire. The slot number equals
        /// KeyDataArrayIndex, which getKeyCardBytes writes to the card and parseKeyCardString uses
        /// to pick the slot back, so the two must stay equal.
        /// </summary>
        private KeyData[] _keyData = new KeyData[8];
        


        /// <summary>
        /// Error handling 
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        /// <summary>
        /// Starts true and is cleared only by parseProfileCardString when a profile carries more
        /// than a clear command; it influences CardProfileConfiguration only when HasProfileData is
        /// also true.
        /// </summary>
        private bool _readClearCommandOnly = true;

        /// <summary>
        /// Set the default values for configuration card parameters
        /// NB many of these set by the control defaults (e.g. radio buttons)
        /// A configuration card only contains the commands in it, so if e.g. "Keep" is the card profile configuration, no profile information
        /// is included, so a factory default card will have a "Keep" profile configuration, but a configuration card with everything else default
        /// will have "Configure" configuration, but no profile information, because none of the profile radio buttons were selected.
        /// </summary>
        private void SetDefaults()
        {
            // A fresh card has never been saved, so it starts dirty; LoadConfigCardFromFile and
            // SaveFile clear the flag afterwards.
            this.IsDirty = true;

            this.ConfigCardType = configCardType.AddressAndConfig;
            this.CardProfileConfiguration = cardProfileConfiguration.KeepConfiguration;
            // Volumes are written as 16-bit values by getVolumeCardBytes, and a volume of 0
            // switches the melody to silent, so these non-zero defaults keep every tone audible.
            this.KeyPressVolume = 204;
            this.CardReadVolume = 204;
            this.OtherVolume = 1023;
            this.UnitAddress = DefaultValues.UnitAddress;

            // Timeouts are held in milliseconds while ValidationGetError checks whole seconds, so
            // the 7000 default validates as 7 seconds and the 30000 keypad default as 30.
            this.DisplayTimeout = 7000;
            this.KeyPadBacklight = keyPadBacklight.AlwaysOn;
            this.KeyPadTimeout = 30000;
            // Card repeat and holdoff timeouts are XmlIgnore and are not written by
            // CreateConfigurationFile; they only receive values parsed from a card's timeout
            // command.
            this.CardRepeatTimeout = 0;
            this.CardHoldoffTimeout = 100;

            // By default red and green follow the frame and yellow does not;
            // getFrameFollowLEDCardBytes sizes and fills its sections from these three colour
            // flags.
            this.YellowLedOnLostComm = true;
            this.FrameFollowLED = true;
            this.FrameFollowRed = true;
            this.FrameFollowYellow = false;
            this.FrameFollowGreen = true;

            // While WiegandOptionsEnable is false the tamper, bit-mode and heartbeat values are
            // left out of the misc command entirely, whatever they hold.
            this.WiegandOptionsEnable = false;
            this.TamperOutYellowIn = 0;
            this.Wiegand8or4bitmode = 0;
            this.HeartbeatEnable = false;

            this.IdleModeEnable = false;

            this.IdleColourValue = DefaultValues.IdleColourValue;

            // BlockNFC stays null unless the application allows the NFC setting, and a null
            // BlockNFC makes getMiscCardBytes leave that parameter out of the misc command.
            if (App.AllowNFCSetting)
            {
                this.BlockNFC = true;
            }

            // Each profile starts unused with the UID read action, sector 1, block 0, offset 0 and
            // length 128. ReadKeyStoreIndex points at the matching _keyData slot, and
            // CardAuthStoreIndex is -1 for profiles without a separate card-authentication key.
            _profileData[0] = new ProfileData { CardType = ProfileData.cardType.Ultralight, Use = false, Action = ProfileData.action.ReadUID, Sector = 1, BlockInSector = 0, Offset = 0, Length = 128, ReadKeyStoreIndex = 0, CardAuthStoreIndex = -1 };
            _keyData[0] = new KeyData { KeyDataArrayIndex = 0, KeyType = KeyData.keyType.Crypto1, Name = "Ultralight", KeyString = "" };
            // Ultralight key data starts excluded while every other key type starts included;
            // LoadConfigCardFiles sets all of these flags to false after reading a card.
            IncludeKeyDataUltralight = false;

            _profileData[1] = new ProfileData { CardType = ProfileData.cardType.Classic, Use = false, Action = ProfileData.action.ReadUID, Sector = 1, BlockInSector = 0, Offset = 0, Length = 128, ReadKeyStoreIndex = 1, CardAuthStoreIndex = -1 };
            _keyData[1] = new KeyData { KeyDataArrayIndex = 1, KeyType = KeyData.keyType.Crypto1, Name = "Classic", KeyString = "" };
            this.IncludeKeyDataClassic = true;

            // PlusSL1 and PlusSL2 each own two consecutive key slots, a Crypto1 read key and an
            // AES128 card-authentication key, which is why only these two profiles carry a
            // CardAuthStoreIndex.
            _profileData[2] = new ProfileData { CardType = ProfileData.cardType.PlusSL1, Use = false, Action = ProfileData.action.ReadUID, Sector = 1, BlockInSector = 0, Offset = 0, Length = 128, ReadKeyStoreIndex = 2, CardAuthStoreIndex = 3 };
            _keyData[2] = new KeyData { KeyDataArrayIndex = 2, KeyType = KeyData.keyType.Crypto1, Name = "PlusSL1 Crypto", KeyString = "" };
            _keyData[3] = new KeyData { KeyDataArrayIndex = 3, KeyType = KeyData.keyType.AES128, Name = "PlusSL1 AES", KeyString = "" };
            this.IncludeKeyDataPlusSL1 = true;

            _profileData[3] = new ProfileData { CardType = ProfileData.cardType.PlusSL2, Use = false, Action = ProfileData.action.ReadUID, Sector = 1, BlockInSector = 0, Offset = 0, Length = 128, ReadKeyStoreIndex = 4, CardAuthStoreIndex = 5 };
            _keyData[4] = new KeyData { KeyDataArrayIndex = 4, KeyType = KeyData.keyType.Crypto1, Name = "PlusSL2 Crypto", KeyString = "" };
            _keyData[5] = new KeyData { KeyDataArrayIndex = 5, KeyType = KeyData.keyType.AES128, Name = "PlusSL2 AES", KeyString = "" };
            this.IncludeKeyDataPlusSL2 = true;

            _profileData[4] = new ProfileData { CardType = ProfileData.cardType.PlusSL3, Use = false, Action = ProfileData.action.ReadUID, Sector = 1, BlockInSector = 0, Offset = 0, Length = 128, ReadKeyStoreIndex = 6, CardAuthStoreIndex = -1 };
            _keyData[6] = new KeyData { KeyDataArrayIndex = 6, KeyType = KeyData.keyType.AES128, Name = "PlusSL3", KeyString = "" };
            this.IncludeKeyDataPlusSL3 = true;

            // DesFire addresses data by a six-character application and a file id instead of
            // sector and block; ValidateApplicationLength requires exactly six characters and
            // FileIDDesFire must be 0 to 28.
            _profileData[5] = new ProfileData { CardType = ProfileData.cardType.DesFire, Use = false, Action = ProfileData.action.ReadUID, Application = "000000", FileID = 0, Offset = 0, Length = 128, ReadKeyStoreIndex = 7, CardAuthStoreIndex = -1 };
            _keyData[7] = new KeyData { KeyDataArrayIndex = 7, KeyType = KeyData.keyType.AES128, Name = "DesFire", KeyString = "" };
            this.IncludeKeyDataDesFire = true;

            // The VCA slot has no key slot and starts with the Suppress action; its inclusion flag
            // IncludeKeyDataVCA is not set here and keeps the bool default false.
            _profileData[6] = new ProfileData { CardType = ProfileData.cardType.VCA, Use = false, Action = ProfileData.action.Suppress };

            // The OSDP key is kept outside _keyData; index 200 is what CreateKeyFile writes for it
            // and what parseKeyCardString recognises on the way back.
            _keyOSDP = new KeyData { KeyDataArrayIndex = 200, KeyType = KeyData.keyType.AES128, Name = "OSDP", KeyString = ""};
        }

        #region Save/load from file
        /// <summary>
        /// Save data to Readers file
        /// </summary>
        public bool SaveFile()
        {
            // Without a remembered file name there is nothing to overwrite, so this returns false
            // rather than throwing and the caller has to use SaveFile(string).
            if ((FileName == null) || (FileName == ""))
            {
                return false;
            }
            else
            {
                return SaveFile(FileName);
            }
        }
        /// <summary>
        /// Save data to Readers file
        /// </summary>
        /// <param name="fname"></param>
        public bool SaveFile(string fname)
        {
            try
            {
                // The serializer works on the runtime type, so public read-write properties
                // without XmlIgnore are stored, including the Encrypted key properties whose
                // getters may encrypt the current plain keys at this moment.
                XmlSerializer serializer = new XmlSerializer(GetType());
                StreamWriter writer = new StreamWriter(fname);
                serializer.Serialize(writer, this);
                writer.Close();
                // Reached only when serialisation succeeded; any exception returns false and
                // leaves IsDirty and FileName as they were.
                IsDirty = false;
                FileName = fname;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Read data from Readers file
        /// </summary>
        /// <param name="fname"></param>
        public static bool ReadFile(string fname, ref ConfigCard card)
        {
            // card only supplies the type for the serializer; on success the ref variable is
            // replaced by the newly deserialised object, on failure it keeps the instance the
            // caller passed in.
            XmlSerializer deserializer = null;
            FileStream file = null;
            try
            {
                deserializer = new XmlSerializer(card.GetType());
                file = new FileStream(fname, FileMode.Open);
                card = (ConfigCard)deserializer.Deserialize(file);
                file.Close();
            }
            catch (Exception)
            {
                // The stream may still be open when Deserialize throws, so it is closed before
                // failure is reported.
                if (file != null)
                {
                    file.Close();
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the same files used for a physical card and stores the configuration commands
        /// followed by the key commands as one encrypted file through SaveEncryptedForIntegrated;
        /// error receives a message when creation or writing fails.
        /// </summary>
        public bool ExportForIntegrated(string fname, ref string error)
        {
            byte[] descriptionFile = null;
            byte[] configurationFile = null;
            byte[] keyFile = null;
            byte[] settingsFile = null;
            byte[] encipheredKeyFile = null;
            // The final argument is excludeOSDP; passing false keeps the OSDP key or OSDP clear
            // command in the key file when SecureOSDP or DeactivateSecureOSDP is set.
            if (!CreateConfigCardFiles(ref descriptionFile, ref configurationFile, ref keyFile, ref settingsFile, ref encipheredKeyFile, false))
            {
                error = Resources.ConfigCardViewModel_IntegratedFileCreationFailed;
                return false;
            }
            else
            {
                // concatenate config and key files
                int len;
                int keyLen;
                if ((keyFile != null) && (keyFile.Length > 0))
                {
                    // The key file carries its own two-byte terminator, so cutting the
                    // configuration's terminator leaves exactly one. Example: a 40-byte
                    // configuration and a 30-byte key file give len 38 and a 68-byte plainData,
                    // bytes 0 to 37 from the configuration and 38 to 67 from the keys.
                    len = configurationFile.Length - 2; // config file has an unwanted 0x00 0x00 at the end that we want to remove
                    keyLen = len + keyFile.Length;
                }
                else
                {
                    // Without any key bytes the configuration file is copied whole, terminator
                    // included.
                    keyLen = len = configurationFile.Length;
                }
                byte[] plainData = new byte[keyLen];
                Array.Copy(configurationFile, plainData, len);
                if ((keyFile != null) && (keyFile.Length > 0))
                {
                    Array.Copy(keyFile, 0, plainData, len, keyFile.Length);
                }

                // The encryption uses EncryptionKey and EncryptionIV, so a password must already
                // have been set on this card before exporting.
                return SaveEncryptedForIntegrated(plainData, fname, ref error);
            }
        }

        /// <summary>
        /// Writes AES of plainData, then its SHA-512 digest, then zero padding, using the
        /// password-derived key and IV; FileMode.Create replaces any existing file of that name.
        /// </summary>
        public bool SaveEncryptedForIntegrated(byte[] plainData, string fname, ref string error)
        {

            // compute hash
            SHA512 tmpSHA512 = SHA512.Create();
            // The 64-byte SHA-512 digest of the plain data is placed right after the data inside
            // the encrypted block.
            byte[] hashData = tmpSHA512.ComputeHash(plainData);

            // concatenate the two - plainData can have length of any byte value (0-255), but AES requires a multiple of 16 bytes
            int dataLength = plainData.Length + hashData.Length;
            if ( (dataLength % 16) > 0)
            {
                // Example: 100 bytes of data plus 64 of hash make 164; 164 % 16 is 4, so the
                // length becomes 16 + 16 * 10 = 176 and the last 12 bytes stay 0x00 from the array
                // allocation. A sum already divisible by 16 is kept unchanged.
                dataLength = 16 + 16*(dataLength/16); // fill up to a multiple of 16 bytes with 0x00
            }

            byte[] dataToBeEncrypted = new byte[dataLength];
            Array.Copy(plainData, dataToBeEncrypted, plainData.Length);
            Array.Copy(hashData, 0, dataToBeEncrypted, plainData.Length, hashData.Length);

            // encrypt data, using key generated from password
            byte[] encryptedData = CCCT_CardFunctions.CipherStuff.EncryptAES(dataToBeEncrypted, this.EncryptionKey, this.EncryptionIV);

            // output to file
            try
            {
                FileStream file = new FileStream(fname, FileMode.Create, FileAccess.Write);
                file.Write(encryptedData, 0, encryptedData.Length);
                file.Close();
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, goes back to the caller as the
                // error message.
                error = ex.ToString();
                return false;
            }

            return true;

        }
        #endregion Save/load from file

        #region Save/Load from card

        

        /// <summary>
        /// create the config card files - for saving to card, or saving to file.
        /// </summary>
        /// <param name="descriptionFile"></param>
        /// <param name="configurationFile"></param>
        /// <param name="keyFile"></param>
        /// <param name="settingsFile"></param>
        /// <param name="encipheredKeyFile"></param>
        /// <returns></returns>
        public bool CreateConfigCardFiles(ref byte[] descriptionFile, ref byte[] configurationFile, ref byte[] keyFile, ref byte[] settingsFile, ref byte[] encipheredKeyFile, bool excludeOSDP = false)
        {
            // create binary content from using member methods

            if (this.DescriptionText != null)
            {
                // Encoding.Unicode gives UTF-16 little-endian bytes, the same encoding
                // LoadConfigCardFiles decodes with; a null description leaves the caller's
                // descriptionFile array unchanged.
                descriptionFile = Encoding.Unicode.GetBytes(this.DescriptionText);     
            }
            // configurationFile is always rebuilt, keyFile is null for factory-reset and
            // address-only cards, settingsFile is always a fresh block, and encipheredKeyFile is
            // never touched here.
            configurationFile = CreateConfigurationFile();
            keyFile = CreateKeyFile(excludeOSDP);
            settingsFile = CreateSettingsFile();
            // None of the steps reports failure, so this method returns true whenever it returns.
            return true;
        }
        /// <summary>
        /// Load a configCard object based on binary data from the card (data
        /// should have been validated by caller before arriving here)
        /// </summary>
        /// <param name="descriptionFile"></param>
        /// <param name="configurationFile"></param>
        /// <param name="keyFile"></param>
        /// <param name="settingsFile"></param>
        /// <param name="encipheredKeyFile"></param>
        /// <returns></returns>
        public bool LoadConfigCardFiles(ref byte[] descriptionFile, ref byte[] configurationFile, ref byte[] keyFile, ref byte[] settingsFile, ref byte[] encipheredKeyFile)
        {
            // Settings are parsed first because they set ReadingCardVersion, which the
            // frame-follow parser needs, and may fix ConfigCardType, which decides below whether
            // the command files are parsed at all; an unknown settings version fails the whole
            // load.
            if (settingsFile != null)
            {
                if (!ParseSettingsFile(settingsFile))
                {
                    return false;
                }
            }
            else
            {
                // A card without a settings block is treated as version 1, whose frame selector
                // numbers get decremented by parseFrameFollowLEDCardString.
                this.ReadingCardVersion = 1;
            }

            if (descriptionFile != null)
            {
                string descriptionText = Encoding.Unicode.GetString(descriptionFile);
                this.DescriptionText = descriptionText.Trim(new char[] { '\0' }); // remove 0x00-bytes from string (probably not needed, converts to double bytes, but...)
            }

            // SetSystem cards, which can only be recognised from the settings block, skip command
            // parsing entirely, so their configuration and key files are ignored.
            if (this.ConfigCardType != configCardType.SetSystem)
            {
                // should always be a "configuration file", with at least the factory reset command
                if (!ParseConfigurationFile(configurationFile))
                {
                    return false;
                }

                // apply the content
                if (!this.HasProfileData)
                {
                    // no profile data found, so must be address and/or display timeout only
                    this.CardProfileConfiguration = cardProfileConfiguration.KeepConfiguration;
                }
                else if (this.HasClearCommandOnly)
                {
                    // card has configured all cards to be read as UID only
                    this.CardProfileConfiguration = cardProfileConfiguration.ReadAllUID;
                }
                else
                {
                    // Reached only when at least one profile command carried real data; a card
                    // whose profile commands all hold nothing but a clear command lands on
                    // ReadAllUID instead.
                    this.CardProfileConfiguration = cardProfileConfiguration.ConfigureProfiles;
                }

                // The key file uses the same command framing as the configuration file, so the
                // same parser reads it; its key commands fill _keyData slots or the OSDP key and
                // also set _hasConfig.
                if (keyFile != null)
                {
                    if (!ParseConfigurationFile(keyFile))
                    {
                        return false;
                    }
                }
            }

            // A type read from the settings block wins; otherwise it is inferred from the parse
            // flags, so a card with a unit address and a buzzer command becomes AddressAndConfig,
            // while one with an erase command becomes FactoryReset regardless of the other flags.
            if (!this.HasReadConfigCardType)
            {
                if (this._hasFactoryReset)
                {
                    this.ConfigCardType = configCardType.FactoryReset;
                }
                else if (this._hasAddress && this._hasConfig)
                {
                    this.ConfigCardType = configCardType.AddressAndConfig;

                }
                else if (this._hasAddress && !this._hasConfig)
                {
                    this.ConfigCardType = configCardType.AddressOnly;
                }
                else if (!this._hasAddress && this._hasConfig)
                {
                    this.ConfigCardType = configCardType.ConfigOnly;
                }
                else
                {
                    // Neither an address nor any configuration command was seen, for example a
                    // misc command holding only a backlight setting.
                    this.ConfigCardType = configCardType.Unknown;
                }
            }

            // we don't want to apply all the keys. The keys data will be there, but separate destinations for "HasClearKeysCommand" and  ProfileData.

            this.IncludeKeyDataUltralight = false;
            // With every include flag false, getKeyCardBytes returns null for each profile key and
            // HasCardKeysOnCard is false, so writing this card back does not repeat its profile
            // keys until the user includes them again; the OSDP key is governed by SecureOSDP
            // instead.
            this.IncludeKeyDataClassic = false;
            this.IncludeKeyDataPlusSL1 = false;
            this.IncludeKeyDataPlusSL2 = false;
            this.IncludeKeyDataPlusSL3 = false;
            this.IncludeKeyDataDesFire = false;

            // IsReadCard is XmlIgnore, so this mark does not survive a save and reload through the
            // XML file.
            this.IsReadCard = true;

            return true;
        }

        /// <summary>
        /// Builds the configuration file as a list of commands, each framed by ApplyEndCommand, and
        /// closes it with the two-byte terminator that SplitConfigFile stops at.
        /// </summary>
        private byte[] CreateConfigurationFile()
        {
            byte[] configBytes = null;

            ByteArrayCollection fileElements = new ByteArrayCollection();

            // do nothing more than factory default
            if (this.ConfigCardType == configCardType.FactoryReset)
            {
                // A factory-reset card carries only the erase command before the terminator; every
                // other setting on this instance is ignored.
                fileElements.Add(getFactoryDefaultCardBytes());
            }
            else
            {
                // address and/or config
                fileElements.Add(getMiscCardBytes());

                // Address-only and SetSystem cards stop after the misc command; every other type
                // also writes, in this order, three buzzer commands, the frame-follow LED command
                // and the display and keypad timeouts.
                if ((this.ConfigCardType != configCardType.AddressOnly) && (this.ConfigCardType != configCardType.SetSystem))
                {
                    // Key tone, 0x01
                    fileElements.Add(getVolumeCardBytes(cardCommand.buzz_key, this.KeyPressVolume));
                    // Read tone, 0x00
                    fileElements.Add(getVolumeCardBytes(cardCommand.buzz_card, this.CardReadVolume));
                    // Other, 0x02
                    fileElements.Add(getVolumeCardBytes(cardCommand.buzz_other, this.OtherVolume));
                    fileElements.Add(getFrameFollowLEDCardBytes());

                    // Timeout
                    fileElements.Add(getTimeoutCardBytes(cardCommand.timeoutDisplay, (uint)this.DisplayTimeout));
                    // Both nullable timeouts are unwrapped by the casts, so each must hold a value
                    // when the file is built. The extended display limit of 4294967 seconds is
                    // 4294967000 ms, which still fits under the uint maximum of 4294967295.
                    fileElements.Add(getTimeoutCardBytes(cardCommand.timeoutKeyPad, (uint)this.KeyPadTimeout));

                    // profile - but don't overwrite with empty profile if "keep configuration" and no changes to profiles
                    if (this.CardProfileConfiguration != cardProfileConfiguration.KeepConfiguration)
                    {
                        // Each profile emits its own command through ProfileData.getCardBytes,
                        // which receives the chosen profile configuration and the matching key
                        // inclusion flag.
                        fileElements.Add(this._profileData[0].getCardBytes(this.CardProfileConfiguration, this.IncludeKeyDataUltralight));
                        // Special case to stop PlusSL1 overwriting Classic if not used.
                        if (this._profileData[1].Use || !this._profileData[2].Use)
                        {
                            // Classic and PlusSL1 share one position in the file: PlusSL1 is
                            // written only when it is used and Classic is not. With both used, or
                            // neither used, Classic is written and the PlusSL1 profile is left
                            // out.
                            fileElements.Add(this._profileData[1].getCardBytes(this.CardProfileConfiguration, this.IncludeKeyDataClassic));
                        }
                        else
                        {
                            fileElements.Add(this._profileData[2].getCardBytes(this.CardProfileConfiguration, this.IncludeKeyDataPlusSL1));
                        }
                        fileElements.Add(this._profileData[3].getCardBytes(this.CardProfileConfiguration, this.IncludeKeyDataPlusSL2));
                        fileElements.Add(this._profileData[4].getCardBytes(this.CardProfileConfiguration, this.IncludeKeyDataPlusSL3));
                        fileElements.Add(this._profileData[5].getCardBytes(this.CardProfileConfiguration, this.IncludeKeyDataDesFire));
                        // The VCA profile always comes last and uses IncludeKeyDataVCA as its
                        // inclusion flag.
                        fileElements.Add(this._profileData[6].getCardBytes(this.CardProfileConfiguration, this.IncludeKeyDataVCA));
                    }
                }
            }


            // Two 0x00 bytes close the whole file; SplitConfigFile stops when the byte after a
            // chunk's trailing 0x00 is 0x00 again.
            fileElements.Add(getEndOfConfigurationBytes());

            configBytes = fileElements.GetConcatenated();

            return configBytes;
        }

        /// <summary>
        /// Returns null for factory-reset and address-only cards; for other types it returns the
        /// concatenated key commands, which can be empty when no key qualifies.
        /// </summary>
        private byte[] CreateKeyFile(bool excludeOSDP = false)
        {
            byte[] configBytes = null;
            // only add OSDP key if changed (i.e. valid empty), even if we don't change the rest, and the last non-empty key if not reset. (Allow bypass for Integrated dump)

            if (!(this.ConfigCardType == configCardType.FactoryReset) && (this.ConfigCardType != configCardType.AddressOnly))
            {
                ByteArrayCollection keys = new ByteArrayCollection();

                // The OSDP entry depends only on the OSDP state, not on the profile configuration:
                // a full key command when activating, a clear command for index 200 when
                // deactivating, and nothing when keeping.
                if (!excludeOSDP)
                {
                    if (this.SecureOSDP == true)
                    {
                        keys.Add(getKeyCardBytes(_keyOSDP, true));
                    }
                    else if (this.DeactivateSecureOSDP == true)
                    {
                        keys.Add(getClearKeyCardBytes(200));
                    }
                }

                // Profile keys are written only when profiles are being changed, and for each used
                // profile getKeyCardBytes yields nothing unless its include flag is set and its
                // key string is non-empty.
                if (this.CardProfileConfiguration != cardProfileConfiguration.KeepConfiguration)
                {
                    // Ultralight
                    if (this.UseUltralight)
                    {
                        keys.Add(getKeyCardBytes(this._keyData[0], this.IncludeKeyDataUltralight));
                    }

                    // Classic
                    if (this.UseClassic)
                    {
                        keys.Add(getKeyCardBytes(this._keyData[1], this.IncludeKeyDataClassic));
                    }

                    // PlusSL1 (2 keys - Crypt and AES)
                    if (this.UsePlusSL1)
                    {
                        // keys
                        keys.Add(getKeyCardBytes(this._keyData[2], this.IncludeKeyDataPlusSL1));
                        // Both PlusSL1 keys follow the single IncludeKeyDataPlusSL1 flag, and both
                        // PlusSL2 keys below follow IncludeKeyDataPlusSL2, so a profile's two keys
                        // are written or skipped together.
                        keys.Add(getKeyCardBytes(this._keyData[3], this.IncludeKeyDataPlusSL1)); // card authentication key (AES 128)
                    }

                    // PlusSL2 (2 keys - Crypt and AES)
                    if (this.UsePlusSL2)
                    {
                        // keys
                        keys.Add(getKeyCardBytes(this._keyData[4], this.IncludeKeyDataPlusSL2));
                        keys.Add(getKeyCardBytes(this._keyData[5], this.IncludeKeyDataPlusSL2)); // card authentication key (AES 128)
                    }

                    // PlusSL3 (AES only)
                    if (this.UsePlusSL3)
                    {
                        // keys
                        keys.Add(getKeyCardBytes(this._keyData[6], this.IncludeKeyDataPlusSL3));
                    }

                    // Desfire
                    if (this.UseDesFire)
                    {
                        keys.Add(getKeyCardBytes(this._keyData[7], this.IncludeKeyDataDesFire));
                    }
                }
                
                // The terminator is added only when the collection holds at least one entry, so an
                // empty key collection carries no terminator at all.
                if (keys.Count != 0)
                {
                    // we have keys to write 
                    keys.Add(getEndOfConfigurationBytes()); // never add CARDMEMORY
                }
                // make single byte[]
                configBytes = keys.GetConcatenated();
                
            }


            return configBytes;
        }


        private byte[] CreateSettingsFile()
        {

            // The block size comes from CardSettings.currentSize and must be at least six bytes
            // for the SetSystem subsection; any byte not set below remains 0x00.
            byte[] settings = new byte[CardSettings.currentSize];

            settings[0] = 2; // settings version
            // ParseSettingsFile reads byte 1 back, turning 2 into CardHasOSDPKey and 1 into
            // DeactivateSecureOSDP; the OSDP key itself travels separately in the key file.
            if (this.SecureOSDP)
            {
                settings[1] = 2; // secure OSDP on card
            }
            else if (this.DeactivateSecureOSDP)
            {
                settings[1] = 1; // deactivate secure OSDP on card
            }
            else
            {
                settings[1] = 0; // keep secure OSDP
            }
            // HasCardKeysOnCard counts a key only when its include flag is also set, so a card
            // whose keys are present but excluded writes 0 here.
            if (this.HasCardKeysOnCard)
            {
                settings[2] = 1; // card has at least one key configured on it
            }
            else
            {
                settings[2] = 0; // card has no keys configured on it (probably does have OSDP key)
            }

            // Only SetSystem cards store their type and system type; ParseSettingsFile takes the
            // 0xEE marker as the sign that bytes 4 and 5 are present and then sets
            // HasReadConfigCardType. SetSystem has the enum value 4, so byte 4 holds 4.
            if (this.ConfigCardType == configCardType.SetSystem)
            {
                settings[3] = 0xEE; // settings subsection follows
                settings[4] = (byte)this.ConfigCardType;
                settings[5] = (byte)this.SystemType;
            }

            return settings;
        }

        #endregion

        #region File/card properties

        /// <summary>
        /// Path of the XML file last loaded or saved; null or empty means the card has not been
        /// saved yet, which is what IsNewCard reports.
        /// </summary>
        [XmlIgnore] //not to be serialised
        public string FileName
        {
            get;
            set;
        }

        [XmlIgnore] //not to be serialised
        public string ShortFileName
        {
            // Takes the text after the last backslash, so a path ending in cards\door.xml gives
            // door.xml, and a name without any backslash is returned whole. FileName must not be
            // null when this is read.
            get
            {
                string file;
                int s = this.FileName.LastIndexOf("\\"); 
                if ( s != -1)
                {
                    file = this.FileName.Substring(s + 1);
                }
                else 
                {
                    file = this.FileName;
                }
                return file;
            }
        }


        /// <summary>
        /// Set true by SetDefaults and false after a successful load from XML or save; not stored
        /// in the XML.
        /// </summary>
        [XmlIgnore] //not to be serialised
        public bool IsDirty
        {
            get;
            set;
        }

        [XmlIgnore] //not to be serialised
        public bool IsNewCard
        {
            get
            {
                if ((FileName == null) || (FileName == ""))
                {
                    return true;
                }

                return false;
            }
            
        }

        /// <summary>
        /// LoadConfigCardFiles sets this after reading the files from a physical card; not stored
        /// in the XML.
        /// </summary>
        [XmlIgnore] //not to be serialised
        public bool IsReadCard
        {
            get;
            set;
        }

        #endregion File/card properties

        #region Password properties and methods
        /// <summary>
        /// Depends on PasswordMD5, which is XmlIgnore and only set by the Password setter, so a
        /// card loaded from XML reports no password until Password is assigned even though
        /// PasswordMD5Encrypted came from the file.
        /// </summary>
        [XmlIgnore] //not to be serialised
        public bool HasPassword
        {
            get 
            {
                return (PasswordMD5 == null) ? false: true;
            }
        }

        /// <summary>
        /// Verify an entered password against the encrypted MD5 hash of the password stored with the card.
        /// </summary>
        /// <param name="password"></param>

        internal bool VerifyEnteredPassword(string password)
        {
            // convert entered password to MD5 hash
            SHA512 tmpSHA512 = SHA512.Create();
            // Recreates what the Password setter derives, the SHA-512 and MD5 of the ASCII bytes
            // of the entered text. Bytes 0 to 15 and 16 to 31 of the SHA-512 become the key and IV
            // that decrypt the stored PasswordMD5Encrypted, and a match with the fresh MD5
            // confirms the password.
            MD5 tmpMD5 = MD5.Create();
            byte[] tmpKey = System.Text.Encoding.ASCII.GetBytes(password);
            byte[] hashSHA512 = tmpSHA512.ComputeHash(tmpKey);
            byte[] hashMD5 = tmpMD5.ComputeHash(tmpKey);

            // decrypted the encrypted MD5 hash of the password in the file
            // first 16 bytes of the SHA512 hashed password is the encryption key
            byte[] aesKey = new byte[16];
            Array.Copy(hashSHA512, aesKey, 16);
            // second 16 bytes of the SHA512 hashed password is the encryption initialization vector (IV)
            byte[] initVector = new byte[16];
            Array.Copy(hashSHA512, 16, initVector, 0, 16);

            byte[] decryptedMD5 = CCCT_CardFunctions.CipherStuff.DecryptAES(this.PasswordMD5Encrypted, aesKey, initVector);
            
            // The loop runs over the decrypted array's length and returns false at the first
            // differing byte; only a full match returns true.
            for (int i = 0; i < decryptedMD5.Length; i++)
            {
                if (decryptedMD5[i] != hashMD5[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Plain MD5 of the password, held only in memory; its presence is exactly what HasPassword
        /// tests.
        /// </summary>
        [XmlIgnore] //not to be serialised
        public byte[] PasswordMD5
        {
            get;
            set;
        }


        /// <summary>
        /// Serialised form of the password check value. The getter encrypts PasswordMD5 with the
        /// current key on first read and caches the result; without a password Encrypt returns
        /// null, nothing is cached and each later read tries again.
        /// </summary>
        public byte[] PasswordMD5Encrypted
        {
            get 
            {
                if (_passwordMD5Encrypted == null)
                {
                    _passwordMD5Encrypted = Encrypt(this.PasswordMD5);
                }
                return _passwordMD5Encrypted;
            }
            set 
            {
                this._passwordMD5Encrypted = value;
            }
        }


        // convenience property
        [XmlIgnore] //not to be serialised
        public string Password
        {
            // Write-only; assigning clears the cached encrypted MD5 so the next read re-encrypts
            // it with the new key. The cached key ciphertexts in the _key...Encrypted fields are
            // not touched by this setter.
            set 
            {
                _passwordMD5Encrypted = null;
                if (value != null)
                {
                    // SHA 512 bit hash of password, to use first half as encryption key and second half as Initialization Vector (IV) for calculating corresponding AES encrypted MD5 hash of password
                    SHA512 tmpSHA512 = SHA512.Create();
                    byte[] tmpKey = System.Text.Encoding.ASCII.GetBytes(value);
                    byte[] hashSHA512 = tmpSHA512.ComputeHash(tmpKey);
                    // MD5 of password, to encrypt as MD5, and store in file
                    MD5 tmpMD5 = MD5.Create();
                    byte[] hash = tmpMD5.ComputeHash(tmpKey);


                    // The full 64-byte hash goes to both setters: EncryptionKey copies bytes 0 to
                    // 15 and EncryptionIV copies bytes 16 to 31.
                    EncryptionKey = hashSHA512;
                    EncryptionIV = hashSHA512;
                    PasswordMD5 = hash;
                }
                else
                {
                    // A null password removes key, IV and MD5 together, so HasPassword turns false
                    // and Encrypt and Decrypt return null from then on.
                    EncryptionIV = null;
                    EncryptionKey = null;
                    PasswordMD5 = null;
                }
            }
        }

        [XmlIgnore] //not to be serialised
        public byte[] EncryptionKey
        {
            get
            {
                return _encryptionKey;
            }
            set 
            {
                // Null clears the key; any other value must hold at least 16 bytes, of which the
                // first 16 are copied into a buffer owned by this instance.
                if (value == null)
                {
                    _encryptionKey = null;
                    return;
                }
                if (_encryptionKey == null)
                {
                    _encryptionKey = new byte[16]; // 128 bits - extract from the 512 bits (64 bytes)
                }
                Array.Copy(value, _encryptionKey, 16);
            }
        }

        [XmlIgnore] //not to be serialised
        public byte[] EncryptionIV
        {
            get
            {
                return _encryptionIV;
            }
            set 
            {
                if (value == null)
                {
                    _encryptionIV = null;
                    return;
                }
                if (_encryptionIV == null)
                {
                    _encryptionIV = new byte[16]; // 128 bits - extract from the 512 bits (64 bytes)
                }
                // Copies the second block of 16 bytes, so the value must be at least 32 bytes
                // long, which a 64-byte SHA-512 hash satisfies.
                Array.Copy(value, 16, _encryptionIV, 0, 16);
            }
        }

        
        /// <summary>
        /// Turns a hex key string into bytes through StringToHex and encrypts them; returns null
        /// when no password is set.
        /// </summary>
        private byte[] EncryptHexString(string plainData)
        {
            return Encrypt(StringToHex.ToByteArray(plainData));
        }

        /// <summary>
        /// Encryption in this class goes through here or SaveEncryptedForIntegrated, using AES with
        /// the password-derived key and IV.
        /// </summary>
        private byte[] Encrypt(byte[] plainData)
        {
            if (!this.HasPassword)
            {
                return null;
            }

            return CCCT_CardFunctions.CipherStuff.EncryptAES(plainData, this.EncryptionKey, this.EncryptionIV);
        }
        /// <summary>
        /// Decrypts a stored key and keeps only the first keylength characters of its hex text,
        /// dropping anything beyond the key's own length; with keylength 12, for example, only 12
        /// hex characters remain.
        /// </summary>
        private string DecryptKey(byte[] cipheredKey, int keylength)
        {
            if (cipheredKey == null)
            {
                return null;
            }

            string decipheredKeyWithPadding = this.DecryptHexString(cipheredKey);
            // Null or empty text is returned as it is, since Substring would throw on it.
            if (string.IsNullOrEmpty(decipheredKeyWithPadding))
            {
                return decipheredKeyWithPadding;
            }
            return decipheredKeyWithPadding.Substring(0, keylength);
        }

        private string DecryptHexString(byte[] cipherData)
        {

            return StringToHex.ToString(this.Decrypt(cipherData));
        }

        /// <summary>
        /// Returns null instead of throwing when there is no password or no ciphertext; DecryptKeys
        /// then turns such keys into null strings.
        /// </summary>
        private byte[] Decrypt(byte[] cipherData)
        {
            if (this.HasPassword && cipherData != null)
            {
                return CCCT_CardFunctions.CipherStuff.DecryptAES(cipherData, this.EncryptionKey, this.EncryptionIV);
            }
            return null;
        }
        #endregion Password properties and methods


        #region IDataErrorInfo Members

        /// <summary>
        /// No object-level error; WPF bindings ask per property through the indexer below.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; } // no object level error
        }

        /// <summary>
        /// WPF calls this for each bound property name; names outside ValidatedProperties get null
        /// and therefore no error.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get { return ValidationGetError(propertyName); }
        }

        /// <summary>
        /// Runs every validated property through ValidationGetError and becomes false as soon as
        /// one of them reports an error.
        /// </summary>
        public bool IsValid
        {
            get 
            {
                foreach (string property in ValidatedProperties)
                {
                    if (ValidationGetError(property) != null) { return false; }
                }
                return true; 
            }
        }

        /// <summary>
        /// Same walk as IsValid, but reports the first failing name in ValidatedProperties order,
        /// so an invalid DisplayTimeout is reported before any key error.
        /// </summary>
        public bool Validate(ref string failingProperty)
        {
            foreach (string property in ValidatedProperties)
            {
                if (ValidationGetError(property) != null) 
                {
                    failingProperty = property;
                    return false; 
                }
            }
            return true; 
        }

        /// <summary>
        /// The only names ValidationGetError checks; IsValid and Validate walk this list in order,
        /// and any other property name yields no error.
        /// </summary>
        static readonly string[] ValidatedProperties = 
        { 
            "DisplayTimeout",
            "KeyPadTimeout",
            "SectorClassic",
            "SectorPlusSL1",
    	    "SectorPlusSL2",
	        "SectorPlusSL3",
            "BlockInSectorClassic",
            "BlockInSectorPlusSL1",
            "BlockInSectorPlusSL2",
            "BlockInSectorPlusSL3",
            "OffsetClassic",
    	    "OffsetPlusSL1",
    	    "OffsetPlusSL2",
    	    "OffsetPlusSL3",
    	    "OffsetDesFire",
    	    "LengthClassic",
    	    "LengthPlusSL1",
    	    "LengthPlusSL2",
    	    "LengthPlusSL3",
    	    "LengthDesFire",
    	    "ApplicationDesFire",
    	    "FileIDDesFire",
    	    "KeyClassic",
    	    "KeyPlusSL1",
    	    "KeyPlusSL2",
    	    "KeyPlusSL3",
    	    "KeyDesFire",
    	    "KeyOSDP",
    	    "CardAuthKeyPlusSL1",
            "CardAuthKeyPlusSL2"
        };

        /// <summary>
        /// Maps a property name to an error message or null. Several checks apply only in certain
        /// states, for example keys only when the profile is used, its key is included and it reads
        /// memory, so changing those states can make a stored value valid or invalid without the
        /// value itself changing.
        /// </summary>
        string ValidationGetError(string propertyName)
        {
            // Only validate the properties in the array above. All others are validated based on use cases elsewhere
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case "DisplayTimeout":
                    // Timeouts are milliseconds compared in whole seconds after integer division:
                    // 7000 ms is 7, 999 ms is 0 and fails the minimum of 1, and 60999 ms is 60 and
                    // still passes the normal limit.
                    if (App.AllowMaximumDisplayTimeout)
                    {
                        error = this.ValidateTimeoutValue(this.DisplayTimeout, 1, (int.MaxValue / 500)); // Allow up to 4294967 seconds
                    }
                    else
                    {
                        error = this.ValidateTimeoutValue(this.DisplayTimeout, 1, 60); // normally limited to 1 minute
                    }
                    break;
                case "KeyPadTimeout":
                    // In every other backlight mode the keypad timeout is not checked at all.
                    if (this.KeyPadBacklight == keyPadBacklight.OnWhenActive) // final value can be set graphically (system-wide setting offers more options, but is not supported by card)
                    {
                        error = this.ValidateTimeoutValue(this.KeyPadTimeout, 1, 60);
                    }
                    break;

                case "SectorClassic":
                    // Sectors are accepted from 0 to 39; the block range then depends on the
                    // sector, see ValidateBlockInSector.
                    error = this.ValidateIntValue(this.SectorClassic, 0, 39);
                    break;
                case "SectorPlusSL1":
                    error = this.ValidateIntValue(this.SectorPlusSL1, 0, 39);
                    break;
                case "SectorPlusSL2":
                    error = this.ValidateIntValue(this.SectorPlusSL2, 0, 39);
                    break;
                case "SectorPlusSL3":
                    error = this.ValidateIntValue(this.SectorPlusSL3, 0, 39);
                    break;
                case "BlockInSectorClassic":
                    error = this.ValidateBlockInSector(this.SectorClassic, this.BlockInSectorClassic);
                    break;
                case "BlockInSectorPlusSL1":
                    error = this.ValidateBlockInSector(this.SectorPlusSL1, this.BlockInSectorPlusSL1);
                    break;
                case "BlockInSectorPlusSL2":
                    error = this.ValidateBlockInSector(this.SectorPlusSL2, this.BlockInSectorPlusSL2);
                    break;
                case "BlockInSectorPlusSL3":
                    error = this.ValidateBlockInSector(this.SectorPlusSL3, this.BlockInSectorPlusSL3);
                    break;
                case "OffsetClassic":
                    // Offsets are accepted from 0 to 255 for every profile that has one.
                    error = this.ValidateIntValue(this.OffsetClassic, 0, 255);
                    break;
                case "OffsetPlusSL1":
                    error = this.ValidateIntValue(this.OffsetPlusSL1, 0, 255);
                    break;
                case "OffsetPlusSL2":
                    error = this.ValidateIntValue(this.OffsetPlusSL2, 0, 255);
                    break;
                case "OffsetPlusSL3":
                    error = this.ValidateIntValue(this.OffsetPlusSL3, 0, 255);
                    break;
                case "OffsetDesFire":
                    error = this.ValidateIntValue(this.OffsetDesFire, 0, 255);
                    break;
                case "LengthClassic":
                    // Length must first lie in 1 to 255; only then, and only for the read-memory
                    // action, is the byte-multiple rule applied, so a length of 12 with ByteSwap
                    // fails while 16 passes.
                    error = this.ValidateIntValue(this.LengthClassic, 1, 255);
                    if ((error == null) && (this.ActionClassic == ProfileData.action.ReadMemory))
                    {
                        error = this.ValidateLengthIsBytes(this.LengthClassic, this.DataFormatClassic);
                    }
                    break;
                case "LengthPlusSL1":
                    error = this.ValidateIntValue(this.LengthPlusSL1, 1, 255);
                    if ((error == null) && (this.ActionPlusSL1 == ProfileData.action.ReadMemory))
                    {
                        error = this.ValidateLengthIsBytes(this.LengthPlusSL1, this.DataFormatPlusSL1);
                    }
                    break;
                case "LengthPlusSL2":
                    error = this.ValidateIntValue(this.LengthPlusSL2, 1, 255);
                    if ((error == null) && (this.ActionPlusSL2 == ProfileData.action.ReadMemory))
                    {
                        error = this.ValidateLengthIsBytes(this.LengthPlusSL2, this.DataFormatPlusSL2);
                    }
                    break;
                case "LengthPlusSL3":
                    error = this.ValidateIntValue(this.LengthPlusSL3, 1, 255);
                    if ((error == null) && (this.ActionPlusSL3 == ProfileData.action.ReadMemory))
                    {
                        error = this.ValidateLengthIsBytes(this.LengthPlusSL3, this.DataFormatPlusSL3);
                    }
                    break;
                case "LengthDesFire":
                    error = this.ValidateIntValue(this.LengthDesFire, 1, 255);
                    if ((error == null) && (this.ActionDesFire == ProfileData.action.ReadMemory))
                    {
                        error = this.ValidateLengthIsBytes(this.LengthDesFire, this.DataFormatDesFire);
                    }
                    break;
                case "ApplicationDesFire":
                    // Exactly six characters are required; the characters themselves are not
                    // checked here.
                    error = this.ValidateApplicationLength(this.ApplicationDesFire, 6); // length 6 
                    break;
                case "FileIDDesFire":
                    error = this.ValidateIntValue(this.FileIDDesFire, 0, 28);
                    break;
                case "KeyClassic":
                    // Classic and PlusSL read keys must have 12 hex characters, 6 bytes, while the
                    // card-authentication, PlusSL3 and DesFire keys have 32, 16 bytes; each is
                    // checked only when the profile is used, its key is included and it reads
                    // memory.
                    if (this.UseClassic && this.IncludeKeyDataClassic && (this.ActionClassic == ProfileData.action.ReadMemory))
                    {
                        error = this.ValidateKeyLength(this.KeyClassic, 12);
                    }
                    break;
                case "KeyPlusSL1":
                    if (this.UsePlusSL1 && this.IncludeKeyDataPlusSL1 && (this.ActionPlusSL1 == ProfileData.action.ReadMemory))
                    {
                       error = this.ValidateKeyLength(this.KeyPlusSL1, 12);
                    }
                    break;
                case "CardAuthKeyPlusSL1":
                    if (this.UsePlusSL1 && this.IncludeKeyDataPlusSL1 && (this.ActionPlusSL1 == ProfileData.action.ReadMemory))
                    {
                        error = this.ValidateKeyLength(this.CardAuthKeyPlusSL1, 32);
                    }
                    break;
                case "KeyPlusSL2":
                    if (this.UsePlusSL2 && this.IncludeKeyDataPlusSL2 && (this.ActionPlusSL2 == ProfileData.action.ReadMemory))
                    {
                        error = this.ValidateKeyLength(this.KeyPlusSL2, 12);
                    }
                    break;
                case "CardAuthKeyPlusSL2":
                    if (this.UsePlusSL2 && this.IncludeKeyDataPlusSL2 && (this.ActionPlusSL2 == ProfileData.action.ReadMemory))
                    {
                        error = this.ValidateKeyLength(this.CardAuthKeyPlusSL2, 32);
                    }
                    break;
                case "KeyPlusSL3":
                    if (this.UsePlusSL3 && this.IncludeKeyDataPlusSL3 && (this.ActionPlusSL3 == ProfileData.action.ReadMemory))
                    {
                        error = this.ValidateKeyLength(this.KeyPlusSL3, 32);
                    }
                    break;
                case "KeyDesFire":
                    if (this.UseDesFire && this.IncludeKeyDataDesFire && (this.ActionDesFire == ProfileData.action.ReadMemory))
                    {
                        error = this.ValidateKeyLength(this.KeyDesFire, 32);
                    }
                    break;
                case "KeyOSDP":
                    // The OSDP key is checked whenever secure OSDP is being activated, independent
                    // of any profile settings.
                    if (this.SecureOSDP)
                    {
                        error = this.ValidateKeyLengthNotEmpty(this.KeyOSDP, 32);
                    }
                    break;

            }
            return error;
        }

        /// <summary>
        /// Sectors 0 to 31 accept blocks 0 to 3; a null sector or one above 31 accepts blocks 0 to
        /// 15. Example: sector 31 with block 5 fails, sector 32 with block 5 passes.
        /// </summary>
        private string ValidateBlockInSector(int? sector, int? blockInSector)
        {
            if ( sector <= 31 && sector != null)
            {
                return ValidateIntValue(blockInSector, 0, 3);
            }
            else
            {
                return ValidateIntValue(blockInSector, 0, 15);
            }
        }

        /// <summary>
        /// Length must be a bytes (8 bits) if we're using swap mode, so it must be a multiple of 8
        /// </summary>
        /// <param name="length"></param>
        /// <param name="dataFormat"></param>
        /// <returns></returns>
        private string ValidateLengthIsBytes(int? length, ProfileData.dataFormat dataFormat)
        {
            // A null length always fails; otherwise only ByteSwap constrains it, so 24 passes and
            // 20 fails because 20 % 8 is 4.
            string error = null;

            if (!length.HasValue || ((dataFormat == ProfileData.dataFormat.ByteSwap) && ((length % 8) != 0)))
            {
                error = string.Format("When using Reverse bytes,\nlength needs to be a multiple\nof 8 bits");
            }
            return error;
        }

        /// <summary>
        /// Inclusive range check for non-nullable values, returning the same message format as the
        /// nullable overload.
        /// </summary>
        private string ValidateIntValue(int value, int min, int max)
        {
            if ((value < min) || (value > max))
            {
                return string.Format("Enter a value between {0} and {1}", min, max);
            }
            return null;
        }

        /// <summary>
        /// Inclusive range check in which null is treated as out of range.
        /// </summary>
        private string ValidateIntValue(int? value, int min, int max)
        {
            if ((value == null) || (value < min) || (value > max))
            {
                return string.Format("Enter a value between {0} and {1}", min, max);
            }
            return null;
        }

        /// <summary>
        /// Overload for the ulong display timeout; value is in milliseconds while min and max are
        /// seconds, and the message shows the limits in seconds.
        /// </summary>
        private string ValidateTimeoutValue(ulong? value, ulong min, ulong max)
        {
            if ((value == null) || value / 1000 < min || value / 1000 > max)
            {
                return string.Format("Enter a value between {0} and {1}", min, max);
            }
            return null;
        }

        /// <summary>
        /// The same millisecond to second check for int timeouts such as KeyPadTimeout; null fails.
        /// </summary>
        private string ValidateTimeoutValue(int? value, int min, int max)
        {
            if ((value == null) || value / 1000 < min || value / 1000 > max)
            {
                return string.Format("Enter a value between {0} and {1}", min, max);
            }
            return null;
        }

        /// <summary>
        /// Given the other constraints on it (length of Desfire application) we should always need 6 characters when populated
        /// so don't allow empty.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private string ValidateApplicationLength(string str, int length)
        {
            // Null or any length other than exactly length fails.
            if ((str == null) || (str.Length != length))
            {
                return string.Format("Enter the application with {0} digits (0-9) and letters (A-F)", length);
            }
            return null;
        }

        /// <summary>
        /// Key strings must have exactly length characters; null fails too.
        /// </summary>
        private string ValidateKeyLength(string str, int length)
        {
            if ((str == null) || (str.Length != length))
            {
                return string.Format("Enter the key with {0} digits (0-9) and letters (A-F)", length);
            }
            return null;
        }

        /// <summary>
        /// Applies the same exact-length rule as ValidateKeyLength; ValidationGetError uses it for
        /// the OSDP key.
        /// </summary>
        private string ValidateKeyLengthNotEmpty(string str, int length)
        {
            if ((str == null) || (str.Length != length))
            {
                return string.Format("Enter the key with {0} digits (0-9) and letters (A-F)", length);
            }

            return null;
        }
        #endregion

        #region Card type
        /// <summary>
        /// Type of configuration card
        /// </summary>
        public configCardType ConfigCardType
        {
            // Decides what CreateConfigurationFile, CreateKeyFile, getMiscCardBytes and
            // CreateSettingsFile emit; for SetSystem cards its numeric value is stored in settings
            // byte 4.
            get;
            set;
        }
        /// <summary>
        /// Written to settings byte 5 and turned into the LED mode byte by getLedMode; both uses
        /// only occur for SetSystem cards.
        /// </summary>
        public systemType SystemType
        {
            get;
            set;
        }
        #endregion Card type

        #region OSDP
        /// <summary>
        /// Activating secure OSDP makes CreateKeyFile write the OSDP key, settings byte 1 become 2,
        /// and the KeyOSDP validation apply.
        /// </summary>
        public bool SecureOSDP
        {
            get
            {
                return _secureOSDP;
            }
            set 
            {
                // Setting true clears DeactivateSecureOSDP, whose setter only touches this flag
                // when it is itself set true, so the pair does not recurse; setting false leaves
                // the other flag as it is.
                _secureOSDP = value;
                if (_secureOSDP == true)
                {
                    this.DeactivateSecureOSDP = false;
                }
            }
        }

        public bool DeactivateSecureOSDP
        {
            get
            {
                return _deactivateSecureOSDP;
            }
            set
            {
                _deactivateSecureOSDP = value;
                if (_deactivateSecureOSDP == true)
                {
                    this.SecureOSDP = false;
                }
            }
        }

        // convenience property
        public osdp OSDP
        {
            // Maps the two flags to one of three states, checking SecureOSDP first.
            get
            {
                if (this.SecureOSDP)
                {
                    return osdp.ActivateOSDP;
                }
                else if (this.DeactivateSecureOSDP)
                {
                    return osdp.DeactivateOSDP;
                }
                else
                {
                    return osdp.KeepOSDP;
                }
            }
            set
            {
                // Activating or deactivating goes through the respective setter, which clears the
                // other flag; KeepOSDP clears both.
                if (value == osdp.ActivateOSDP)
                {
                    this.SecureOSDP = true;

                }
                else if (value == osdp.DeactivateOSDP)
                {
                    this.DeactivateSecureOSDP = true;
                }
                else
                {
                    this.SecureOSDP = false;
                    this.DeactivateSecureOSDP = false;
                }
            }
        }
        #endregion


        #region public properties for control binding

        /// <summary>
        /// KeepConfiguration leaves profile commands out of the configuration file and profile keys
        /// out of the key file; with either other value every profile command is written and this
        /// value is passed on to getCardBytes.
        /// </summary>
        public cardProfileConfiguration CardProfileConfiguration
        {
            get;
            set;

        }

        public string DescriptionText
        {
            get;
            set;
        }

        /// <summary>
        /// Written as one byte with Convert.ToByte, so a value outside 0 to 255 throws an
        /// OverflowException when the misc command is built.
        /// </summary>
        public int UnitAddress
        {
            get;
            set;
        }

        public bool FrameFollowLED
        {
            get;
            set;

        }
        public bool FrameFollowRed
        {
            get;
            set;
        }
        public bool FrameFollowYellow
        {
            get;
            set;
        }
        public bool FrameFollowGreen
        {
            get;
            set;
        }

        public bool WiegandOptionsEnable
        {
            get;
            set;
        }

        /// <summary>
        /// Any value above 0 is written as 1 and anything else as 0.
        /// </summary>
        public int TamperOutYellowIn
        {
            get;
            set;
        }

        /// <summary>
        /// Any value above 0 is written as 1 and anything else as 0.
        /// </summary>
        public int Wiegand8or4bitmode
        {
            get;
            set;
        }

        public bool HeartbeatEnable
        {
            get;
            set;
        }


        public bool IdleModeEnable
        {
            get;
            set;
        }

        /// <summary>
        /// Written as the idle on and off colour when IdleModeEnable is true; parsing treats the
        /// value 4 as idle mode off, so 4 does not survive as an idle colour after a card round
        /// trip.
        /// </summary>
        public int IdleColourValue
        {
            get;
            set;

        }
        /// <summary>
        /// Written as 0 or 1 through Convert.ToByte(bool) and read back with Convert.ToBoolean.
        /// </summary>
        public bool YellowLedOnLostComm
        {
            get;
            set;
        }

        public bool LedControlAuto
        {
            get;
            set;
        }

        /// <summary>
        /// Volume for key press
        /// </summary>
        public int KeyPressVolume
        {
            // Stored as a 16-bit value on the card; 0 also switches the key-press melody to silent
            // when written.
            get;
            set;
        }

        public int CardReadVolume
        {
            get;
            set;
        }

        public int OtherVolume
        {
            get;
            set;
        }

        /// <summary>
        /// Written as one byte, and its presence in a parsed misc command is what marks the card as
        /// carrying configuration.
        /// </summary>
        public int CodePage
        {
            get;
            set;

        }

        /// <summary>
        /// Display timeout in milliseconds
        /// </summary>
        public ulong? DisplayTimeout
        {
            // Values above 60000 ms switch App.AllowMaximumDisplayTimeout on when they are read
            // from an XML file or from a card.
            get;
            set;
        }

        /// <summary>
        /// XmlIgnore and not written to a card by this class; it only holds a value parsed from a
        /// card's timeout command.
        /// </summary>
        [XmlIgnore]
        public int? CardRepeatTimeout
        {
            get;
            set;
        }

        [XmlIgnore]
        public int? CardHoldoffTimeout
        {
            get;
            set;

        }

        /// <summary>
        /// Written as its byte value and read back through a byte cast, so the enum numbers are the
        /// values found on the card.
        /// </summary>
        public keyPadBacklight KeyPadBacklight
        {
            get;
            set;
        }



        /// <summary>
        /// Milliseconds; validated only when the backlight mode is OnWhenActive.
        /// </summary>
        public int? KeyPadTimeout
        {
            get;
            set;
        }


        /// <summary>
        /// Tri-state: null leaves the parameter out of the misc command, true and false are written
        /// as 1 and 0.
        /// </summary>
        public bool? BlockNFC
        {
            get;
            set;
        }

        /// <summary>
        /// This and the Use, Action, Sector, Block, Offset, Length, DataFormat, Communication and
        /// KeyCardIndex properties below read and write the ProfileData slots directly, so a change
        /// through them is what CreateConfigurationFile later writes.
        /// </summary>
        public bool UseUltralight
        {
            get
            {
                return _profileData[0].Use;
            }
            set
            {
                _profileData[0].Use = value;
            }
        }

        /// <summary>
        /// Also decides whether Classic or PlusSL1 occupies the shared position in the
        /// configuration file.
        /// </summary>
        public bool UseClassic
        {
            get
            {
                return _profileData[1].Use;
            }
            set
            {
                _profileData[1].Use = value;
            }
        }

        /// <summary>
        /// PlusSL1's profile command is written only when this is true and UseClassic is false.
        /// </summary>
        public bool UsePlusSL1
        {
            get
            {
                return _profileData[2].Use;
            }
            set
            {
                _profileData[2].Use = value;
            }
        }

        public bool UsePlusSL2
        {
            get
            {
                return _profileData[3].Use;
            }
            set
            {
                _profileData[3].Use = value;
            }
        }

        public bool UsePlusSL3
        {
            get
            {
                return _profileData[4].Use;
            }
            set
            {
                _profileData[4].Use = value;
            }
        }

        public bool UseDesFire
        {
            get
            {
                return _profileData[5].Use;
            }
            set
            {
                _profileData[5].Use = value;
            }
        }

        /// <summary>
        /// ReadMemory is the action that turns on key validation and the Encrypted getters for the
        /// matching profile.
        /// </summary>
        public ProfileData.action ActionUltralight
        {
            get
            {
                return _profileData[0].Action;
            }
            set
            {
                _profileData[0].Action = value;
            }
        }

        public ProfileData.action ActionClassic
        {
            get
            {
                return _profileData[1].Action;
            }
            set
            {
                _profileData[1].Action = value;
            }
        }

        public ProfileData.action ActionPlusSL1
        {
            get
            {
                return _profileData[2].Action;
            }
            set
            {
                _profileData[2].Action = value;
            }
        }


        public ProfileData.action ActionPlusSL2
        {
            get
            {
                return _profileData[3].Action;
            }
            set
            {
                _profileData[3].Action = value;
            }
        }

        public ProfileData.action ActionPlusSL3
        {
            get
            {
                return _profileData[4].Action;
            }
            set
            {
                _profileData[4].Action = value;
            }
        }

        public ProfileData.action ActionDesFire
        {
            get
            {
                return _profileData[5].Action;
            }
            set
            {
                _profileData[5].Action = value;
            }
        }

        /// <summary>
        /// Ultralight has sector, block, offset and length values, but none of them appears in
        /// ValidatedProperties.
        /// </summary>
        public int? SectorUltralight
        {
            get
            {
                return _profileData[0].Sector;
            }
            set
            {
                _profileData[0].Sector = value;
            }
        }

        public int? SectorClassic
        {
            get
            {
                return _profileData[1].Sector;
            }
            set
            {
                _profileData[1].Sector = value;
            }
        }


        public int? SectorPlusSL1
        {
            get
            {
                return _profileData[2].Sector;
            }
            set
            {
                _profileData[2].Sector = value;
            }
        }


        public int? SectorPlusSL2
        {
            get
            {
                return _profileData[3].Sector;
            }
            set
            {
                _profileData[3].Sector = value;
            }
        }
        public int? SectorPlusSL3
        {
            get
            {
                return _profileData[4].Sector;
            }
            set
            {
                _profileData[4].Sector = value;
            }
        }

        public int? BlockInSectorUltralight
        {
            get
            {
                return _profileData[0].BlockInSector;
            }
            set
            {
                _profileData[0].BlockInSector = value;
            }
        }

        public int? BlockInSectorClassic
        {
            get
            {
                return _profileData[1].BlockInSector;
            }
            set
            {
                _profileData[1].BlockInSector = value;
            }
        }


        public int? BlockInSectorPlusSL1
        {
            get
            {
                return _profileData[2].BlockInSector;
            }
            set
            {
                _profileData[2].BlockInSector = value;
            }
        }


        public int? BlockInSectorPlusSL2
        {
            get
            {
                return _profileData[3].BlockInSector;
            }
            set
            {
                _profileData[3].BlockInSector = value;
            }
        }
        public int? BlockInSectorPlusSL3
        {
            get
            {
                return _profileData[4].BlockInSector;
            }
            set
            {
                _profileData[4].BlockInSector = value;
            }
        }

        /// <summary>
        /// Expected to hold six characters; SetDefaults starts it at six zeros.
        /// </summary>
        public string ApplicationDesFire
        {
            get
            {
                return _profileData[5].Application;
            }
            set
            {
                _profileData[5].Application = value;
            }
        }

        /// <summary>
        /// Accepted range is 0 to 28.
        /// </summary>
        public int? FileIDDesFire
        {
            get
            {
                return _profileData[5].FileID;
            }
            set
            {
                _profileData[5].FileID = value;
            }
        }

        public int? OffsetUltralight
        {
            get
            {
                return _profileData[0].Offset;
            }
            set
            {
                _profileData[0].Offset = value;
            }
        }
        public int? OffsetClassic
        {
            get
            {
                return _profileData[1].Offset;
            }
            set
            {
                _profileData[1].Offset = value;
            }
        }

        public int? OffsetPlusSL1
        {
            get
            {
                return _profileData[2].Offset;
            }
            set
            {
                _profileData[2].Offset = value;
            }
        }

        public int? OffsetPlusSL2
        {
            get
            {
                return _profileData[3].Offset;
            }
            set
            {
                _profileData[3].Offset = value;
            }
        }

        public int? OffsetPlusSL3
        {
            get
            {
                return _profileData[4].Offset;
            }
            set
            {
                _profileData[4].Offset = value;
            }
        }

        public int? OffsetDesFire
        {
            get
            {
                return _profileData[5].Offset;
            }
            set
            {
                _profileData[5].Offset = value;
            }
        }

        public int? LengthUltralight
        {
            get
            {
                return _profileData[0].Length;
            }
            set
            {
                _profileData[0].Length = value;
            }
        }

        public int? LengthClassic
        {
            get
            {
                return _profileData[1].Length;
            }
            set
            {
                _profileData[1].Length = value;
            }
        }


        public int? LengthPlusSL1
        {
            get
            {
                return _profileData[2].Length;
            }
            set
            {
                _profileData[2].Length = value;
            }
        }

        public int? LengthPlusSL2
        {
            get
            {
                return _profileData[3].Length;
            }
            set
            {
                _profileData[3].Length = value;
            }
        }

        public int? LengthPlusSL3
        {
            get
            {
                return _profileData[4].Length;
            }
            set
            {
                _profileData[4].Length = value;
            }
        }

        public int? LengthDesFire
        {
            get
            {
                return _profileData[5].Length;
            }
            set
            {
                _profileData[5].Length = value;
            }
        }

        /// <summary>
        /// ByteSwap forces the length to a multiple of 8 for read-memory profiles.
        /// </summary>
        public ProfileData.dataFormat DataFormatUltralight
        {
            get
            {
                return _profileData[0].DataFormat;
            }
            set
            {
                _profileData[0].DataFormat = value;
            }
        }

        public ProfileData.dataFormat DataFormatClassic
        {
            get
            {
                return _profileData[1].DataFormat;
            }
            set
            {
                _profileData[1].DataFormat = value;
            }
        }

        public ProfileData.dataFormat DataFormatPlusSL1
        {
            get
            {
                return _profileData[2].DataFormat;
            }
            set
            {
                _profileData[2].DataFormat = value;
            }
        }

        public ProfileData.dataFormat DataFormatPlusSL2
        {
            get
            {
                return _profileData[3].DataFormat;
            }
            set
            {
                _profileData[3].DataFormat = value;
            }
        }

        public ProfileData.dataFormat DataFormatPlusSL3
        {
            get
            {
                return _profileData[4].DataFormat;
            }
            set
            {
                _profileData[4].DataFormat = value;
            }
        }

        public ProfileData.dataFormat DataFormatDesFire
        {
            get
            {
                return _profileData[5].DataFormat;
            }
            set
            {
                _profileData[5].DataFormat = value;
            }
        }


        /// <summary>
        /// Only PlusSL3 and DesFire expose a communication setting.
        /// </summary>
        public ProfileData.communication CommunicationPlusSL3
        {
            get
            {
                return _profileData[4].Communication;
            }
            set
            {
                _profileData[4].Communication = value;
            }
        }

        public ProfileData.communication CommunicationDesFire
        {
            get
            {
                return _profileData[5].Communication;
            }
            set
            {
                _profileData[5].Communication = value;
            }
        }

        /// <summary>
        /// These map to ProfileData.KeyCardIndex of slots 1 to 5; Ultralight has no counterpart.
        /// </summary>
        public int KeyCardIndexClassic
        {
            get
            {
                return _profileData[1].KeyCardIndex;
            }
            set
            {
                _profileData[1].KeyCardIndex = value;
            }
        }

        public int KeyCardIndexPlusSL1
        {
            get
            {
                return _profileData[2].KeyCardIndex;
            }
            set
            {
                _profileData[2].KeyCardIndex = value;
            }
        }


        public int KeyCardIndexPlusSL2
        {
            get
            {
                return _profileData[3].KeyCardIndex;
            }
            set
            {
                _profileData[3].KeyCardIndex = value;
            }
        }

        public int KeyCardIndexPlusSL3
        {
            get
            {
                return _profileData[4].KeyCardIndex;
            }
            set
            {
                _profileData[4].KeyCardIndex = value;
            }
        }

        public int KeyCardIndexDesFire
        {
            get
            {
                return _profileData[5].KeyCardIndex;
            }
            set
            {
                _profileData[5].KeyCardIndex = value;
            }
        }

        /// <summary>
        /// Plain hex key, XmlIgnore; setting it discards the cached ciphertext so KeyOSDPEncrypted
        /// encrypts the new value.
        /// </summary>
        [XmlIgnore] //not to be serialised
        public string KeyOSDP
        {
            get
            {
                return _keyOSDP.KeyString;
            }
            set
            {
                _keyOSDP.KeyString = value;
                _keyOSDPEncrypted = null;
            }
        }

        /// <summary>
        /// Each profile key follows this pattern: the plain string lives in its _keyData slot and
        /// writing it nulls the matching ciphertext cache.
        /// </summary>
        [XmlIgnore] //not to be serialised
        public string KeyUltralight // not serialised - encrypted version stored
        {
            get
            {
                return _keyData[0].KeyString;
            }
            set
            {
                _keyData[0].KeyString = value;
                _keyUltralightEncrypted = null;
            }
        }

        [XmlIgnore] //not to be serialised
        public string KeyClassic // not serialised - encrypted version stored
        {
            get
            {
                return _keyData[1].KeyString;
            }
            set
            {
                _keyData[1].KeyString = value;
                _keyClassicEncrypted = null;
            }
        }
        [XmlIgnore] //not to be serialised
        public string KeyPlusSL1
        {
            get
            {
                return _keyData[2].KeyString;
            }
            set
            {
                _keyData[2].KeyString = value;
                _keyPlusSL1Encrypted = null;
            }
        }

        /// <summary>
        /// AES card-authentication key for PlusSL1 in slot 3, checked for 32 hex characters when
        /// validated.
        /// </summary>
        [XmlIgnore] //not to be serialised
        public string CardAuthKeyPlusSL1
        {
            get
            {
                return _keyData[3].KeyString;
            }
            set
            {
                _keyData[3].KeyString = value;
                _cardAuthKeyPlusSL1Encrypted = null;
            }
        }

        [XmlIgnore] //not to be serialised
        public string KeyPlusSL2
        {
            get
            {
                return _keyData[4].KeyString;
            }
            set
            {
                _keyData[4].KeyString = value;
                _keyPlusSL2Encrypted = null;
            }
        }

        [XmlIgnore]
        public string CardAuthKeyPlusSL2
        {
            get
            {
                return _keyData[5].KeyString;
            }
            set
            {
                _keyData[5].KeyString = value;
                _cardAuthKeyPlusSL2Encrypted = null;
            }
        }

        [XmlIgnore]
        public string KeyPlusSL3
        {
            get
            {
                return _keyData[6].KeyString;
            }
            set
            {
                _keyData[6].KeyString = value;
                _keyPlusSL3Encrypted = null;
            }
        }

        [XmlIgnore]
        public string KeyDesFire
        {
            get
            {
                return _keyData[7].KeyString;
            }
            set
            {
                _keyData[7].KeyString = value;
                _keyDesFireEncrypted = null;
            }
        }


        #endregion public properties for control binding

        #region Encrypted key handling

        /// <summary>
        /// Turns off secure OSDP and drops every stored ciphertext and the password check value;
        /// afterwards the Encrypted getters only encrypt the current plain keys and
        /// PasswordMD5Encrypted is rebuilt from PasswordMD5 when a password exists.
        /// </summary>
        public void SkipDecryptedKeys()
        {
            this.SecureOSDP = false;

            // clear the encrypted keys
            this.KeyOSDPEncrypted = null;
            this.KeyUltralightEncrypted = null;
            this.KeyClassicEncrypted = null;
            this.KeyPlusSL1Encrypted = null;
            this.KeyPlusSL2Encrypted = null;
            this.KeyPlusSL3Encrypted = null;
            this.KeyDesFireEncrypted = null;
            this.CardAuthKeyPlusSL1Encrypted = null;
            this.CardAuthKeyPlusSL2Encrypted = null;

            this.PasswordMD5Encrypted = null;
        }

        /// <summary>
        /// Requires Password to have been assigned, otherwise Decrypt returns null and every key
        /// string becomes null. Each ciphertext is read through its getter, which is null unless
        /// the profile is used with ReadMemory, or SecureOSDP for the OSDP key, and which encrypts
        /// the plain key when nothing is stored. The plain-key setters also null the caches, so
        /// afterwards the plain strings are the only source.
        /// </summary>
        public void DecryptKeys()
        {
            this.KeyOSDP = DecryptKey(this.KeyOSDPEncrypted, this._keyOSDP.KeyStringLength);
            this.KeyUltralight = DecryptKey(this.KeyUltralightEncrypted, this._keyData[0].KeyStringLength);
            this.KeyClassic = DecryptKey(this.KeyClassicEncrypted, this._keyData[1].KeyStringLength);
            this.KeyPlusSL1 = DecryptKey(this.KeyPlusSL1Encrypted, this._keyData[2].KeyStringLength);
            this.KeyPlusSL2 = DecryptKey(this.KeyPlusSL2Encrypted, this._keyData[4].KeyStringLength);
            this.KeyPlusSL3 = DecryptKey(this.KeyPlusSL3Encrypted, this._keyData[6].KeyStringLength);
            this.KeyDesFire = DecryptKey(this.KeyDesFireEncrypted, this._keyData[7].KeyStringLength);
            this.CardAuthKeyPlusSL1 = DecryptKey(this.CardAuthKeyPlusSL1Encrypted, this._keyData[3].KeyStringLength);
            this.CardAuthKeyPlusSL2 = DecryptKey(this.CardAuthKeyPlusSL2Encrypted, this._keyData[5].KeyStringLength);

            // Check if the keys are empty. If they are, switch off the corresponding flags.
            if (this.SecureOSDP)
            {
                // A secure OSDP flag without a usable key is dropped, so no OSDP activation with
                // an empty key is written later.
                if ((this.KeyOSDP == null) || (this.KeyOSDP.Length == 0))
                {
                    this.SecureOSDP = false; // didn't find a correct key in the encrypted keycard
                }
            }

            // Only the Classic and DesFire include flags are switched off for empty keys; the
            // other profiles keep their flags.
            if ((this.ActionClassic == ProfileData.action.ReadMemory) && this.IncludeKeyDataClassic)
            {
                if ((this.KeyClassic == null) || (this.KeyClassic.Length == 0))
                {
                    this.IncludeKeyDataClassic = false;
                }
            }

            if ((this.ActionDesFire == ProfileData.action.ReadMemory) && this.IncludeKeyDataDesFire)
            {
                if ((this.KeyDesFire == null) || (this.KeyDesFire.Length == 0))
                {
                    this.IncludeKeyDataDesFire = false;
                }
            }
        }

        /// <summary>
        /// Has an encrypted key file, or at least some of the keys in it
        /// </summary>
        public bool HasEncryptedKeys
        {
            // Any non-empty ciphertext counts. The getters encrypt current plain keys when nothing
            // is stored, so with a password set this can also reflect plain keys that were never
            // stored as ciphertext.
            get
            {
                if ((this.KeyOSDPEncrypted != null) && (this.KeyOSDPEncrypted.Length > 0))
                {
                    return true;
                }
                if ((this.KeyUltralightEncrypted != null) && (this.KeyUltralightEncrypted.Length > 0))
                {
                    return true;
                }
                if ((this.KeyClassicEncrypted != null) && (this.KeyClassicEncrypted.Length != 0))
                {
                    return true;
                }
                if ((this.KeyPlusSL1Encrypted != null) && (this.KeyPlusSL1Encrypted.Length != 0))
                {
                    return true;
                }
                if ((this.KeyPlusSL2Encrypted != null) && (this.KeyPlusSL2Encrypted.Length != 0))
                {
                    return true;
                }
                if ((this.KeyPlusSL3Encrypted != null) && (this.KeyPlusSL3Encrypted.Length != 0))
                {
                    return true;
                }
                if ((this.KeyDesFireEncrypted != null) && (this.KeyDesFireEncrypted.Length != 0))
                {
                    return true;
                }
                if ((this.CardAuthKeyPlusSL1Encrypted != null) && (this.CardAuthKeyPlusSL1Encrypted.Length != 0))
                {
                    return true;
                }
                if ((this.CardAuthKeyPlusSL2Encrypted != null) && (this.CardAuthKeyPlusSL2Encrypted.Length != 0))
                {
                    return true;
                }
                return false;
            }
        }
        #endregion Encrypted key handling

        #region Profile operations

        /// <summary>
        /// Has any profiles for command card creation been set
        /// Needed for providing the default card profile configuration when loading
        /// </summary>
        public bool HasProfiles
        {
            get
            {
                // Checks all seven slots, VCA included.
                for (int profileNum = 0; profileNum < this._profileData.Length; profileNum++)
                {
                    if (this._profileData[profileNum].Use)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion Profile operations

        #region Key operations
        /// <summary>
        /// Controls whether to display security keys on the security tab:
        /// active if the card has read security keys (and card is striped), or is a new card
        /// </summary>
        public bool CardHasCardKeys
        {
            // Filled from settings byte 2 by ParseSettingsFile.
            get;
            set;
        }

        /// <summary>
        /// New binary SecuredOSDP parameter - allows radio to be reset when reading card, without clearing cardkeys flag
        /// </summary>
        public bool CardHasOSDPKey
        {
            // Filled from settings byte 1 being 2; it records that the card carried an OSDP key
            // without changing SecureOSDP, which parseKeyCardString sets when it finds the key.
            get;
            set;
        }

        /// <summary>
        /// Settings format of the card being read, 1 when there is no settings block; version 1
        /// makes the frame parser decrement selector numbers.
        /// </summary>
        public byte ReadingCardVersion
        {
            get;
            set;
        }

        /// <summary>
        /// True once settings byte 3 held 0xEE; LoadConfigCardFiles then keeps the type from the
        /// settings instead of inferring it.
        /// </summary>
        public bool HasReadConfigCardType
        {
            get;
            set;
        }

        /// <summary>
        /// True when any of the eight key slots holds a non-empty string, regardless of use or
        /// include flags; HasKeys combines it with SecureOSDP.
        /// </summary>
        private bool HasCardKeys
        {
            get
            {
                for (int keyNum = 0; keyNum < this._keyData.Length; keyNum++)
                {
                    if (this._keyData[keyNum].KeyString != "")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Counts a key only when its include flag is set; both PlusSL1 slots follow
        /// IncludeKeyDataPlusSL1 and both PlusSL2 slots follow IncludeKeyDataPlusSL2. The result
        /// becomes settings byte 2.
        /// </summary>
        public bool HasCardKeysOnCard
        {
            get
            {
                if ((this._keyData[0].KeyString != "") && this.IncludeKeyDataUltralight)
                {
                    return true;
                }
                if ((this._keyData[1].KeyString != "") && this.IncludeKeyDataClassic)
                {
                    return true;
                }
                if ((this._keyData[2].KeyString != "") && this.IncludeKeyDataPlusSL1)
                {
                    return true;
                }
                if ((this._keyData[3].KeyString != "") && this.IncludeKeyDataPlusSL1)
                {
                    return true;
                }
                if ((this._keyData[4].KeyString != "") && this.IncludeKeyDataPlusSL2)
                {
                    return true;
                }
                if ((this._keyData[5].KeyString != "") && this.IncludeKeyDataPlusSL2)
                {
                    return true;
                }
                if ((this._keyData[6].KeyString != "") && this.IncludeKeyDataPlusSL3)
                {
                    return true;
                }
                if ((this._keyData[7].KeyString != "") && this.IncludeKeyDataDesFire)
                {
                    return true;
                }
                return false;
            }
        }

        public bool HasKeys
        {
            get
            {
                return (this.HasCardKeys || this.SecureOSDP);
            }
        }

        /// <summary>
        /// Null unless SecureOSDP is true. With nothing stored the getter encrypts the current
        /// plain key on every read without caching it; a stored value, from XML or the setter, is
        /// returned unchanged.
        /// </summary>
        public byte[] KeyOSDPEncrypted
        {
            get 
            {
                if (this.SecureOSDP)
                {
                    if ((this._keyOSDPEncrypted == null) || (this._keyOSDPEncrypted.Length == 0))
                    {
                        return this.EncryptHexString(this.KeyOSDP);
                    }
                    return this._keyOSDPEncrypted; 
                }
                return null;
            }
            set
            {
                this._keyOSDPEncrypted = value;
            }
        }

        /// <summary>
        /// Same pattern: null unless Ultralight is used with ReadMemory, so a key for an unused or
        /// UID-only profile is not serialised.
        /// </summary>
        public byte[] KeyUltralightEncrypted
        {
            get
            {
                if (this.UseUltralight && (this.ActionUltralight == ProfileData.action.ReadMemory))
                {
                    if ((this._keyUltralightEncrypted == null) || (this._keyUltralightEncrypted.Length == 0))
                    {
                        return this.EncryptHexString(this.KeyUltralight);
                    }
                    return this._keyUltralightEncrypted;
                }
                return null;
            }
            set
            {
                this._keyUltralightEncrypted = value;
            }
        }

        public byte[] KeyClassicEncrypted
        {
            get 
            {
                if (this.UseClassic && (this.ActionClassic == ProfileData.action.ReadMemory))
                {
                    if ((this._keyClassicEncrypted == null) || (this._keyClassicEncrypted.Length == 0))
                    {
                        return this.EncryptHexString(this.KeyClassic);
                    }
                    return this._keyClassicEncrypted; 
                }
                return null;
            }
            set
            {
                this._keyClassicEncrypted = value;
            }
        }
        /// <summary>
        /// PlusSL1 read key; the PlusSL1 card-authentication ciphertext follows the same condition.
        /// </summary>
        public byte[] KeyPlusSL1Encrypted
        {
            get
            {
                if (this.UsePlusSL1 && (this.ActionPlusSL1 == ProfileData.action.ReadMemory))
                {
                    if ((this._keyPlusSL1Encrypted == null) || (this._keyPlusSL1Encrypted.Length == 0))
                    {
                        return this.EncryptHexString(this.KeyPlusSL1);
                    }
                    return this._keyPlusSL1Encrypted;
                }
                return null;
            }
            set
            {
                this._keyPlusSL1Encrypted = value;
            }
        }
        public byte[] KeyPlusSL2Encrypted
        {
            get
            {
                if (this.UsePlusSL2 && (this.ActionPlusSL2 == ProfileData.action.ReadMemory))
                {
                    if ((this._keyPlusSL2Encrypted == null) || (this._keyPlusSL2Encrypted.Length == 0))
                    {
                        return this.EncryptHexString(this.KeyPlusSL2);
                    }
                    return this._keyPlusSL2Encrypted;
                }
                return null;
            }
            set
            {
                this._keyPlusSL2Encrypted = value;
            }

        }
        public byte[] KeyPlusSL3Encrypted
        {
            get
            {
                if (this.UsePlusSL3 && (this.ActionPlusSL3 == ProfileData.action.ReadMemory))
                {
                    if ((this._keyPlusSL3Encrypted == null) || (this._keyPlusSL3Encrypted.Length == 0))
                    {
                        return this.EncryptHexString(this.KeyPlusSL3);
                    }
                    return this._keyPlusSL3Encrypted;
                }
                return null;
            }
            set
            {
                this._keyPlusSL3Encrypted = value;
            }
        }
        public byte[] KeyDesFireEncrypted
        {
            get
            {
                if (this.UseDesFire && (this.ActionDesFire == ProfileData.action.ReadMemory))
                {
                    if ((this._keyDesFireEncrypted == null) || (this._keyDesFireEncrypted.Length == 0))
                    {
                        return this.EncryptHexString(this.KeyDesFire);
                    }
                    return this._keyDesFireEncrypted;
                }
                return null;
            }
            set
            {
                this._keyDesFireEncrypted = value;
            }
        }
        /// <summary>
        /// Shares UsePlusSL1 and ActionPlusSL1 with KeyPlusSL1Encrypted, so both PlusSL1
        /// ciphertexts appear or disappear together.
        /// </summary>
        public byte[] CardAuthKeyPlusSL1Encrypted
        {
            get
            {
                if (this.UsePlusSL1 && (this.ActionPlusSL1 == ProfileData.action.ReadMemory))
                {
                    if ((this._cardAuthKeyPlusSL1Encrypted == null) || (this._cardAuthKeyPlusSL1Encrypted.Length == 0))
                    {
                        return this.EncryptHexString(this.CardAuthKeyPlusSL1);
                    }
                    return this._cardAuthKeyPlusSL1Encrypted;
                }
                return null;
            }
            set
            {
                this._cardAuthKeyPlusSL1Encrypted = value;
            }
        }

        public byte[] CardAuthKeyPlusSL2Encrypted
        {
            get
            {
                if (this.UsePlusSL2 && (this.ActionPlusSL2 == ProfileData.action.ReadMemory))
                {
                    if ((this._cardAuthKeyPlusSL2Encrypted == null) || (this._cardAuthKeyPlusSL2Encrypted.Length == 0))
                    {
                        return this.EncryptHexString(this.CardAuthKeyPlusSL2);
                    }
                    return this._cardAuthKeyPlusSL2Encrypted;
                }
                return null;
            }
            set
            {
                this._cardAuthKeyPlusSL2Encrypted = value;
            }
        }

        #endregion Key operations

        #region Factory Methods for Config Card Files Creation
        /// <summary>
        /// Two 0x00 bytes closing a whole file; unlike the command builders it contains no end
        /// byte.
        /// </summary>
        private byte[] getEndOfConfigurationBytes()
        {
            byte[] configBytes = new byte[2];
            int i = 0;
            configBytes[i++] = 0x00;
            configBytes[i++] = 0x00;
            return configBytes;
        }
        /// <summary>
        /// ApplyEndCommand fills the fourth byte, and the fifth stays 0x00 from allocation.
        /// </summary>
        private byte[] getFactoryDefaultCardBytes()
        {
            // format 
            // 0x49, 0xFC, 0x03, 0x45, 0x00
            byte[] configBytes = new byte[5];
            int i = 0;
            configBytes[i++] = cardCommand.fileSystemCmd;
            configBytes[i++] = cardCommand.size_int8;
            configBytes[i++] = cardCommand.fileEraseFiles;
            this.ApplyEndCommand(ref configBytes);
            return configBytes;
        }

        /// <summary>
        /// Builds one frame command of sections that each start with frameCmd, a size and an LED
        /// selector: selector 0 for idle, then two selectors per colour from the red, yellow and
        /// green ranges, as the length arithmetic assumes. The length is summed first and must
        /// equal what is written, because ApplyEndCommand writes at Length - 2.
        /// </summary>
        private byte[] getFrameFollowLEDCardBytes()
        {
            byte[] configBytes;

            int length = 0;

            // 3 bytes for the selector-0 header and 3 * 6 for the six colour section headers.
            length += 3;
            length += 3 * 6;

            // 2 bytes for the end byte and trailing 0x00; each colour section adds 6 for on and
            // off values or 2 for a clear option. With all three colours following: 3 + 18 + 2 +
            // 36 + 6 = 65 bytes; with none following and idle off: 3 + 18 + 2 + 12 + 2 = 37.
            length += 2;
            length += 2 * (this.FrameFollowRed == true ? 6 : 2);
            length += 2 * (this.FrameFollowYellow == true ? 6 : 2);
            length += 2 * (this.FrameFollowGreen == true ? 6 : 2);

            // The selector-0 section gets on and off values, 6 bytes, when any colour follows or
            // idle mode is on; otherwise it gets a 2-byte clear option.
            if (this.FrameFollowGreen || this.FrameFollowRed || this.FrameFollowYellow)
            {
                length += 6;
            }
            else if (this.IdleModeEnable)
            {
                length += 6;
            }
            else
            {
                length += 2;
            }

            configBytes = new byte[length];

            int i = 0;

            //hard rule - states must be in order of red->yellow->green
            // if you only need one state, it must be red.

            configBytes[i++] = cardCommand.frameCmd;
            configBytes[i++] = cardCommand.size_int8;
            configBytes[i++] = Convert.ToByte(0); // led color select
                if (( this.FrameFollowGreen || this.FrameFollowRed) || this.FrameFollowYellow )
            {
                // With idle mode the idle colour is used for both on and off; otherwise the value
                // 4 is written, which SetFrameFollowLedColor reads back as idle mode off.
                if (this.IdleModeEnable)
                {
                    configBytes[i++] = cardCommand.frameColorOn;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(IdleColourValue); // on
                }
                else
                {
                    configBytes[i++] = cardCommand.frameColorOn;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(4); // on

                }

                if (this.IdleModeEnable)
                {
                    configBytes[i++] = cardCommand.frameColorOff;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(this.IdleColourValue);
                }
                else
                {
                    configBytes[i++] = cardCommand.frameColorOff;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(4);
                }
            }
            else if(this.IdleModeEnable)
            {
                    configBytes[i++] = cardCommand.frameColorOn;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(IdleColourValue); // on
                    configBytes[i++] = cardCommand.frameColorOff;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(this.IdleColourValue);
            }
            else
            {
                // No colour follows and idle mode is off, so the selector-0 section is only
                // cleared.
                configBytes[i++] = cardCommand.clearOption;
                configBytes[i++] = 0x00; // disable led mode
            }

            // red
            for (byte ledMode = cardCommand.frameRedResponse; ledMode <= cardCommand.frameRedIdle; ledMode++)
            {
                // Each red selector gets on and off value 4 when red follows the frame and a clear
                // option otherwise; yellow and green below repeat this for their own ranges,
                // keeping the red, yellow, green order.
                configBytes[i++] = cardCommand.frameCmd;
                configBytes[i++] = cardCommand.size_int8;
                configBytes[i++] = Convert.ToByte(ledMode); // led color select
                if (this.FrameFollowRed)
                {

                    configBytes[i++] = cardCommand.frameColorOn;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(4); // on
                    configBytes[i++] = cardCommand.frameColorOff;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(4);
                }
                else
                {
                    configBytes[i++] = cardCommand.clearOption;
                    configBytes[i++] = 0x00; // disable led mode
                }
            }

            // yellow

            for (byte ledMode = cardCommand.frameYellowResponse; ledMode <= cardCommand.frameYellowIdle; ledMode++)
            {
                configBytes[i++] = cardCommand.frameCmd;
                configBytes[i++] = cardCommand.size_int8;
                configBytes[i++] = Convert.ToByte(ledMode); // led color select
                if (this.FrameFollowYellow)
                {
                    configBytes[i++] = cardCommand.frameColorOn;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(4); // on
                    configBytes[i++] = cardCommand.frameColorOff;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(4);
                }
                else
                {
                    configBytes[i++] = cardCommand.clearOption;
                    configBytes[i++] = 0x00; // disable led mode
                }
            }

            // green

            for (byte ledMode = cardCommand.frameGreenResponse; ledMode <= cardCommand.frameGreenIdle; ledMode++)
            {
                configBytes[i++] = cardCommand.frameCmd;
                configBytes[i++] = cardCommand.size_int8;
                configBytes[i++] = Convert.ToByte(ledMode); // led color select
                if (this.FrameFollowGreen)
                {

                    configBytes[i++] = cardCommand.frameColorOn;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(4); // on
                    configBytes[i++] = cardCommand.frameColorOff;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(4);
                }
                else
                {
                    configBytes[i++] = cardCommand.clearOption;
                    configBytes[i++] = 0x00; // disable led mode
                }
            }




            // Writes the end byte into the second-last position; the last stays 0x00.
            this.ApplyEndCommand(ref configBytes);

            return configBytes;
        }


        /// <summary>
        /// Builds the misc command: 4 bytes for the command byte, a 0x00 second byte, the end byte
        /// and the trailing 0x00, plus 3 bytes per parameter. Example: AddressAndConfig with
        /// Wiegand options off and BlockNFC set is 4 + 3 + 9 + 3 = 19 bytes; AddressOnly is 7.
        /// </summary>
        private byte[] getMiscCardBytes()
        {
            int length = 4;
            if ((this.ConfigCardType == configCardType.AddressAndConfig) || (this.ConfigCardType == configCardType.AddressOnly))
            {
                length += 3; // for display address
            }
            if ((this.ConfigCardType == configCardType.AddressAndConfig) || (this.ConfigCardType == configCardType.ConfigOnly))
            {
                length += 3 * 3;
                if (this.WiegandOptionsEnable == true)
                {
                    length += 3 * 3;
                }
                if (this.BlockNFC != null)
                {
                    length += 3; // for BlockNFC
                }
            }
            if (this.ConfigCardType == configCardType.SetSystem)
            {
                length += 3; // for LED mode
            }
            byte[] configBytes = new byte[length];
            int i = 0;
            configBytes[i++] = cardCommand.miscCmd;
            // The second byte is 0x00 rather than a size marker; parseMiscCardString starts
            // reading parameters at index 2, after these two bytes.
            configBytes[i++] = 0x00;
            if ((this.ConfigCardType == configCardType.AddressAndConfig) || (this.ConfigCardType == configCardType.AddressOnly))
            {
                configBytes[i++] = cardCommand.miscUnitAddress;
                configBytes[i++] = cardCommand.size_int8;
                configBytes[i++] = Convert.ToByte(this.UnitAddress);
            }
            if ((this.ConfigCardType == configCardType.AddressAndConfig) || (this.ConfigCardType == configCardType.ConfigOnly))
            {
                configBytes[i++] = cardCommand.miscCodePage;
                configBytes[i++] = cardCommand.size_int8;
                // These three parameters are the 3 * 3 counted above; parseMiscCardString
                // dispatches on each tag, so their order only needs to match the length count.
                configBytes[i++] = Convert.ToByte(this.CodePage);
                configBytes[i++] = cardCommand.miscFlashYellowLEDLostComm;
                configBytes[i++] = cardCommand.size_int8;
                configBytes[i++] = Convert.ToByte(this.YellowLedOnLostComm);
                configBytes[i++] = cardCommand.miscKeyPadBacklight;
                configBytes[i++] = cardCommand.size_int8;
                configBytes[i++] = Convert.ToByte(this.KeyPadBacklight);
                // The three Wiegand parameters are written only as a group, matching the second 3
                // * 3; parseMiscCardString turns WiegandOptionsEnable back on when it meets the
                // tamper parameter.
                if (this.WiegandOptionsEnable == true)
                {
                    configBytes[i++] = cardCommand.miscTamperOutYellowIn;
                    configBytes[i++] = cardCommand.size_int8;
                    if (this.TamperOutYellowIn > 0)
                    {
                        configBytes[i++] = 0x01;
                    }
                    else
                    {
                        configBytes[i++] = 0x00;
                    }
                    configBytes[i++] = cardCommand.miscWiegand8or4bitmode;
                    configBytes[i++] = cardCommand.size_int8;
                    if (this.Wiegand8or4bitmode > 0)
                    {
                        configBytes[i++] = 0x01;
                    }
                    else
                    {
                        configBytes[i++] = 0x00;
                    }
                    configBytes[i++] = cardCommand.miscHeartbeatEnable;
                    configBytes[i++] = cardCommand.size_int8;
                    if (this.HeartbeatEnable)
                    {
                        configBytes[i++] = 0x01;
                    }
                    else
                    {
                        configBytes[i++] = 0x00;
                    }
                }
                if (this.BlockNFC != null)
                {
                    configBytes[i++] = cardCommand.miscBlockNFC;
                    configBytes[i++] = cardCommand.size_int8;
                    configBytes[i++] = Convert.ToByte(this.BlockNFC);
                }
            }
            // SetSystem cards carry only the LED mode, with no address or configuration
            // parameters.
            if (this.ConfigCardType == configCardType.SetSystem)
            {
                configBytes[i++] = cardCommand.miscLedMode;
                configBytes[i++] = cardCommand.size_int8;
                configBytes[i++] = this.getLedMode();
            }
            this.ApplyEndCommand(ref configBytes);
            return configBytes;
        }

        /// <summary>
        /// Maps SystemType to the LED mode byte: Auto and the one value without a case give 0x00,
        /// three values give 0x02 and one gives 0x01.
        /// </summary>
        private byte getLedMode()
        {
            byte mode = 0x00;
            switch (this.SystemType)
            {
                case (systemType.Auto):
                {
                    mode = 0x00;
                    break;
                }
                case (systemType.Aliro1):
                case (systemType.Omnis):
                case (systemType.SiPassintegrated):        
                {
                    mode = 0x02;
                    break;
                }
                case (systemType.OtherMercury):        
                {
                    mode = 0x01;
                    break;
                }
            }
            return mode;
        }

        /// <summary>
        /// Twelve bytes: command, size and buzzer type; melody tag, size and melody; volume tag,
        /// 16-bit size and two volume bytes at indices 8 and 9; then the end byte and 0x00. A
        /// volume of 0 selects the silent melody, any other value the confirm melody.
        /// </summary>
        private byte[] getVolumeCardBytes(byte buzztype, int volume)
        {
            byte[] configBytes = new byte[12];
            int i = 0;
            configBytes[i++] = cardCommand.buzzCmd;
            configBytes[i++] = cardCommand.size_int8;
            configBytes[i++] = buzztype;
            configBytes[i++] = cardCommand.buzz_melody;
            configBytes[i++] = cardCommand.size_int8;
            configBytes[i++] = volume == 0 ? cardCommand.buzz_melody_silent : cardCommand.buzz_melody_confirm;
            configBytes[i++] = cardCommand.buzz_volume;
            configBytes[i++] = cardCommand.size_int16;
            ByteArrayIntConverter.ByteArrayBytesFromInt(ref configBytes, volume, i, 2);
            i += 2;
            this.ApplyEndCommand(ref configBytes);
            return configBytes;
        }

        /// <summary>
        /// Eleven bytes: command, size and target; set-value tag and 32-bit size; the value in
        /// bytes 5 to 8; then the end byte and 0x00. parseTimeoutCardString reads the target at
        /// index 2 and the value starting at the set-value tag.
        /// </summary>
        private byte[] getTimeoutCardBytes(byte target, uint value)
        {
            byte[] configBytes = new byte[11];
            int i = 0;
            configBytes[i++] = cardCommand.timeoutCmd;
            configBytes[i++] = cardCommand.size_int8;
            configBytes[i++] = target;
            configBytes[i++] = cardCommand.timeoutSetValue;
            configBytes[i++] = cardCommand.size_int32;
            ByteArrayIntConverter.ByteArrayBytesFromUInt(ref configBytes, value, i, 4);
            i += 4;
            this.ApplyEndCommand(ref configBytes);
            return configBytes;
        }


        /// <summary>
        /// Seven bytes: key command, size, slot index, clear option with 0x00, end byte and 0x00;
        /// CreateKeyFile uses it with index 200 to remove the OSDP key.
        /// </summary>
        private byte[] getClearKeyCardBytes(byte keyIndex)
        {
            int length = 5; // "Key", Card Key#, byte byte
            length += 2; // end of command (0x45, 0x00)
            byte[] configBytes = new byte[length];
            int i = 0;
            configBytes[i++] = cardCommand.keyCmd;
            configBytes[i++] = cardCommand.size_int8;
            configBytes[i++] = keyIndex;
            configBytes[i++] = cardCommand.clearOption;
            configBytes[i++] = 0x00;
            this.ApplyEndCommand(ref configBytes);
            return configBytes;
        }

        /// <summary>
        /// Create key commands for card - either populate (to overwrite other key) or clear (to reset to default)
        /// </summary>
        /// <param name="keyData"></param>
        /// <param name="IncludeOnCard"></param>
        /// <returns></returns>
        private byte[] getKeyCardBytes(KeyData keyData, bool IncludeOnCard)
        {
            // Null means no command for this key, either because the caller excluded it or because
            // the key string is empty; callers add the result to their collection either way.
            if (!IncludeOnCard)
            {
                return null;
            }
            
            // mandatory bytes: 12 bytes + key length
            if ( keyData.KeyString.Length == 0)
            {
                return null;
            }

            // For a key of n bytes the array is 12 + n long: 5 for command, size, index and clear
            // option, 3 for type tag, size and type, 2 for data tag and length, n key bytes, then
            // end and 0x00. With n = 16 it is 28 bytes.
            int length = 5; // "Key", Card Key#, byte byte
            length += 2; // Key Type, byte byte
            length += 3; // byte length, actual length
            length += 2 + keyData.KeyBytesLength; // actual key bytes (exc: end commmands)
            byte[] configBytes = new byte[length];

            int i = 0;
            configBytes[i++] = cardCommand.keyCmd;
            configBytes[i++] = cardCommand.size_int8;
            configBytes[i++] = keyData.KeyDataArrayIndex;
            // Every key command carries the clear option before any new key data;
            // parseKeyCardString steps over it with a fixed 2 bytes.
            configBytes[i++] = cardCommand.clearOption;
            configBytes[i++] = 0x00;
            configBytes[i++] = cardCommand.keyType;
            configBytes[i++] = cardCommand.size_int8;
            configBytes[i++] = (byte)(keyData.KeyType);
            configBytes[i++] = cardCommand.keyData;
            configBytes[i++] = keyData.KeyBytesLength;
            // Key bytes start at index 10, leaving the last two positions for the end byte and the
            // trailing 0x00.
            Array.Copy(keyData.KeyBytes, 0, configBytes, i, keyData.KeyBytesLength); // cast bytes
            this.ApplyEndCommand(ref configBytes);
            return configBytes;
        }
        /// <summary>
        /// Every command array is allocated with two spare bytes at the end: the end byte goes
        /// second-last and the last stays 0x00 from allocation, which is the pair SplitConfigFile
        /// looks for. The array must have at least two bytes.
        /// </summary>
        private void ApplyEndCommand(ref byte[] command)
        {
            command[command.Length - 2] = cardCommand.end;
        }
        #endregion Factory Methods for Config Card Files Creation



        #region Read/Write Configuration From Files

        /// <summary>
        /// Splits the file into commands and dispatches on each command's first byte, setting the
        /// parse flags along the way. Command bytes without a case are ignored, chunks collected
        /// before SplitConfigFile stops are all parsed, and the method returns true.
        /// </summary>
        private bool ParseConfigurationFile(byte[] file)
        {
            ByteArrayCollection configFileCollection = new ByteArrayCollection();
            SplitConfigFile(ref file, ref configFileCollection);

            foreach (byte[] fileByte in configFileCollection)
            {
                switch (fileByte[0])
                {
                    case cardCommand.buzzCmd:
                        //CONFIGCARD_BUZZERCONFIG: 
                        parseBuzzerCardString(fileByte);
                        _hasConfig = true;
                        break;
                    case cardCommand.fileSystemCmd:
                        //CONFIGCARD_PURGEMEMORY: 
                        parseFactoryDefaultCardString(fileByte);
                        _hasFactoryReset = true;
                        break;
                    case cardCommand.frameCmd:
                        //CONFIGCARD_FRAMEFOLLOW: 
                        parseFrameFollowLEDCardString(fileByte);
                        _hasConfig = true;
                        break;
                    case cardCommand.keyCmd:
                        //CONFIGCARD_KEY: 
                        parseKeyCardString(fileByte);
                        _hasConfig = true;
                        break;
                    case cardCommand.miscCmd:
                        //CONFIGCARD_MISC: 
                        parseMiscCardString(fileByte);
                        // The misc command itself does not mark the card; parseMiscCardString sets
                        // _hasAddress or _hasConfig per parameter.
                        break;
                    case cardCommand.profileCmd:
                        //CONFIGCARD_PROFILEREAD: 
                        parseProfileCardString(fileByte);
                        _hasConfig = true;
                        break;
                    case cardCommand.timeoutCmd:
                        //CONFIGCARD_TIMEOUT: 
                        parseTimeoutCardString(fileByte);
                        _hasConfig = true;
                        break;
                    case (0x4a):
                        //CONFIGCARD_VCARESUME: 
                        break;
                    case (0x4c):
                        //CONFIGCARD_LAUNCHAPPLICATION: 
                        break;
                }
            }
            return true;
        }


        // Settings are used to get information on what tab to display (check-box versions of radio buttons), and password status
        private bool ParseSettingsFile(byte[] file)
        {
            // Byte 0 is the settings version. Versions 1 and 2 may carry the 0xEE subsection with
            // card type and system type, version 3 holds only the OSDP and card-key bytes, and any
            // other version fails the load.
            byte CCFormat = file[0];
            switch (CCFormat)
            {
                case (1):
                case (2):
                    // Assigning DeactivateSecureOSDP true also clears SecureOSDP through its
                    // setter, while CardHasOSDPKey only records what the card held.
                    CardHasOSDPKey = file[1] == 2;
                    DeactivateSecureOSDP = file[1] == 1;
                    CardHasCardKeys = file[2] == 1;
                    this.ReadingCardVersion = CCFormat;
                    // Bytes 4 and 5 are read only after the 0xEE marker, so the block must then
                    // hold at least six bytes. Values without a case leave ConfigCardType or
                    // SystemType unchanged, while HasReadConfigCardType is still set.
                    if (file[3] == 0xEE)
                    {
                        this.HasReadConfigCardType = true;
                        byte ConfigType = file[4];
                        // The byte values equal the configCardType numbers written by
                        // CreateSettingsFile; Unknown, value 5, has no case and leaves the type
                        // unchanged.
                        switch (ConfigType)
                        {
                            case 0x00:
                                this.ConfigCardType = configCardType.FactoryReset;
                                break;
                            case 0x01:
                                this.ConfigCardType = configCardType.AddressOnly;
                                break;
                            case 0x02:
                                this.ConfigCardType = configCardType.AddressAndConfig;
                                break;
                            case 0x03:
                                this.ConfigCardType = configCardType.ConfigOnly;
                                break;
                            case 0x04:
                                this.ConfigCardType = configCardType.SetSystem;
                                break;
                        }
                        byte LEDMode = file[5];
                        // Byte 5 holds the systemType number, 0 to 5, as written by
                        // CreateSettingsFile.
                        switch (LEDMode)
                        {
                            case 0x00:
                                this.SystemType = systemType.Auto;
                                break;
                            case 0x01:
                                this.SystemType = systemType.Aliro1;
                                break;
                            case 0x02:
                                this.SystemType = systemType.Aliro2;
                                break;
                            case 0x03:
                                this.SystemType = systemType.Omnis;
                                break;
                            case 0x04:
                                this.SystemType = systemType.SiPassintegrated;
                                break;
                            case 0x05:
                                this.SystemType = systemType.OtherMercury;
                                break;
                        }
                    }
                    break;
                case (3): // from firmware 40173_V1.00_0x150_11-28-17_07_29_08 (3 now changed to 2)
                    // No subsection is read for this version, so ConfigCardType is later inferred
                    // from the parsed commands.
                    CardHasOSDPKey = file[1] == 2;
                    DeactivateSecureOSDP = file[1] == 1;
                    CardHasCardKeys = file[2] == 1;
                    this.ReadingCardVersion = CCFormat;
                    break;
                default:
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// Cuts the command stream into chunks, each ending with the end byte and a 0x00. Inside a
        /// command it jumps from tag to tag. Example: a command of tag, size, value, end, 0x00
        /// followed by the 0x00 0x00 terminator becomes one 5-byte chunk when the step from the tag
        /// lands on the end byte; chunkStart then points at the first terminator byte, the byte
        /// after it is 0x00, and the walk stops.
        /// </summary>
        private bool SplitConfigFile(ref byte[] file, ref ByteArrayCollection confFilesColl)
        {
            int chunkLength = 0;

            int chunkStart = 0;
            int bytesWritten; // how many bytes were actually written to this file chunk
            int index = 0;
            while (index < file.Length)
            {
                bool endCommandFound = false;
                // A byte equal to end counts as a command end only where a tag is expected,
                // because the walk jumps over parameter bytes rather than visiting them.
                if (file[index] == cardCommand.end) // we've reached a possible end command
                {
                    endCommandFound = true;
                }
                else if ((index + 1) == file.Length) // we've completed the last command in the file - and there's no end command
                {
                    endCommandFound = true;
                }

                if ((index < file.Length) && endCommandFound)
                {
                    // An end byte in the last position has no following 0x00, and the last byte of
                    // a stream without an end byte is treated the same way, so both stop the split
                    // with false.
                    if ((index + 1) == file.Length) // there's no 0x00 at the end of the file
                    {
                        // error

                        return false;
                    }
                    else // add this file to the return collection - to parse next
                    {
                        index++; // now we're at the next 0x??
                        // Only an end byte followed by 0x00 closes a chunk, and the copy includes
                        // both, so a chunk from chunkStart 0 to index 4 is 1 + 4 - 0 = 5 bytes. If
                        // the following byte is not 0x00, index has already moved past the end
                        // byte and the walk continues from there.
                        if (file[index] == 0x00) // start of next config file
                        {
                            bytesWritten = 1 + index - chunkStart;
                            byte[] returnBytes = new byte[bytesWritten];
                            Array.Copy(file, chunkStart, returnBytes, 0, bytesWritten);
                            confFilesColl.Add(returnBytes);
                            // if there are no more commands to read from the file, stop searching - we're expecting two consecutive nulls after the end command

                            chunkStart = index + 1; // start of next config chunk
                            index = chunkStart;
                            // The stream closes with an extra 0x00 0x00 terminator, so a 0x00
                            // right after the new chunk start means no further commands follow.
                            if (file[index + 1] == 0x00)
                            {
                                break;
                            }
                        }
                    }
                }
                else // carry on looking for end command
                {
                    // Size markers from size_int8 upwards are decoded by ParseHelper.GetIntParam,
                    // which sets chunkLength to the step; smaller markers are a plain byte count,
                    // and the step adds 2 for the tag and the count byte.
                    if (file[index + 1] >= cardCommand.size_int8)
                    {
                        ParseHelper.GetIntParam(file, index, ref chunkLength);
                    }
                    else
                    {
                        chunkLength = file[index + 1] + 2; // the length is the third byte plus the actual value i.e. addition of 2
                    }
                    index += chunkLength;
                }
            }
            return true;
        }

        /// <summary>
        /// The erase command carries no values to read, so this reports success;
        /// ParseConfigurationFile records the command through _hasFactoryReset.
        /// </summary>
        private bool parseFactoryDefaultCardString(byte[] buf)
        {
            bool success = true;

            // format: 49 fc 03 45 00

            return success;
        }

        /// <summary>
        /// Applies one parsed LED setting by selector. For the idle selector, a clear option or a
        /// value of 4 means idle mode off with colour 4, and any other value turns idle mode on
        /// with that colour, so 2 gives IdleModeEnable true and IdleColourValue 2. Both selectors
        /// of a colour set the same flag, so the last section parsed for that colour wins.
        /// </summary>
        private void SetFrameFollowLedColor(byte color, bool value, int param = 4)
        {
            switch (color)
            {
                case cardCommand.frameIdle:
                    if (!value || param == 4)
                    {
                        this.IdleModeEnable = false;
                        this.IdleColourValue = 4;
                    }
                    else
                    {
                        this.IdleModeEnable = true;
                        this.IdleColourValue = param;
                    }
                    break;
                case cardCommand.frameRedResponse:
                case cardCommand.frameRedIdle:
                    this.FrameFollowRed = value;
                    break;
                case cardCommand.frameYellowResponse:
                case cardCommand.frameYellowIdle:
                    this.FrameFollowYellow = value;
                    break;
                case cardCommand.frameGreenResponse:
                case cardCommand.frameGreenIdle:
                    this.FrameFollowGreen = value;
                    break;
            }
        }

        /// <summary>
        /// Walks the frame command from index 0, so the first tag seen is frameCmd itself; each
        /// frameCmd tag switches the current selector, and the clear or on/off values that follow
        /// apply to that selector.
        /// </summary>
        private bool parseFrameFollowLEDCardString(byte[] buf)
        {
            bool success = true;

            int ParamLength = 0;

            byte color = buf[2];
            // Version 1 cards number the selectors one higher, and the decrement brings them to
            // the numbering SetFrameFollowLedColor expects.
            if (this.ReadingCardVersion == 1)
            {
                color--; // v1 are - 1
            }

            for (int i = 0; i < buf.Length; i += ParamLength)
            {
                switch (buf[i])
                {

                    case cardCommand.frameCmd:
                        {
                            // colour
                            // 0 = idle
                            // 2 / 3 = Red
                            // 4 / 5 = Yellow
                            // 6 / 7 = Green

                            // when we read card value - is version 1 - we need to decrement value

                            color = (byte)ParseHelper.GetIntParam(buf, i, ref ParamLength);


                            if (this.ReadingCardVersion == 1)
                            {
                                color--; // v1 are - 1
                            }


                        }
                        break;
                    case cardCommand.clearOption:
                        {
                            // off
                            SetFrameFollowLedColor(color, false);
                            // The clear option is a tag followed by a 0x00 byte, as the builder
                            // writes it, hence the fixed step of 2.
                            ParamLength = 2;
                        }
                        break;
                    // On and off values both mean the colour follows the frame; the value itself
                    // only matters for the idle selector.
                    case cardCommand.frameColorOn:
                    case cardCommand.frameColorOff:
                        {
                            // on
                            SetFrameFollowLedColor(color, true, ParseHelper.GetIntParam(buf, i, ref ParamLength));
                        }
                        break;
                    default:
                        break;
                }
            }

            return success;
        }

        /// <summary>
        /// Starts at index 2, past the command byte and its 0x00 second byte, and steps by the
        /// length ParseHelper.GetIntParam reports for each parameter; unknown tags are stepped over
        /// the same way so later parameters are still read.
        /// </summary>
        private bool parseMiscCardString(byte[] buf)
        {
            bool success = true;

            int ParamLength = 0;
            for (int i = 2; i < buf.Length; i += ParamLength)
            {
                switch (buf[i])
                {
                    case cardCommand.miscUnitAddress:
                        // Device address
                        this.UnitAddress = ParseHelper.GetIntParam(buf, i, ref ParamLength);
                        this._hasAddress = true;
                        break;
                    case cardCommand.miscCodePage:
                        // Codepage
                        this.CodePage = ParseHelper.GetIntParam(buf, i, ref ParamLength);
                        this._hasConfig = true;
                        break;
                    case cardCommand.miscKeyPadBacklight:
                        // Keypad backlight
                        this.KeyPadBacklight = (keyPadBacklight)(byte)ParseHelper.GetIntParam(buf, i, ref ParamLength);
                        break;
                    case cardCommand.miscFlashYellowLEDLostComm:
                        // Yellow LED on Lost Comms
                        this.YellowLedOnLostComm = Convert.ToBoolean(ParseHelper.GetIntParam(buf, i, ref ParamLength));
                        break;
                    case cardCommand.miscBlockNFC:
                        //  NFC Block 
                        this.BlockNFC = Convert.ToBoolean(ParseHelper.GetIntParam(buf, i, ref ParamLength));
                        break;
                    case cardCommand.miscTamperOutYellowIn:
                        //  Tamper out / yellow in
                        this.TamperOutYellowIn = ParseHelper.GetIntParam(buf, i, ref ParamLength);
                        this.WiegandOptionsEnable = true;
                        break;
                    case cardCommand.miscWiegand8or4bitmode:
                        //  Wiegand 8 or 4 bit mode
                        this.Wiegand8or4bitmode = ParseHelper.GetIntParam(buf, i, ref ParamLength);
                        break;
                    case cardCommand.miscHeartbeatEnable:
                        //  Heartbeat
                        this.HeartbeatEnable = Convert.ToBoolean(ParseHelper.GetIntParam(buf, i, ref ParamLength));
                        break;
                    // The end byte stops the walk, and setting i to the length also skips the
                    // trailing 0x00.
                    case cardCommand.end:
                        // don't increment
                        i = buf.Length;
                        break;
                    default:
                        // got to an unrecognised parameter we should just skip over
                        ParseHelper.GetIntParam(buf, i, ref ParamLength);
                        break;
                }
            }
            return success;
        }

        /// <summary>
        /// Index 2 holds the buzzer type. The inner loop walks the melody and volume parameters up
        /// to the end byte, advancing i together with k, so the outer step then moves i past the
        /// end. Only the volume is kept; the melody is skipped because a volume of 0 already
        /// selects silence when writing.
        /// </summary>
        private bool parseBuzzerCardString(byte[] buf)
        {
            bool success = true;

            int ParamLength = 0;
            for (int i = 2; i < buf.Length; i += ParamLength)
            {
                switch (buf[i])
                {
                    case cardCommand.buzz_key:
                        for (int k = i + 1; buf[k] != cardCommand.end; k += ParamLength, i += ParamLength) // start after "05FC"
                        {
                            switch (buf[k])
                            {
                                case cardCommand.buzz_volume:
                                    // success volume
                                    this.KeyPressVolume = ParseHelper.GetIntParam(buf, k, ref ParamLength);
                                    break;
                                case cardCommand.buzz_melody:
                                    // on/off, we use volume=0 for off / >= 1 for on
                                    ParseHelper.GetIntParam(buf, k, ref ParamLength);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case cardCommand.buzz_card:
                        for (int k = i + 1; buf[k] != cardCommand.end; k += ParamLength, i += ParamLength) // start after "05FC"
                        {
                            switch (buf[k])
                            {
                                case cardCommand.buzz_volume:
                                    // success volume
                                    this.CardReadVolume = ParseHelper.GetIntParam(buf, k, ref ParamLength);
                                    break;
                                case cardCommand.buzz_melody:
                                    // on/off, we use volume=0 for off / >= 1 for on
                                    ParseHelper.GetIntParam(buf, k, ref ParamLength);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case cardCommand.buzz_other:
                        for (int k = i + 1; buf[k] != cardCommand.end; k += ParamLength, i += ParamLength) // start after "05FC"
                        {
                            switch (buf[k])
                            {
                                case cardCommand.buzz_volume:
                                    // failure volume
                                    this.OtherVolume = ParseHelper.GetIntParam(buf, k, ref ParamLength);
                                    break;
                                case cardCommand.buzz_melody:
                                    // on/off, we use volume=0 for off / >= 1 for on
                                    ParseHelper.GetIntParam(buf, k, ref ParamLength);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case cardCommand.end:
                        // don't increment
                        i = buf.Length;
                        break;
                    default:
                        break;
                }
            }
            return success;
        }

        /// <summary>
        /// Index 2 is the target tag and the value starts at the set-value tag after it, so
        /// GetIntParam is called at i + 1 and ParamLength is incremented to also cover the target
        /// byte. A target without a set-value tag is stepped over as two bytes.
        /// </summary>
        private bool parseTimeoutCardString(byte[] buf)
        {
            bool success = true;

            int ParamLength = 0;
            for (int i = 2; i < buf.Length; i += ParamLength)
            {
                switch (buf[i])
                {
                    case cardCommand.timeoutCardHoldoff:
                        if (buf[i + 1] == cardCommand.timeoutSetValue)
                        {
                            this.CardHoldoffTimeout = ParseHelper.GetIntParam(buf, i + 1, ref ParamLength); // skip byte data length
                            ParamLength++;
                        }
                        else
                        {
                            ParamLength = 2;
                        }
                        break;
                    case cardCommand.timeoutCardRepeat:
                        {
                            if (buf[i + 1] == cardCommand.timeoutSetValue)
                            {
                                this.CardRepeatTimeout = ParseHelper.GetIntParam(buf, i + 1, ref ParamLength); // skip byte data length
                                ParamLength++;
                            }
                            else
                            {
                                ParamLength = 2;
                            }
                        }
                        break;
                    case cardCommand.timeoutKeyPad:
                        {
                            if (buf[i + 1] == cardCommand.timeoutSetValue)
                            {
                                this.KeyPadTimeout = ParseHelper.GetIntParam(buf, i + 1, ref ParamLength); // skip byte data length
                                ParamLength++;
                            }
                            else
                            {
                                ParamLength = 2;
                            }
                        }
                        break;
                    case cardCommand.timeoutDisplay: // downloaded in msec
                        {

                            if (buf[i + 1] == cardCommand.timeoutSetValue)
                            {
                                // Display timeouts use the unsigned reader because the property is
                                // ulong; a card holding, for example, 90000 ms enables the
                                // extended display timeout range for validation.
                                this.DisplayTimeout = ParseHelper.GetUIntParam(buf, i + 1, ref ParamLength); // skip byte data length
                                if ((this.DisplayTimeout > 60000) && (this.DisplayTimeout != null))
                                {
                                    App.AllowMaximumDisplayTimeout = true;
                                }
                                ParamLength++;
                            }
                            else
                            {
                                ParamLength = 2;
                            }

                            
                        }
                        break;
                    case cardCommand.end:
                        // don't increment
                        i = buf.Length;
                        break;
                    default:
                        if (buf[i + 1] == cardCommand.timeoutSetValue)
                        {
                            ParseHelper.GetIntParam(buf, i + 1, ref ParamLength);
                            ParamLength++;
                        }
                        else
                        {
                            ParamLength = 2;
                        }
                        break;
                }
            }
            return success;
        }

        /// <summary>
        /// Byte 2 is the key slot index and the rest is a sequence of tags. A key-data tag carries
        /// a length byte and that many key bytes, which become KeyBytes and mark the key as found.
        /// </summary>
        private bool parseKeyCardString(byte[] buf)
        {
            bool success = true;

            int ParamLength = 0;

            KeyData newKey = new KeyData();
            bool keyFound = false;

            // Index 200 selects the OSDP key; any other index is used directly as a _keyData slot,
            // so it must lie between 0 and 7.
            newKey.KeyDataArrayIndex = buf[2];
                
            for (int i = 3; i < buf.Length; i += ParamLength)
            {
                switch (buf[i])
                {
                    case cardCommand.clearOption:
                        // "off code" - doesn't change the key currently stored on the card, and don't clear it to 0, or we would overwrite it to those when we write it back to the card!!
                        ParamLength = 2;
                        break;
                    case cardCommand.keyType: // crypto, etc
                        newKey.KeyType = (KeyData.keyType)(byte)ParseHelper.GetIntParam(buf, i, ref ParamLength);
                        break;
                    case (0x62):
                        // card length
                        ParamLength = buf[i + 1];
                        break;
                    case cardCommand.keyVersion:
                        newKey.version = ParseHelper.GetIntParam(buf, i, ref ParamLength);
                        break;

                    case cardCommand.keyData: // cast length + cast bytes
                        int byteLength = buf[i + 1];
                        byte[] temp = new byte[byteLength];
                        Array.Copy(buf, i + 2, temp, 0, byteLength);
                        newKey.KeyBytes = temp;
                        // Example: a 16-byte key gives a step of 18, covering the tag, the length
                        // byte and the key.
                        ParamLength = 2 + byteLength; // byte 0x65, length byte, array of bytes
                        keyFound = true;
                        break;
                    case cardCommand.end:
                        // don't increment
                        i = buf.Length;
                        break;
                    default:
                        ParseHelper.GetIntParam(buf, i, ref ParamLength);
                        break;
                }
            }

            // For OSDP, a key command without key data, such as the clear command for index 200,
            // sets SecureOSDP false; with data it activates secure OSDP and copies type and key
            // string into _keyOSDP.
            if (newKey.KeyDataArrayIndex == 200) // OSDP card key
            {
                this.SecureOSDP = keyFound;
                // transfer the values to the private persistent object
                if (this.SecureOSDP)
                {
                    this._keyOSDP.KeyType = newKey.KeyType;
                    this._keyOSDP.KeyString = newKey.KeyString;
                }

            }
            else
            {
                // Profile key slots are overwritten with the parsed type and key string whether or
                // not key data was found in the command.
                this._keyData[newKey.KeyDataArrayIndex].KeyType = newKey.KeyType;
                this._keyData[newKey.KeyDataArrayIndex].KeyString = newKey.KeyString;
            }
            
            return success;
        }

        /// <summary>
        /// Shows the profile configuration based on the profile data on the card
        /// If "TRUE", the profile is only to read UID, and no profiles are actually used
        /// NB this should not be linked to the selected radio button.
        /// CardProfileConfiguration is the radio button linked to the top of the tabbed view control - to keep everything else hidden unless config changed selected explicitly.
        /// It needs to always to be configure if we have profiles, even if they have the "Suppress" action.
        /// </summary>
        [XmlIgnore]
        public bool HasClearCommandOnly 
        {
            get
            {
                return this._readClearCommandOnly;
            }
            private set
            {
                this._readClearCommandOnly = value;
            }
        }

        [XmlIgnore]
        public bool HasProfileData 
        {
            get
            {
                return this._hasProfileData;
            }
            private set
            {
                this._hasProfileData = value;
            }
        }

        /// <summary>
        /// ProfileData decodes the command and Copy transfers it into the slot chosen by its
        /// CardType, so a second profile for the same card type replaces the first. One profile
        /// with real data clears HasClearCommandOnly for the whole card.
        /// </summary>
        private bool parseProfileCardString(byte[] buf)
        {
            bool success = true;

            ProfileData newProfile = new ProfileData();
            newProfile.setFromCardBytes(buf);

            this._profileData[(int)newProfile.CardType].Copy(ref newProfile);

            if (!newProfile.HasClearCommandOnly) // If any of the profile data has actual profile data - show and use it for card profile configuration
            {
                this.HasClearCommandOnly = false; // used to show card profile configuration - need to be able to see type even if not used.
            }
            this.HasProfileData = true;
            
            return success;
        }

        #endregion 

        #region UseKeyData flags
        // Wrappers for Use flags:
        /// <summary>
        /// Include key - toggle key data inclusion in command card write
        /// </summary>
        public bool IncludeKeyDataUltralight
        {
            get;
            set;
        }
        public bool IncludeKeyDataClassic
        {
            get;
            set;
        }
        public bool IncludeKeyDataPlusSL1
        {
            get;
            set;
        }
        public bool IncludeKeyDataPlusSL2
        {
            get;
            set;
        }
        public bool IncludeKeyDataPlusSL3
        {
            get;
            set;
        }
        public bool IncludeKeyDataDesFire
        {
            get;
            set;
        }
        /// <summary>
        /// Passed to the VCA profile's getCardBytes; VCA has no key slot and no key command.
        /// </summary>
        public bool IncludeKeyDataVCA
        {
            get;
            set;
        }

        #endregion

        #region Enums

        /// <summary>
        /// The choice decides whether profile commands and profile keys are written at all;
        /// LoadConfigCardFiles derives it from the parsed profile flags.
        /// </summary>
        public enum cardProfileConfiguration
        {
            ReadAllUID = 0,
            KeepConfiguration = 1,
            ConfigureProfiles = 2,
        }

        /// <summary>
        /// Values 0 to 4 are the bytes CreateSettingsFile writes and ParseSettingsFile maps back;
        /// Unknown only comes from inference when a card shows neither an address nor any
        /// configuration.
        /// </summary>
        public enum configCardType
        {
            FactoryReset = 0,
            AddressOnly = 1,
            AddressAndConfig = 2,
            ConfigOnly = 3,
            SetSystem = 4,
            Unknown = 5,
        }

        /// <summary>
        /// The byte values are what the keypad backlight parameter holds in the misc command, both
        /// written and parsed.
        /// </summary>
        public enum keyPadBacklight : byte
        {
            AlwaysOff = 0,
            OnWhenIdle = 1,
            OnWhenActive = 2,
            AlwaysOn = 3,
        }

        /// <summary>
        /// The three states behind SecureOSDP and DeactivateSecureOSDP. Settings byte 1 uses 0, 1
        /// and 2 for keep, deactivate and activate, an order that differs from these enum values.
        /// </summary>
        public enum osdp
        {
            KeepOSDP = 0,
            ActivateOSDP = 1,
            DeactivateOSDP = 2,
        }

        /// <summary>
        /// The numbers are stored as settings byte 5; getLedMode maps them to a separate LED mode
        /// byte for the misc command.
        /// </summary>
        public enum systemType
        {
            Auto = 0,
            Aliro1 = 1,
            Aliro2 = 2,
            Omnis = 3,
            SiPassintegrated = 4,
            OtherMercury = 5,
        }

        #endregion Enums

    }

    

}
