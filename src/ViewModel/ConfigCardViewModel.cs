/*
 * Wraps one ConfigCard model for the view: almost every public property reads a member of the
 * wrapped card, and each setter that changes a value marks the card dirty and raises
 * PropertyChanged for itself and for any derived properties that depend on it. Validation belongs
 * to the card and is reached through IDataErrorInfo and IsValid; CanSave, Write and
 * ExportForIntegrated all run it before doing anything else. Write builds file buffers on the card
 * and sends them in order to the reader named in settings, while Save and SaveAs persist through
 * the card and then refresh DisplayName. Static counters shared by every instance number unsaved
 * new and read cards for their titles, and the constructor builds the lists behind the combo
 * boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using CCCT.Model;
using CCCT_CardFunctions;
using CCCT.Framework;
using CCCT.Properties;
using System.Windows.Input;

namespace CCCT.ViewModel
{
    /// <summary>
    /// View Model   
    /// </summary>
    public class ConfigCardViewModel : WorkspaceViewModel, IDataErrorInfo
    {
        #region Data

        /// <summary>
        /// Shared by all instances and only ever incremented, so each new card that is not a read
        /// card takes the next number for as long as the process runs; nothing in this class resets
        /// it.
        /// </summary>
        private static int _nextNewCardNumberIndex = 1;
        /// <summary>
        /// This instance's number, taken from the shared counter above; it stays 0 for cards that
        /// are not new, and GetCardName shows their ShortFileName instead, so the 0 is never
        /// displayed.
        /// </summary>
        private int _newCardNumberIndex;

        /// <summary>
        /// A separate shared counter for new cards that are also read cards, so the two kinds are
        /// numbered independently: opening two new cards and then one read card gives new 1, new 2
        /// and read 1.
        /// </summary>
        private static int _nextReadCardNumberIndex = 1;
        /// <summary>
        /// Number given to this instance when it is a read card; it is 0 in every other case and is
        /// only consulted by GetCardName.
        /// </summary>
        private int _readCardNumberIndex;

        /// <summary>
        /// The wrapped model. The constructor rejects null, so every other member dereferences it
        /// without a check, and because the field is readonly a view model stays tied to one card
        /// for its whole life.
        /// </summary>
        private readonly ConfigCard _configCard;

        #endregion

        /// <summary>
        /// Assigned from outside after construction, not by the constructor; OnRequestClose calls
        /// AskToSave on it, so it has to be set before the workspace can be closed.
        /// </summary>
        public IMainWindowViewModel MainViewModel;

        #region Lists For Combo Boxes

        /// <summary>
        /// Two items, values 0 and 1, both ints like the CodePage property; the display text comes
        /// from resources rather than being fixed here.
        /// </summary>
        public List<ComboCodePageItem> CodePageList { get; set; }

        /// <summary>
        /// Nine items in which AddressIndex, list position and display text all agree, 0 to 8, so a
        /// selection can be mapped either by value or by position.
        /// </summary>
        public List<ComboAddressItem> AddressList { get; set; }

        /// <summary>
        /// One item per ProfileData.dataFormat member; all six DataFormat properties share that
        /// enum type, so this single list can serve any of them.
        /// </summary>
        public List<ComboDataFormatItem> DataFormatList { get; set; }

        /// <summary>
        /// CryptoKeyIndex equals list position for all fourteen items, so the key index properties'
        /// ints line up with positions in this list.
        /// </summary>
        public List<ComboCryptoKeyItem> CryptoKeyList { get; set; }

        /// <summary>
        /// Items carry ConfigCard.systemType members directly, so a selected item's SystemIndex can
        /// be assigned to SystemType without conversion.
        /// </summary>
        public List<ComboSystemItem> SystemTypeList { get; set; }

        /// <summary>
        /// IdleColourIndex values are not contiguous (the constructor skips numbers between
        /// entries), so a selection must be matched on IdleColourIndex, never on list position;
        /// IdleColourValue holds the same int.
        /// </summary>
        public List<ComboIdleColourItem> IdleColourList { get; set; }
        
        #endregion
        #region Constructor

        /// <summary>
        /// Numbers the card from the shared counters when it is new, then builds fresh combo lists
        /// for this instance. A card that is not new takes no number and leaves both counters
        /// untouched.
        /// </summary>
        public ConfigCardViewModel(ConfigCard configCard)
        {
            // Check we have a valid object
            if (configCard == null)
            {
                // Failing here at construction is what allows every property and method below to
                // use _configCard without null checks.
                throw new ArgumentNullException("configCard");
            }
            _configCard = configCard;

            // Only interested if this is a new card or a read card
            if (_configCard.IsNewCard)
            {
                // Assign the sequential number for display before append *
                if (_configCard.IsReadCard)
                {
                    // Take the current read-card number, then advance the shared counter so the
                    // next read card gets the following one; e.g. with the counter at 2 this card
                    // becomes 2 and the counter moves to 3.
                    _readCardNumberIndex = _nextReadCardNumberIndex;
                    _nextReadCardNumberIndex++;
                }
                else
                {
                    // Same step for new cards that were not read: the third new card opened takes
                    // 3 and leaves the counter at 4.
                    _newCardNumberIndex = _nextNewCardNumberIndex;
                    _nextNewCardNumberIndex++;
                }
            }

            #region Create Address List

            // Each view model gets its own list objects, so replacing or editing one instance's
            // list through the public setter does not touch another card's view.
            AddressList = new List<ComboAddressItem>
            {
                new ComboAddressItem() { AddressIndex = 0, AddressString = "0" }
              , new ComboAddressItem() { AddressIndex = 1, AddressString = "1" }
              , new ComboAddressItem() { AddressIndex = 2, AddressString = "2" }
              , new ComboAddressItem() { AddressIndex = 3, AddressString = "3" }
              , new ComboAddressItem() { AddressIndex = 4, AddressString = "4" }
              , new ComboAddressItem() { AddressIndex = 5, AddressString = "5" }
              , new ComboAddressItem() { AddressIndex = 6, AddressString = "6" }
              , new ComboAddressItem() { AddressIndex = 7, AddressString = "7" }
              , new ComboAddressItem() { AddressIndex = 8, AddressString = "8" }
            };
            #endregion

            #region Create Code Page List

            // Latin is 0 and Cyrillic is 1; only the text is localisable through the resource
            // file, the values are fixed.
            CodePageList = new List<ComboCodePageItem>
            {
                new ComboCodePageItem() { CodePageIndex = 0, CodePageString = Resources.CodePageLatin }
              , new ComboCodePageItem() { CodePageIndex = 1, CodePageString = Resources.CodePageCyrillic }
            };
            #endregion

            #region Create Data Format List

            // The three enum values pair with resource text, and the order here is the order in
            // which they are offered.
            DataFormatList = new List<ComboDataFormatItem>
            {
                new ComboDataFormatItem() { ProfileDataFormat = ProfileData.dataFormat.AsIs, ProfileDataFormatString = Resources.FormatAsIs }
              , new ComboDataFormatItem() { ProfileDataFormat = ProfileData.dataFormat.BitSwap, ProfileDataFormatString = Resources.FormatBitSwap }
              , new ComboDataFormatItem() { ProfileDataFormat = ProfileData.dataFormat.ByteSwap, ProfileDataFormatString = Resources.FormatByteSwap }
            };
            #endregion

            #region Create Crypto Key List

            // Key indexes run 0 to 13. This matches DesfireMaxKeyIndex below.
            CryptoKeyList = new List<ComboCryptoKeyItem>
            {
                new ComboCryptoKeyItem() { CryptoKeyIndex = 0, CryptoKeyString = "0" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 1, CryptoKeyString = "1" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 2, CryptoKeyString = "2" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 3, CryptoKeyString = "3" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 4, CryptoKeyString = "4" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 5, CryptoKeyString = "5" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 6, CryptoKeyString = "6" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 7, CryptoKeyString = "7" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 8, CryptoKeyString = "8" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 9, CryptoKeyString = "9" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 10, CryptoKeyString = "10" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 11, CryptoKeyString = "11" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 12, CryptoKeyString = "12" }
              , new ComboCryptoKeyItem() { CryptoKeyIndex = 13, CryptoKeyString = "13" }
            };
            #endregion

            #region Create System Type List
            // Five entries with Auto first; unlike the code page and data format lists, the
            // display text is fixed here rather than taken from resources.
            SystemTypeList = new List<ComboSystemItem>
            {
                new ComboSystemItem() { SystemIndex = ConfigCard.systemType.Auto, SystemString = "Auto detect system" }
              , new ComboSystemItem() { SystemIndex = ConfigCard.systemType.Aliro1, SystemString = "Aliro ver 1.x" }
              , new ComboSystemItem() { SystemIndex = ConfigCard.systemType.Omnis, SystemString = "Omnis" }
              , new ComboSystemItem() { SystemIndex = ConfigCard.systemType.SiPassintegrated, SystemString = "SiPass integrated" }
              , new ComboSystemItem() { SystemIndex = ConfigCard.systemType.OtherMercury, SystemString = "Mercury based system" }
            };
            #endregion

            #region Create Idle Colour List
            // Create the Idle colour list
            IdleColourList = new List<ComboIdleColourItem>()
            {
                new ComboIdleColourItem() { IdleColourIndex = 0, IdleColourString = "amber" } //0 amber
              , new ComboIdleColourItem() { IdleColourIndex = 2, IdleColourString = "azure " } //2 azure 
              , new ComboIdleColourItem() { IdleColourIndex = 4, IdleColourString = "black" } //4 black
              , new ComboIdleColourItem() { IdleColourIndex = 5, IdleColourString = "blue " } //5 blue 
              , new ComboIdleColourItem() { IdleColourIndex = 24, IdleColourString = "gray " } //24 gray 
              , new ComboIdleColourItem() { IdleColourIndex = 25, IdleColourString = "green" } //25 green
              , new ComboIdleColourItem() { IdleColourIndex = 27, IdleColourString = "indigo" } //27 indigo
              , new ComboIdleColourItem() { IdleColourIndex = 44, IdleColourString = "orange" } //44 orange
              , new ComboIdleColourItem() { IdleColourIndex = 50, IdleColourString = "purple " } //50 purple 
              , new ComboIdleColourItem() { IdleColourIndex = 51, IdleColourString = "red " } //51 red 
              , new ComboIdleColourItem() { IdleColourIndex = 54, IdleColourString = "violet " } //54 violet 
              , new ComboIdleColourItem() { IdleColourIndex = 55, IdleColourString = "white " } //55 white 
              , new ComboIdleColourItem() { IdleColourIndex = 56, IdleColourString = "yellow " } //56 yellow 
            };
            #endregion
        }
        #endregion
        #region Property Changed Event Handlers
        #endregion
        #region Implment IDataError

        /// <summary>
        /// Property inherited from IDataErrorInfo only used from top level.  Not used in the GUI
        /// Part of standard .net error notification on context menu
        /// Would need to test the individual elements to work
        /// </summary>
        string System.ComponentModel.IDataErrorInfo.Error
        {
            // The whole-object error message is answered by the card's own IDataErrorInfo
            // implementation, so this class adds nothing to what the card reports.
            get
            {
                return ((IDataErrorInfo)_configCard).Error;
            }
        }

        /// <summary>
        /// Property inherited from IDataErrorInfo
        /// Property indexer used to get error message
        /// </summary>
        string System.ComponentModel.IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // The property name the view asks about is passed to the card unchanged. Every
                // query also calls CommandManager.InvalidateRequerySuggested, which makes WPF
                // re-check command CanExecute, so any command bound to validity re-evaluates as
                // soon as the view checks any single field.
                string response = ((IDataErrorInfo)_configCard)[propertyName];
                // Used to disabled the Save button
                CommandManager.InvalidateRequerySuggested();

                return response;
            }
        }
        #endregion
        #region Properties (UI)

        /// <summary>
        /// Flag is true if the keysaving warning has been shown previously. Used by View
        /// </summary>
        public bool KeySaveWarningShown { get; set; }
        #endregion
        #region Workspace Overloads

        /// <summary>
        /// Closing is conditional: AskToSave on the main view model decides, and only a true result
        /// lets the base class raise the close request; a false result leaves the workspace open
        /// and the card unchanged.
        /// </summary>
        public override void OnRequestClose()
        {
            // If we can gracefully give up the workspace then close
            if(MainViewModel.AskToSave(this))
            {
                base.OnRequestClose();
            }
        }
        #endregion
        #region Functions

        /// <summary>
        /// Write the config card to a connected reader
        /// </summary>
        public bool Write(ref string response)
        {
            // CreateConfigCardFiles fills five buffers through ref arguments; files 1 to 4 are
            // then written from buffer1 to buffer4 in that order.
            byte[] buffer1, buffer2, buffer3, buffer4, buffer5;

            buffer1 = buffer2 = buffer3 = buffer4 = buffer5 = null;
            string errorString = null;

            // Validation runs first; through IsValid it also raises PropertyChanged for the failed
            // field, so the view can mark the field that blocked the write.
            if (!CanSave)
            {
                // Check validity for save (not the same as canwrite)
                response = Resources.ConfigCardViewModel_CardWriteFailedValidationErrors;
                return false;
            }

            // The card must produce its buffers before the reader is touched; if it cannot, the
            // method returns the file-creation message without any reader access.
            if (!_configCard.CreateConfigCardFiles(ref buffer1, ref buffer2, ref buffer3, ref buffer4, ref buffer5, false))
            {
                response = Resources.ConfigCardViewModel_CardFileCreationFailed;
                return false;
            }
            // One SmartCard object performs all four writes, each against the reader name held in
            // Settings.Default.ReaderName.
            SmartCard mySmartCard = new SmartCard();
            // Each write returns at its first failure with the generic failure text and the
            // reader's error text on a second line, so later files are not attempted; e.g. a
            // failure on file 3 leaves files 1 and 2 already sent and file 4 never tried.
            if (!mySmartCard.Write3CTFile(Settings.Default.ReaderName, 1, 0, buffer1, out errorString, true))
            {
                response = string.Format("{0}\n{1}", Resources.ConfigCardViewModel_CardWriteFailed, errorString);
                return false;
            }
            if (!mySmartCard.Write3CTFile(Settings.Default.ReaderName, 2, 0, buffer2, out errorString, true))
            {
                response = string.Format("{0}\n{1}", Resources.ConfigCardViewModel_CardWriteFailed, errorString);
                return false;
            }
            if (!mySmartCard.Write3CTFile(Settings.Default.ReaderName, 3, 0, buffer3, out errorString, true))
            {
                response = string.Format("{0}\n{1}", Resources.ConfigCardViewModel_CardWriteFailed, errorString);
                return false;
            }
            if (!mySmartCard.Write3CTFile(Settings.Default.ReaderName, 4, 0, buffer4, out errorString, true))
            {
                response = string.Format("{0}\n{1}", Resources.ConfigCardViewModel_CardWriteFailed, errorString);
                return false;
            }
            // All four writes succeeded; cards that carry keys, or that turn secure OSDP on, get
            // the ConfigCardViewModel_CardWrittenHasKeys message instead of the plain written
            // message.
            if (_configCard.HasCardKeysOnCard || _configCard.SecureOSDP)
            {
                response = Resources.ConfigCardViewModel_CardWrittenHasKeys;
            }
            else
            {
                response = Resources.ConfigCardViewModel_CardWritten;
            }
            return true;
        }

        /// <summary>
        /// Save the configuration card
        /// </summary>
        public bool Save()
        {
            // File name is not obtained from card, but from the file dialog
            if (string.IsNullOrEmpty(_configCard.FileName))
            {
                // Save needs a name already held by the card and returns false without calling
                // SaveFile when there is none; SaveAs is the path that supplies a name.
                return false;
            }

            // DisplayName is raised only after SaveFile succeeds, so the view re-reads the title
            // with whatever name and dirty state the card then has; a failed save raises nothing.
            if(_configCard.SaveFile())
            {
                // Only change the name if it has succeeded
                OnPropertyChanged("DisplayName");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like Save and unlike Write and ExportForIntegrated, no validation runs here; the card's
        /// SaveFile overload receives the name and decides the outcome.
        /// </summary>
        public bool SaveAs(string fileName)
        {
            if (_configCard.SaveFile(fileName))
            {
                // Only change the name if it has succeeded
                OnPropertyChanged("DisplayName");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Validation gates the export and uses the save-validation message rather than the write
        /// one; when the card's own export fails, the card fills error itself and this method only
        /// passes false on.
        /// </summary>
        public bool ExportForIntegrated(string fileName, ref string error)
        {
            if (!CanSave)
            {
                // Check validity for save (not the same as canwrite)
                error = Resources.ConfigCardViewModel_CardSaveFailedValidationErrors;
                return false;
            }

            if(! _configCard.ExportForIntegrated(fileName, ref error))
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// Test the entered password against the stored password in the config card
        /// </summary>
        public bool VerifyEnteredPassword(string password)
        {
            // The comparison is entirely the card's; this method only forwards the entered text
            // and returns its answer.
            return _configCard.VerifyEnteredPassword(password);
        }
       #endregion
        #region Validation

        /// <summary>
        /// Validate reports a single failing field name through its ref argument. Raising
        /// PropertyChanged with that name makes the view re-read that property and its
        /// IDataErrorInfo error, which in turn requeries commands through the indexer above.
        /// </summary>
        public bool IsValid()
        {
            // Store the name of failed field for later notification
            string failedField = null;
            bool isValid = _configCard.Validate(ref failedField);

            if (!isValid)
            {
                // Notification
                OnPropertyChanged(failedField);
            }
            return isValid;
        }
        #endregion

        #region Properties (Behaviour)

        /// <summary>
        /// Recomputed on every read by running full validation, with no cached result, so merely
        /// reading CanSave can raise PropertyChanged for a failed field.
        /// </summary>
        public bool CanSave
        {
            get
            {
                // Check based on configuration
                return IsValid();

            }
        }
        #endregion

        #region Properties (Data)

        #region Properties (Informational)

        /// <summary>
        /// Gets the name to display for this object in user interface controls.
        /// </summary>
        public string GetCardName()
        {
            // Builds the bare title only; DisplayName prepends the dirty marker.
            string displayName = "";

            // New cards show a resource title with their sequence number; any other card shows the
            // card's ShortFileName.
            if (_configCard.IsNewCard)
            {
                if (_configCard.IsReadCard)
                {
                    // Number 1 is left out so the first card reads as the plain title; e.g. index
                    // 1 gives the read-card title alone, while index 3 gives the title followed by
                    // (3).
                    if (_readCardNumberIndex != 1)
                    {
                        displayName += string.Format("{0} ({1})", Resources.ConfigCardViewModel_DisplayNameReadCard, _readCardNumberIndex);
                    }
                    else
                    {
                        displayName += string.Format("{0}", Resources.ConfigCardViewModel_DisplayNameReadCard);
                    }
                }
                else
                {
                    // Same rule for cards that are new but not read, using the new-card title and
                    // _newCardNumberIndex.
                    if (_newCardNumberIndex != 1)
                    {
                        displayName += string.Format("{0} ({1})", Resources.ConfigCardViewModel_DisplayNameNewCard, _newCardNumberIndex);
                    }
                    else
                    {
                        displayName += string.Format("{0}", Resources.ConfigCardViewModel_DisplayNameNewCard);
                    }
                }
            }
            else
            {
                displayName += _configCard.ShortFileName;
            }
            return displayName;
        }

        /// <summary>
        /// Only the first change after a clean state raises DisplayName, so the marker appears once
        /// and later edits do not keep re-raising the title; nothing in this class clears IsDirty.
        /// </summary>
        private void SetDirty()
        {
            if (!_configCard.IsDirty)
            {
                _configCard.IsDirty = true;
                OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Prefix for DisplayName: an asterisk while the card has unsaved changes, empty otherwise.
        /// </summary>
        private string DirtyString()
        {
            if(_configCard.IsDirty)
            {
                return "*";
            }
            return "";
        }
        
        /// <summary>
        /// Dirty marker followed by the card name; e.g. a dirty second new card shows an asterisk,
        /// then the new-card title and (2). SetDirty and successful Save or SaveAs calls raise it.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                string displayName = DirtyString();

                displayName += GetCardName();

                return displayName;
            }
        }

        /// <summary>
        /// /Returns the dirty state of the card
        /// This is not editable
        /// </summary>
        public bool IsDirty
        {
            // Read-only view of the card's flag; every change goes through SetDirty or through the
            // card itself.
            get
            {
                return _configCard.IsDirty;
            }
        }
        #endregion
        #region Properties (Behaviour)

        /// <summary>
        /// Each of these type flags compares ConfigCardType with a single enum member; only
        /// HasUnitAddress changes the type from this class.
        /// </summary>
        public bool IsSetSystem
        {
            get
            {
                return _configCard.ConfigCardType == ConfigCard.configCardType.SetSystem;
            }
        }

        public bool IsFactoryReset
        {
            get
            {
                return _configCard.ConfigCardType == ConfigCard.configCardType.FactoryReset;
            }
        }

        /// <summary>
        /// Inverse of IsFactoryReset, for bindings that need the opposite state.
        /// </summary>
        public bool IsNotFactoryReset
        {
            get
            {
                return (IsFactoryReset == false);
            }
        }

        public bool IsAddressOnly
        {
            get
            {
                return _configCard.ConfigCardType == ConfigCard.configCardType.AddressOnly;
            }
        }

        /// <summary>
        /// True for AddressOnly and AddressAndConfig; ConfigOnly, SetSystem and FactoryReset all
        /// give false.
        /// </summary>
        public bool HasUnitAddress
        {
            get
            {
                return _configCard.ConfigCardType == ConfigCard.configCardType.AddressOnly 
                    || _configCard.ConfigCardType == ConfigCard.configCardType.AddressAndConfig;
            }
            // Writing maps true to AddressAndConfig and false to ConfigOnly whatever the type was
            // before, so true turns an AddressOnly card into AddressAndConfig and false turns a
            // FactoryReset card into ConfigOnly. There is no equality check, so every assignment
            // marks the card dirty.
            set
            {
                if (value)
                {
                    _configCard.ConfigCardType = ConfigCard.configCardType.AddressAndConfig;
                }
                else
                {
                    _configCard.ConfigCardType = ConfigCard.configCardType.ConfigOnly;
                }
                SetDirty();
                OnPropertyChanged("HasUnitAddress");
            }
        }

        public bool HasNotUnitAddress
        {
            get
            {
                return (HasUnitAddress == false);
            }
            // Inverts and routes through HasUnitAddress, so setting true here selects ConfigOnly
            // and setting false selects AddressAndConfig.
            set
            {
                HasUnitAddress = !value;
            }
        }

        /// <summary>
        /// True for ConfigOnly and AddressAndConfig; AddressAndConfig is the one type for which
        /// both this and HasUnitAddress are true.
        /// </summary>
        public bool HasConfig
        {
            get
            {
                return _configCard.ConfigCardType == ConfigCard.configCardType.ConfigOnly 
                    || _configCard.ConfigCardType == ConfigCard.configCardType.AddressAndConfig;
            }
        }

        public bool HasNotConfig
        {
            get
            {
                return (HasConfig == false);
            }
        }

        #endregion

        #region Properties (CCU Data)

        public string Description
        {
            get
            {
                return _configCard.DescriptionText;
            }
            set
            {
                // Returning on an equal value keeps a binding that writes back the same text from
                // marking the card dirty.
                if (value == _configCard.DescriptionText)
                {
                    return;
                }
                // Text longer than DescriptionMaxLength (160) is dropped without notice: the card
                // keeps its old text and no event is raised, so a 161-character entry leaves the
                // card unchanged.
                if (value.Length > DescriptionMaxLength)
                {
                    return;
                }
                _configCard.DescriptionText = value;
                OnPropertyChanged("Description");
                SetDirty();
            }
        }

        /// <summary>
        /// The setters from here on follow one pattern: an equal value returns at once so
        /// re-binding does not dirty the card; otherwise the value is stored on the card, the card
        /// is marked dirty and PropertyChanged is raised under this class's property name.
        /// </summary>
        public bool FrameFollowLed
        {
            get
            {
                return _configCard.FrameFollowLED;
            }
            set
            {
                if (value == _configCard.FrameFollowLED)
                {
                    return;
                }
                _configCard.FrameFollowLED = value;
                SetDirty();
                OnPropertyChanged("FrameFollowLed");
            }
        }

        public bool FrameFollowRed
        {
            get
            {
                return _configCard.FrameFollowRed;
            }
            set
            {
                if (value == _configCard.FrameFollowRed)
                {
                    return;
                }
                _configCard.FrameFollowRed = value;
                SetDirty();
                OnPropertyChanged("FrameFollowRed");
            }
        }

        public bool FrameFollowYellow
        {
            get
            {
                return _configCard.FrameFollowYellow;
            }
            set
            {
                if (value == _configCard.FrameFollowYellow)
                {
                    return;
                }
                _configCard.FrameFollowYellow = value;
                SetDirty();
                OnPropertyChanged("FrameFollowYellow");
            }
        }

        public bool FrameFollowGreen
        {
            get
            {
                return _configCard.FrameFollowGreen;
            }
            set
            {
                if (value == _configCard.FrameFollowGreen)
                {
                    return;
                }
                _configCard.FrameFollowGreen = value;
                SetDirty();
                OnPropertyChanged("FrameFollowGreen");
            }
        }

        /// <summary>
        /// Stored as a plain int on the card; no range is applied here.
        /// </summary>
        public int TamperOutYellowIn
        {
            get
            {
                return _configCard.TamperOutYellowIn;
            }
            set
            {
                if (value == _configCard.TamperOutYellowIn)
                {
                    return;
                }
                _configCard.TamperOutYellowIn = value;
                SetDirty();
                OnPropertyChanged("TamperOutYellowIn");
            }
        }

        public bool HeartbeatEnable
        {
            get
            {
                return _configCard.HeartbeatEnable;
            }
            set
            {
                if (value == _configCard.HeartbeatEnable)
                {
                    return;
                }
                _configCard.HeartbeatEnable = value;
                SetDirty();
                OnPropertyChanged("HeartbeatEnable");
            }
        }

        public bool IdleModeEnable
        {
            get
            {
                return _configCard.IdleModeEnable;
            }
            set
            {
                if (value == _configCard.IdleModeEnable)
                {
                    return;
                }
                _configCard.IdleModeEnable = value;
                SetDirty();
                OnPropertyChanged("IdleModeEnable");
            }
        }
        
        public bool WiegandOptionsEnable
        {
            get
            {
                return _configCard.WiegandOptionsEnable;
            }
            set
            {
                if (value == _configCard.WiegandOptionsEnable)
                {
                    return;
                }
                _configCard.WiegandOptionsEnable = value;
                SetDirty();
                OnPropertyChanged("WiegandOptionsEnable");
            }
        }
        
        /// <summary>
        /// Also a plain int passed straight to the card, compared by value like the boolean
        /// options.
        /// </summary>
        public int Wiegand8or4bitmode
        {
            get
            {
                return _configCard.Wiegand8or4bitmode;
            }
            set
            {
                if (value == _configCard.Wiegand8or4bitmode)
                {
                    return;
                }
                _configCard.Wiegand8or4bitmode = value;
                SetDirty();
                OnPropertyChanged("Wiegand8or4bitmode");
            }
        }

        /// <summary>
        /// Holds one of the IdleColourList indexes, which are not contiguous; the setter compares
        /// and stores the int as given.
        /// </summary>
        public int IdleColourValue
        {
            get
            {
                return _configCard.IdleColourValue;
            }
            set
            {
                if (value == _configCard.IdleColourValue)
                {
                    return;
                }
                _configCard.IdleColourValue = value;
                SetDirty();
                OnPropertyChanged("IdleColourValue");
            }
        }

        /// <summary>
        /// Maps a step from 0 to 10 onto the stored 0 to 1023 range in steps of about 102, reaching
        /// MaxVolume exactly at 10; e.g. 5 gives 510 and 8 gives 817. The getters reverse this by
        /// dividing by 100, which returns the same step for every entry: 817 / 100 = 8 and 1023 /
        /// 100 = 10.
        /// </summary>
        private int ConvertVolume(int volume)
        {
            switch (volume)
            {
                case 0:
                    return 0;
                case 1:
                    return 102;
                case 2:
                    return 204;
                case 3:
                    return 306;
                case 4:
                    return 408;
                case 5:
                    return 510;
                case 6:
                    return 612;
                case 7:
                    return 714;
                case 8:
                    return 817;
                case 9:
                    return 920;
                case 10:
                    return 1023;
            }
            // Any step outside 0 to 10, such as -1 or 11, falls through to 0, the same result as
            // step 0.
            return 0;   // Invalid
        }

        public int KeyPressVolume
        {
            get
            {
                // A stored value not produced by ConvertVolume still reads as a step through
                // integer division; e.g. 150 reads as 1.
                return (_configCard.KeyPressVolume / 100);
            }
            set
            {
                

                // The comparison is made on the converted value, so with 150 stored, setting the
                // step 1 that is shown stores 102 and marks the card dirty.
                int volume = ConvertVolume(value);
                if (volume == _configCard.KeyPressVolume)
                {
                    return;
                }
                
                _configCard.KeyPressVolume = volume;
                SetDirty();
                OnPropertyChanged("KeyPressVolume");
            }
        }

        /// <summary>
        /// Same step conversion and comparison as KeyPressVolume.
        /// </summary>
        public int CardReadVolume
        {
            get
            {
                return (_configCard.CardReadVolume / 100);
            }
            set
            {
                int volume = ConvertVolume(value);

                if (volume == _configCard.CardReadVolume)
                {
                    return;
                }
                
                _configCard.CardReadVolume = volume;
                SetDirty();
                OnPropertyChanged("CardReadVolume");
            }
        }

        /// <summary>
        /// Same step conversion and comparison as KeyPressVolume.
        /// </summary>
        public int OtherVolume
        {
            get
            {
                return (_configCard.OtherVolume / 100);
            }
            set
            {
                int volume = ConvertVolume(value);

                if (volume == _configCard.OtherVolume)
                {
                    return;
                }
                _configCard.OtherVolume = volume;
                SetDirty();
                OnPropertyChanged("OtherVolume");
            }
        }

        /// <summary>
        /// Stored without a range check; AddressList offers 0 to 8.
        /// </summary>
        public int UnitAddress
        {
            get
            {
                return _configCard.UnitAddress;
            }
            set
            {
                if (value == _configCard.UnitAddress)
                {
                    return;
                }
                _configCard.UnitAddress = value;
                SetDirty();
                OnPropertyChanged("UnitAddress");
            }
        }

        /// <summary>
        /// Enum value stored as given; SystemTypeList holds the same enum members.
        /// </summary>
        public ConfigCard.systemType SystemType
        {
            get
            {
                return _configCard.SystemType;
            }
            set
            {
                if (value == _configCard.SystemType)
                {
                    return;
                }
                _configCard.SystemType = value;
                SetDirty();
                OnPropertyChanged("SystemType");
            }
        }

        /// <summary>
        /// Code page
        /// </summary>
        public int CodePage
        {
            get
            {
                return _configCard.CodePage;
            }
            set
            {
                if (value == _configCard.CodePage)
                {
                    return;
                }
                _configCard.CodePage = value;
                SetDirty();
                OnPropertyChanged("CodePage");
            }
        }

        /// <summary>
        /// The card member is YellowLedOnLostComm, but the event is raised under this class's name,
        /// which is what bindings listen for.
        /// </summary>
        public bool YellowLedFlashLostComm
        {
            get
            {
                return _configCard.YellowLedOnLostComm;
            }
            set
            {
                if (value == _configCard.YellowLedOnLostComm)
                {
                    return;
                }
                _configCard.YellowLedOnLostComm = value;
                SetDirty();
                OnPropertyChanged("YellowLedFlashLostComm");
            }
        }

        public bool LedControlAuto
        {
            get
            {
                return _configCard.LedControlAuto;
            }
            set
            {
                if (value == _configCard.LedControlAuto)
                {
                    return;
                }
                _configCard.LedControlAuto = value;
                SetDirty();
                OnPropertyChanged("LedControlAuto");
            }
        }

        /// <summary>
        /// Building a formatted string here to save space on the UserControl
        /// 
        /// Only shown when maximum display timeouts are allowed and the timeout is
        /// more than 60 seconds; otherwise the display returns an empty string
        /// </summary>
        public string DisplayTimeoutFormatted
        {
            get
            {
                // Empty text unless the maximum-timeout option is on and the timeout is above 60
                // seconds and no more than 4294967 seconds; a null timeout also gives empty text.
                if(App.AllowMaximumDisplayTimeout == false
                    || DisplayTimeout == null
                    || DisplayTimeout <= 60
                    || DisplayTimeout > 4294967)
                {
                    return "";
                }
                else
                {
                    ulong days, hours, minutes, seconds, total_seconds;
                    // Splits the seconds by repeated division and subtraction; e.g. 90061 gives 1
                    // day with 3661 left, then 1 hour with 61 left, then 1 minute and 1 second,
                    // formatted as 1d:1h:1m:1s.
                    total_seconds = seconds = DisplayTimeout.Value;
                    days = total_seconds / 86400;
                    total_seconds -= days * 86400;
                    hours = total_seconds / 3600;
                    total_seconds -= hours * 3600;
                    minutes = total_seconds / 60;
                    total_seconds -= minutes * 60;
                    seconds = total_seconds;

                    string result = "";

                    // Leading zero units are dropped, but zeros after the first non-zero unit are
                    // kept: 3600 gives 1h:0m:0s and 90 gives 1m:30s.
                    if ((days) != 0)
                    {
                        result = String.Format("{0}d:", days);
                    }
                    if ((days) != 0 || (hours) != 0)
                    {
                        result += String.Format("{0}h:", hours);
                    }
                    if ((days) != 0 || (hours) != 0 || (minutes) != 0)
                    {
                        result += String.Format("{0}m:", minutes);
                    }
                    // Only values above 60 reach this branch, so minutes or a larger unit is
                    // non-zero and the seconds part is appended in every case.
                    if ((days) != 0 || (hours) != 0 || (minutes) != 0 || (minutes) != 0)
                    {
                        result += String.Format("{0}s", seconds);
                    }
                    return result;
                }
            }
        }
                
        /// <summary>
        /// The card stores milliseconds and this property exposes whole seconds; e.g. 5000 ms reads
        /// as 5 and setting 5 stores 5000.
        /// </summary>
        public ulong? DisplayTimeout
        {
            get
            {
                if(_configCard.DisplayTimeout == null)
                {
                    return null;
                }
                return _configCard.DisplayTimeout / 1000;
            }
            set
            {
                // Compared against the truncated seconds, so with 5500 ms stored, setting 5 counts
                // as unchanged and the extra 500 ms stays; null against null also counts as
                // unchanged.
                if(Equals(value, _configCard.DisplayTimeout / 1000))
                {
                    return;
                }
                // A null value stays null through the multiplication, clearing the timeout.
                // DisplayTimeoutFormatted is raised as well because it is computed from this
                // value.
                _configCard.DisplayTimeout = value * 1000;
                SetDirty();
                OnPropertyChanged("DisplayTimeout");
                OnPropertyChanged("DisplayTimeoutFormatted");
            }
        }


        public Visibility DisplayNFCSetting
        {
            get
            {
                // Shown when the application allows the NFC setting, or when the card already has
                // a BlockNFC value, so an existing value stays visible; Hidden keeps the control's
                // layout space.
                if(App.AllowNFCSetting || _configCard.BlockNFC != null)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Three states: null means the card has no value, which also hides the control when NFC
        /// settings are not allowed.
        /// </summary>
        public bool? BlockNFC
        {
            get
            {
                return _configCard.BlockNFC;
            }
            set
            {
                if(Equals(value, _configCard.BlockNFC))
                {
                    return;
                }
                _configCard.BlockNFC = value;
                SetDirty();
                OnPropertyChanged("BlockNFC");
            }
        }
        public ConfigCard.keyPadBacklight KeyPadBacklight
        {
            get
            {
                return _configCard.KeyPadBacklight;
            }
            set
            {
                if (value == _configCard.KeyPadBacklight)
                {
                    return;
                }
                _configCard.KeyPadBacklight = value;
                SetDirty();
                OnPropertyChanged("KeyPadBacklight");
                // KeyPadOnWhenActive is derived from this enum, so it is raised too.
                OnPropertyChanged("KeyPadOnWhenActive");
            }
        }

        public int? KeyPadTimeout
        {
            get
            {
                if (_configCard.KeyPadTimeout == null)
                {
                    return null;
                }
                // Milliseconds on the card and seconds here, as with DisplayTimeout; e.g. 30000
                // reads as 30.
                return _configCard.KeyPadTimeout / 1000;
            }
            set
            {
                // Compared with the truncated seconds, so sub-second remainders on the card are
                // kept when the same whole number is set.
                if (Equals(value, _configCard.KeyPadTimeout / 1000))
                {
                    return;
                }
                // Null stays null through the multiplication, so clearing the field clears the
                // card's timeout.
                _configCard.KeyPadTimeout = (value * 1000);
                SetDirty();
                OnPropertyChanged("KeyPadTimeout");

            }
        }

        public bool KeyPadOnWhenActive
        {
            get
            {
                return _configCard.KeyPadBacklight == ConfigCard.keyPadBacklight.OnWhenActive;
            }
        }


        /// <summary>
        /// Enum stored as given; equal values return before the card is dirtied.
        /// </summary>
        public ConfigCard.cardProfileConfiguration CardProfileConfiguration
        {
            get
            {
                return _configCard.CardProfileConfiguration;
            }
            set
            {
                if (_configCard.CardProfileConfiguration == value)
                {
                    return;
                }
                _configCard.CardProfileConfiguration = value;
                SetDirty();
                OnPropertyChanged("CardProfileConfiguration");

                // Each of the three ConfigureCardProfile properties reads this value, so they are
                // raised together.
                OnPropertyChanged("ConfigureCardProfileClassic");
                OnPropertyChanged("ConfigureCardProfilePlusSL1");
                OnPropertyChanged("ConfigureCardProfiles");
            }
        }

        /// <summary>
        /// True only when profiles are configured and PlusSL1 is off; e.g. ConfigureProfiles with
        /// Classic on and PlusSL1 off gives true here and false for ConfigureCardProfilePlusSL1.
        /// </summary>
        public bool ConfigureCardProfileClassic
        {
            get
            {
                return (PlusSL1 == false && CardProfileConfiguration == ConfigCard.cardProfileConfiguration.ConfigureProfiles);
            }
        }
        /// <summary>
        /// Mirror rule, checking Classic: when Classic and PlusSL1 are both on, both this and
        /// ConfigureCardProfileClassic are false.
        /// </summary>
        public bool ConfigureCardProfilePlusSL1
        {
            get
            {
                return (Classic == false && CardProfileConfiguration == ConfigCard.cardProfileConfiguration.ConfigureProfiles);
            }
        }
        public bool ConfigureCardProfiles
        {
            get
            {
                return (CardProfileConfiguration == ConfigCard.cardProfileConfiguration.ConfigureProfiles);
            }
        }


        /// <summary>
        /// Inverse of Classic; raised by both the Classic and PlusSL1 setters.
        /// </summary>
        public bool NotClassic
        {
            get
            {
                return (Classic == false);
            }
        }

        /// <summary>
        /// A change here also raises NotClassic, both ConfigureCardProfile flags that depend on
        /// Classic, and ClassicPlusSL1.
        /// </summary>
        public bool Classic
        {
            get
            {
                return _configCard.UseClassic;
            }
            set
            {
                if (_configCard.UseClassic == value)
                {
                    return;
                }
                _configCard.UseClassic = value;
                SetDirty();
                OnPropertyChanged("Classic");
                OnPropertyChanged("NotClassic");
                OnPropertyChanged("ConfigureCardProfileClassic");
                OnPropertyChanged("ConfigureCardProfilePlusSL1");
                OnPropertyChanged("ClassicPlusSL1");
            }
        }

        /// <summary>
        /// Raises the same set of derived properties as Classic, since the two ConfigureCardProfile
        /// flags and ClassicPlusSL1 read both values.
        /// </summary>
        public bool PlusSL1
        {
            get
            {
                return _configCard.UsePlusSL1;
            }
            set
            {
                if (value == _configCard.UsePlusSL1)
                {
                    return;
                }
                _configCard.UsePlusSL1 = value;
                SetDirty();
                OnPropertyChanged("PlusSL1");
                OnPropertyChanged("NotClassic");
                OnPropertyChanged("ConfigureCardProfileClassic");
                OnPropertyChanged("ConfigureCardProfilePlusSL1");
                OnPropertyChanged("ClassicPlusSL1");
            }
        }
        /// <summary>
        /// True when either Classic or PlusSL1 is on; both setters raise it.
        /// </summary>
        public bool ClassicPlusSL1
        {
            get
            {
                return (_configCard.UseClassic || _configCard.UsePlusSL1);
            }
        }

        /// <summary>
        /// Raises only itself; no derived property in this class reads it.
        /// </summary>
        public bool PlusSL2
        {
            get
            {
                return _configCard.UsePlusSL2;
            }
            set
            {
                if (value == _configCard.UsePlusSL2)
                {
                    return;
                }
                _configCard.UsePlusSL2 = value;
                SetDirty();
                OnPropertyChanged("PlusSL2");
            }
        }

        public bool PlusSL3
        {
            get
            {
                return _configCard.UsePlusSL3;
            }
            set
            {
                if (value == _configCard.UsePlusSL3)
                {
                    return;
                }
                _configCard.UsePlusSL3 = value;
                SetDirty();
                OnPropertyChanged("PlusSL3");
            }
        }

        public bool DesFire
        {
            get
            {
                return _configCard.UseDesFire;
            }
            set
            {
                if (value == _configCard.UseDesFire)
                {
                    return;
                }
                _configCard.UseDesFire = value;
                SetDirty();
                OnPropertyChanged("DesFire");
            }
        }

        /// <summary>
        /// Raises only itself, while the other action setters also raise their length and key
        /// properties.
        /// </summary>
        public ProfileData.action ActionUltralight
        {
            get
            {
                return _configCard.ActionUltralight;
            }
            set
            {
                if (value == _configCard.ActionUltralight)
                {
                    return;
                }
                _configCard.ActionUltralight = value;
                SetDirty();
                OnPropertyChanged("ActionUltralight");
            }
        }

        public ProfileData.action ActionClassic
        {
            get
            {
                return _configCard.ActionClassic;
            }
            set
            {
                if (value == _configCard.ActionClassic)
                {
                    return;
                }
                _configCard.ActionClassic = value;
                SetDirty();
                OnPropertyChanged("ActionClassic");

                // The view re-reads LengthClassic and KeyClassic whenever the action changes,
                // picking up whatever the card now reports for them.
                OnPropertyChanged("LengthClassic");
                OnPropertyChanged("KeyClassic");
            }
        }

        public ProfileData.action ActionPlusSL1
        {
            get
            {
                return _configCard.ActionPlusSL1;
            }
            set
            {
                if (value == _configCard.ActionPlusSL1)
                {
                    return;
                }
                _configCard.ActionPlusSL1 = value;
                SetDirty();
                OnPropertyChanged("ActionPlusSL1");
                // Also raises the length, key and card authentication key for this card type, for
                // the same reason as ActionClassic.
                OnPropertyChanged("LengthPlusSL1");
                OnPropertyChanged("KeyPlusSL1");
                OnPropertyChanged("CardAuthKeyPlusSL1");
            }
        }

        public ProfileData.action ActionPlusSL2
        {
            get
            {
                return _configCard.ActionPlusSL2;
            }
            set
            {
                if (value == _configCard.ActionPlusSL2)
                {
                    return;
                }
                _configCard.ActionPlusSL2 = value;
                SetDirty();
                OnPropertyChanged("ActionPlusSL2");
                // Same dependent refresh as ActionPlusSL1, for the PlusSL2 values.
                OnPropertyChanged("LengthPlusSL2");
                OnPropertyChanged("KeyPlusSL2");
                OnPropertyChanged("CardAuthKeyPlusSL2");
            }
        }

        public ProfileData.action ActionPlusSL3
        {
            get
            {
                return _configCard.ActionPlusSL3;
            }
            set
            {
                if (value == _configCard.ActionPlusSL3)
                {
                    return;
                }
                _configCard.ActionPlusSL3 = value;
                SetDirty();
                OnPropertyChanged("ActionPlusSL3");
                // Raises length and key only, since this class exposes no card authentication key
                // for PlusSL3.
                OnPropertyChanged("LengthPlusSL3");
                OnPropertyChanged("KeyPlusSL3");
            }
            
        }

        public ProfileData.action ActionDesFire
        {
            get
            {
                return _configCard.ActionDesFire;
            }
            set
            {
                if (value == _configCard.ActionDesFire)
                {
                    return;
                }
                _configCard.ActionDesFire = value;
                SetDirty();
                OnPropertyChanged("ActionDesFire");
                // Length and key refresh, as for the other card types.
                OnPropertyChanged("LengthDesFire");
                OnPropertyChanged("KeyDesFire");
            }
        }

        public int? BlockInSectorClassic
        {
            get
            {
                return _configCard.BlockInSectorClassic;
            }
            set
            {
                // A negated test rather than an early return, with the same effect. Equals
                // compares the nullable values, so null to null is no change while null to 0 is a
                // change.
                if (!Equals(value, _configCard.BlockInSectorClassic))
                {
                    _configCard.BlockInSectorClassic = value;
                    SetDirty();
                    OnPropertyChanged("BlockInSectorClassic");
                }
            }
        }
        public int? BlockInSectorPlusSL1
        {
            get
            {
                return _configCard.BlockInSectorPlusSL1;
            }
            set
            {
                // Equals on nullable ints: null and a number differ, two nulls are equal.
                if (Equals(value, _configCard.BlockInSectorPlusSL1))
                {
                    return;
                }
                _configCard.BlockInSectorPlusSL1 = value;
                SetDirty();
                OnPropertyChanged("BlockInSectorPlusSL1");
            }
        }

        public int? BlockInSectorPlusSL2
        {
            get
            {
                return _configCard.BlockInSectorPlusSL2;
            }
            set
            {
                if (Equals(value, _configCard.BlockInSectorPlusSL2))
                {
                    return;
                }
                _configCard.BlockInSectorPlusSL2 = value;
                SetDirty();
                OnPropertyChanged("BlockInSectorPlusSL2");
            }
        }

        public int? BlockInSectorPlusSL3
        {
            get
            {
                return _configCard.BlockInSectorPlusSL3;
            }
            set
            {
                if (Equals(value, _configCard.BlockInSectorPlusSL3))
                {
                    return;
                }
                _configCard.BlockInSectorPlusSL3 = value;
                SetDirty();
                OnPropertyChanged("BlockInSectorPlusSL3");
            }
        }


        public int? SectorClassic
        {
            get
            {
                return _configCard.SectorClassic;
            }
            set
            {
                if (!Equals(value, _configCard.SectorClassic))
                {
                    _configCard.SectorClassic = value;
                    SetDirty();
                    OnPropertyChanged("SectorClassic");
                    // A sector change also raises the matching BlockInSector property so the view
                    // re-reads the block; the block value itself is not changed here.
                    OnPropertyChanged("BlockInSectorClassic");
                }
            }
        }

        public int? SectorPlusSL1
        {
            get
            {
                return _configCard.SectorPlusSL1;
            }
            set
            {
                if (Equals(value, _configCard.SectorPlusSL1))
                {
                    return;
                }
                _configCard.SectorPlusSL1 = value;
                SetDirty();
                OnPropertyChanged("SectorPlusSL1");
                // Same sector-to-block refresh for PlusSL1; the setters for PlusSL2 and PlusSL3
                // below do the same.
                OnPropertyChanged("BlockInSectorPlusSL1");
            }
        }

        public int? SectorPlusSL2
        {
            get
            {
                return _configCard.SectorPlusSL2;
            }
            set
            {
                if (Equals(value, _configCard.SectorPlusSL2))
                {
                    return;
                }
                _configCard.SectorPlusSL2 = value;
                SetDirty();
                OnPropertyChanged("SectorPlusSL2");
                OnPropertyChanged("BlockInSectorPlusSL2");
            }
        }
        public int? SectorPlusSL3
        {
            get
            {
                return _configCard.SectorPlusSL3;
            }
            set
            {
                if (Equals(value, _configCard.SectorPlusSL3))
                {
                    return;
                }
                _configCard.SectorPlusSL3 = value;
                SetDirty();
                OnPropertyChanged("SectorPlusSL3");
                OnPropertyChanged("BlockInSectorPlusSL3");
            }
        }

        
        public string ApplicationDesFire
        {
            get
            {
                return _configCard.ApplicationDesFire;
            }
            set
            {
                // Compared as strings with ==, so any difference in case or spacing counts as a
                // change and dirties the card.
                if (value == _configCard.ApplicationDesFire)
                {
                    return;
                }
               _configCard.ApplicationDesFire = value;
                SetDirty();
                OnPropertyChanged("ApplicationDesFire");
            }
        }
        public int? FileIDDesFire
        {
            get
            {
                return _configCard.FileIDDesFire;
            }
            set
            {
                // Nullable, so an empty entry can be held as no value; the Equals test treats null
                // and a number as different.
                if (Equals(value, _configCard.FileIDDesFire))
                {
                    return;
                }
                _configCard.FileIDDesFire = value;
                SetDirty();
                OnPropertyChanged("FileIDDesFire");
            }
        }

        public int? OffsetUltralight
        {
            get
            {
                return _configCard.OffsetUltralight;
            }
            set
            {
                // Offsets use the same nullable comparison as the sector and block properties.
                if (Equals(value, _configCard.OffsetUltralight))
                {
                    return;
                }
                _configCard.OffsetUltralight = value;
                SetDirty();
                OnPropertyChanged("OffsetUltralight");
            }
        }

        public int? OffsetClassic
        {
            get
            {
                return _configCard.OffsetClassic;
            }
            set
            {
                if (Equals(value, _configCard.OffsetClassic))
                {
                    return;
                }
                _configCard.OffsetClassic = value;
                SetDirty();
                OnPropertyChanged("OffsetClassic");
            }
        }

        public int? OffsetPlusSL1
        {
            get
            {
                return _configCard.OffsetPlusSL1;
            }
            set
            {
                if (Equals(value, _configCard.OffsetPlusSL1))
                {
                    return;
                }
                _configCard.OffsetPlusSL1 = value;
                SetDirty();
                OnPropertyChanged("OffsetPlusSL1");
            }
        }

        public int? OffsetPlusSL2
        {
            get
            {
                return _configCard.OffsetPlusSL2;
            }
            set
            {
                if (Equals(value, _configCard.OffsetPlusSL2))
                {
                    return;
                }
                _configCard.OffsetPlusSL2 = value;
                SetDirty();
                OnPropertyChanged("OffsetPlusSL2");
            }
        }

        public int? OffsetPlusSL3
        {
            get
            {
                return _configCard.OffsetPlusSL3;
            }
            set
            {
                if (Equals(value, _configCard.OffsetPlusSL3))
                {
                    return;
                }
                _configCard.OffsetPlusSL3 = value;
                SetDirty();
                OnPropertyChanged("OffsetPlusSL3");
            }
        }

        public int? OffsetDesFire
        {
            get
            {
                return _configCard.OffsetDesFire;
            }
            set
            {
                if (Equals(value, _configCard.OffsetDesFire))
                {
                    return;
                }
                _configCard.OffsetDesFire = value;
                SetDirty();
                OnPropertyChanged("OffsetDesFire");
            }
        }

        // Length
        public int? LengthUltralight
        {
            get
            {
                return _configCard.LengthUltralight;
            }
            set
            {
                // Raises only itself; the Classic, PlusSL and DesFire lengths are also raised by
                // their action and data format setters.
                if (Equals(value, _configCard.LengthUltralight))
                {
                    return;
                }
                _configCard.LengthUltralight = value;
                SetDirty();
                OnPropertyChanged("LengthUltralight");
            }
        }

        public int? LengthClassic
        {
            get
            {
                return _configCard.LengthClassic;
            }
            set
            {
                if (Equals(value, _configCard.LengthClassic))
                {
                    return;
                }
                _configCard.LengthClassic = value;
                SetDirty();
                OnPropertyChanged("LengthClassic");
            }
        }

        public int? LengthPlusSL1
        {
            get
            {
                return _configCard.LengthPlusSL1;
            }
            set
            {
                if (Equals(value, _configCard.LengthPlusSL1))
                {
                    return;
                }
                _configCard.LengthPlusSL1 = value;
                SetDirty();
                OnPropertyChanged("LengthPlusSL1");
            }
        }

        public int? LengthPlusSL2
        {
            get
            {
                return _configCard.LengthPlusSL2;
            }
            set
            {
                if (Equals(value, _configCard.LengthPlusSL2))
                {
                    return;
                }
                _configCard.LengthPlusSL2 = value;
                SetDirty();
                OnPropertyChanged("LengthPlusSL2");
            }
        }
        public int? LengthPlusSL3
        {
            get
            {
                return _configCard.LengthPlusSL3;
            }
            set
            {
                if (Equals(value, _configCard.LengthPlusSL3))
                {
                    return;
                }
                _configCard.LengthPlusSL3 = value;
                SetDirty();
                OnPropertyChanged("LengthPlusSL3");
            }
        }
        public int? LengthDesFire
        {
            get
            {
                return _configCard.LengthDesFire;
            }
            set
            {
                if (Equals(value, _configCard.LengthDesFire))
                {
                    return;
                }
                _configCard.LengthDesFire = value;
                SetDirty();
                OnPropertyChanged("LengthDesFire");
            }
        }

        public ProfileData.dataFormat DataFormatUltralight
        {
            get
            {
                return _configCard.DataFormatUltralight;
            }
            set
            {
                // Raises only itself, while the other data format setters also raise their length
                // property.
                if (value == _configCard.DataFormatUltralight)
                {
                    return;
                }
                _configCard.DataFormatUltralight = value;
                SetDirty();
                OnPropertyChanged("DataFormatUltralight");
            }
        }

        public ProfileData.dataFormat DataFormatClassic
        {
            get
            {
                return _configCard.DataFormatClassic;
            }
            set
            {
                if (value == _configCard.DataFormatClassic)
                {
                    return;
                }
                _configCard.DataFormatClassic = value;
                SetDirty();
                OnPropertyChanged("DataFormatClassic");
                // The view re-reads LengthClassic after a format change, picking up the card's
                // value for it.
                OnPropertyChanged("LengthClassic");
            }
        }

        public ProfileData.dataFormat DataFormatPlusSL1
        {
            get
            {
                return _configCard.DataFormatPlusSL1;
            }
            set
            {
                if (value == _configCard.DataFormatPlusSL1)
                {
                    return;
                }
                _configCard.DataFormatPlusSL1 = value;
                SetDirty();
                OnPropertyChanged("DataFormatPlusSL1");
                OnPropertyChanged("LengthPlusSL1");
            }
        }

        public ProfileData.dataFormat DataFormatPlusSL2
        {
            get
            {
                return _configCard.DataFormatPlusSL2;
            }
            set
            {
                if (value == _configCard.DataFormatPlusSL2)
                {
                    return;
                }
                _configCard.DataFormatPlusSL2 = value;
                SetDirty();
                OnPropertyChanged("DataFormatPlusSL2");
                OnPropertyChanged("LengthPlusSL2");
            }
        }

        public ProfileData.dataFormat DataFormatPlusSL3
        {
            get
            {
                return _configCard.DataFormatPlusSL3;
            }
            set
            {
                if (value == _configCard.DataFormatPlusSL3)
                {
                    return;
                }
                _configCard.DataFormatPlusSL3 = value;
                SetDirty();
                OnPropertyChanged("DataFormatPlusSL3");
                OnPropertyChanged("LengthPlusSL3");
            }
        }

        public ProfileData.dataFormat DataFormatDesFire
        {
            get
            {
                return _configCard.DataFormatDesFire;
            }
            set
            {
                if (value == _configCard.DataFormatDesFire)
                {
                    return;
                }
                _configCard.DataFormatDesFire = value;
                SetDirty();
                OnPropertyChanged("DataFormatDesFire");
                OnPropertyChanged("LengthDesFire");
            }
        }

        public ProfileData.communication CommunicationPlusSL3
        {
            get
            {
                return _configCard.CommunicationPlusSL3;
            }
            set
            {
                // Enum stored as given; only PlusSL3 and DesFire expose a communication setting
                // here.
                if (value == _configCard.CommunicationPlusSL3)
                {
                    return;
                }
                _configCard.CommunicationPlusSL3 = value;
                SetDirty();
                OnPropertyChanged("CommunicationPlusSL3");
            }
        }

        public ProfileData.communication CommunicationDesFire
        {
            get
            {
                return _configCard.CommunicationDesFire;
            }
            set
            {
                if (value == _configCard.CommunicationDesFire)
                {
                    return;
                }
                _configCard.CommunicationDesFire = value;
                SetDirty();
                OnPropertyChanged("CommunicationDesFire");
            }
        }


        public int KeyCardIndexClassic
        {
            get
            {
                return  (_configCard.KeyCardIndexClassic);
            }
            set
            {
                // Plain int compared by value; CryptoKeyList offers 0 to 13, matching
                // DesfireMaxKeyIndex.
                if (value == _configCard.KeyCardIndexClassic)
                {
                    return;
                }
                _configCard.KeyCardIndexClassic = value;
                SetDirty();
                OnPropertyChanged("KeyCardIndexClassic");
            }
        }

        public int KeyCardIndexPlusSL1
        {
            get
            {
                return (_configCard.KeyCardIndexPlusSL1);
            }
            set
            {
                if (value == _configCard.KeyCardIndexPlusSL1)
                {
                    return;
                }
                _configCard.KeyCardIndexPlusSL1 = value;
                SetDirty();
                OnPropertyChanged("KeyCardIndexPlusSL1");
            }
        }

        public int KeyCardIndexPlusSL2
        {
            get
            {
                return (_configCard.KeyCardIndexPlusSL2);
            }
            set
            {
                if (value == _configCard.KeyCardIndexPlusSL2)
                {
                    return;
                }
                _configCard.KeyCardIndexPlusSL2 = value;
                SetDirty();
                OnPropertyChanged("KeyCardIndexPlusSL2");
            }
        }
        public int KeyCardIndexPlusSL3
        {
            get
            {
                return (_configCard.KeyCardIndexPlusSL3);
            }
            set
            {
                if (value == _configCard.KeyCardIndexPlusSL3)
                {
                    return;
                }
                _configCard.KeyCardIndexPlusSL3 = value;
                SetDirty();
                OnPropertyChanged("KeyCardIndexPlusSL3");
            }
        }
        public int KeyCardIndexDesFire
        {
            get
            {
                return (_configCard.KeyCardIndexDesFire);
            }
            set
            {
                if (value == _configCard.KeyCardIndexDesFire)
                {
                    return;
                }
                _configCard.KeyCardIndexDesFire = value;
                SetDirty();
                OnPropertyChanged("KeyCardIndexDesFire");
            }
        }

        public bool IncludeKeyDataClassic
        {
            get
            {
                return _configCard.IncludeKeyDataClassic;
            }
            set
            {
                // A change also raises KeyClassic so the key field is re-read with the new include
                // flag.
                if(value == _configCard.IncludeKeyDataClassic)
                {
                    return;
                }
                _configCard.IncludeKeyDataClassic = value;
                SetDirty();
                OnPropertyChanged("IncludeKeyDataClassic");
                OnPropertyChanged("KeyClassic");
            }
        }

        public bool IncludeKeyDataPlusSL1
        {
            get
            {
                return _configCard.IncludeKeyDataPlusSL1;
            }
            set
            {
                if (value == _configCard.IncludeKeyDataPlusSL1)
                {
                    return;
                }
                _configCard.IncludeKeyDataPlusSL1 = value;
                SetDirty();
                // Raises the key and card authentication key as well, since both belong to the
                // PlusSL1 key data.
                OnPropertyChanged("IncludeKeyDataPlusSL1");
                OnPropertyChanged("KeyPlusSL1");
                OnPropertyChanged("CardAuthKeyPlusSL1");
            }
        }

        public bool IncludeKeyDataPlusSL2
        {
            get
            {
                return _configCard.IncludeKeyDataPlusSL2;
            }
            set
            {
                if (value == _configCard.IncludeKeyDataPlusSL2)
                {
                    return;
                }
                _configCard.IncludeKeyDataPlusSL2 = value;
                SetDirty();
                // Same dependent refresh as IncludeKeyDataPlusSL1, for the PlusSL2 keys.
                OnPropertyChanged("IncludeKeyDataPlusSL2");
                OnPropertyChanged("KeyPlusSL2");
                OnPropertyChanged("CardAuthKeyPlusSL2");
            }
        }

        public bool IncludeKeyDataPlusSL3
        {
            get
            {
                return _configCard.IncludeKeyDataPlusSL3;
            }
            set
            {
                if (value == _configCard.IncludeKeyDataPlusSL3)
                {
                    return;
                }
                _configCard.IncludeKeyDataPlusSL3 = value;
                SetDirty();
                OnPropertyChanged("IncludeKeyDataPlusSL3");

                // Only the key is re-read; PlusSL3 has no card authentication key here.
                OnPropertyChanged("KeyPlusSL3");
            }
        }

        public bool IncludeKeyDataDesFire
        {
            get
            {
                return _configCard.IncludeKeyDataDesFire;
            }
            set
            {
                if (value == _configCard.IncludeKeyDataDesFire)
                {
                    return;
                }
                _configCard.IncludeKeyDataDesFire = value;
                
                SetDirty();
                OnPropertyChanged("IncludeKeyDataDesFire");
                // The DesFire key is re-read after the include flag changes.
                OnPropertyChanged("KeyDesFire");
            }
        }

        public string KeyUltralight
        {
            get
            {
                return _configCard.KeyUltralight;
            }
            set
            {
                // Key text is compared with == and passed to the card unchanged.
                if (value == _configCard.KeyUltralight)
                {
                    return;
                }
                _configCard.KeyUltralight = value;
                SetDirty();
                OnPropertyChanged("KeyUltralight");
            }
        }

        public string KeyClassic
        {
            get
            {
                return _configCard.KeyClassic;
            }
            set
            {
                if (value == _configCard.KeyClassic)
                {
                    return;
                }
                _configCard.KeyClassic = value;
                SetDirty();
                OnPropertyChanged("KeyClassic");
            }
        }

        public string KeyPlusSL1
        {
            get
            {
                return _configCard.KeyPlusSL1;
            }
            set
            {
                if (value == _configCard.KeyPlusSL1)
                {
                    return;
                }
                _configCard.KeyPlusSL1 = value;
                SetDirty();
                OnPropertyChanged("KeyPlusSL1");
            }
        }

        public string KeyPlusSL2
        {
            get
            {
                return _configCard.KeyPlusSL2;
            }
            set
            {
                if (value == _configCard.KeyPlusSL2)
                {
                    return;
                }
                _configCard.KeyPlusSL2 = value;
                SetDirty();
                OnPropertyChanged("KeyPlusSL2");
            }
        }

        public string KeyPlusSL3
        {
            get
            {
                return _configCard.KeyPlusSL3;
            }
            set
            {
                if (value == _configCard.KeyPlusSL3)
                {
                    return;
                }
                _configCard.KeyPlusSL3 = value;
                SetDirty();
                OnPropertyChanged("KeyPlusSL3");
            }
        }

        public string KeyDesFire
        {
            get
            {
                return _configCard.KeyDesFire;
            }
            set
            {
                if (value == _configCard.KeyDesFire)
                {
                    return;
                }
                _configCard.KeyDesFire = value;
                SetDirty();
                OnPropertyChanged("KeyDesFire");
            }
        }

        public ConfigCard.osdp OSDP
        {
            get
            {
                return _configCard.OSDP;
            }
            set
            {
                if (value == _configCard.OSDP)
                {
                    return;
                }
                _configCard.OSDP = value;
                SetDirty();
                OnPropertyChanged("OSDP");
                // SecureOSDP, DeactivateSecureOSDP and KeyOSDP are re-read after the OSDP mode
                // changes.
                OnPropertyChanged("SecureOSDP");
                OnPropertyChanged("DeactivateSecureOSDP");
                OnPropertyChanged("KeyOSDP");
            }
        }

        public string KeyOSDP
        {
            get
            {
                return _configCard.KeyOSDP;
            }
            set
            {
                if (value == _configCard.KeyOSDP)
                {
                    return;
                }
                _configCard.KeyOSDP = value;
                SetDirty();
                OnPropertyChanged("KeyOSDP");
            }
        }

        public bool SecureOSDP
        {
            get
            {
                // Also read by Write, where it selects the keys message after a successful write.
                return _configCard.SecureOSDP;
            }
            set
            {
                if (value == _configCard.SecureOSDP)
                {
                    return;
                }
                _configCard.SecureOSDP = value;
                SetDirty();
                // Raises the same trio as OSDP, so the deactivate option and key field refresh
                // with the secure flag.
                OnPropertyChanged("SecureOSDP");
                OnPropertyChanged("DeactivateSecureOSDP");
                OnPropertyChanged("KeyOSDP");
            }
        }

        public bool DeactivateSecureOSDP
        {
            get
            {
                return _configCard.DeactivateSecureOSDP;
            }
            set
            {
                if (value == _configCard.DeactivateSecureOSDP)
                {
                    return;
                }
                _configCard.DeactivateSecureOSDP = value;
                SetDirty();
                // Raises SecureOSDP and KeyOSDP too, so the three related fields always refresh
                // together.
                OnPropertyChanged("SecureOSDP");
                OnPropertyChanged("DeactivateSecureOSDP");
                OnPropertyChanged("KeyOSDP");
            }
        }

        public string CardAuthKeyPlusSL1
        {
            get
            {
                return _configCard.CardAuthKeyPlusSL1;
            }
            set
            {
                if (value == _configCard.CardAuthKeyPlusSL1)
                {
                    return;
                }
                // Also raised by ActionPlusSL1 and IncludeKeyDataPlusSL1, which affect this key.
                _configCard.CardAuthKeyPlusSL1 = value;
                SetDirty();
                OnPropertyChanged("CardAuthKeyPlusSL1");
            }
        }

        public string CardAuthKeyPlusSL2
        {
            get
            {
                return _configCard.CardAuthKeyPlusSL2;
            }
            set
            {
                if (value == _configCard.CardAuthKeyPlusSL2)
                {
                    return;
                }
                // Also raised by ActionPlusSL2 and IncludeKeyDataPlusSL2.
                _configCard.CardAuthKeyPlusSL2 = value;
                SetDirty();
                OnPropertyChanged("CardAuthKeyPlusSL2");
            }
        }

        public int MinDisplayTimeout
        {
            get
            {
                // Fixed limits exposed for binding. MaxDisplayTimeout is 60, the same threshold
                // above which DisplayTimeoutFormatted starts producing text.
                return 1;
            }
        }
        public int MaxDisplayTimeout
        {
            get
            {
                return 60;
            }
        }
        public int MinVolume
        {
            get
            {
                return 0;
            }
        }
        public int MaxVolume
        {
            get
            {
                // Equals ConvertVolume(10), the top of the stored volume range.
                return 1023;
            }
        }
        public int VolumeLargeChange
        {
            get
            {
                // Integer division: 1023 / 10 = 102, one ConvertVolume step.
                return MaxVolume / 10;
            }
        }
        public int VolumeSmallChange
        {
            get
            {
                // Integer division: 1023 / 20 = 51, about half a ConvertVolume step.
                return MaxVolume / 20;
            }
        }
        public int DescriptionMaxLength
        {
            get
            {
                // Enforced by the Description setter, which drops longer text.
                return 160;
            }
        }
        public int CryptoKeyMaxLength
        {
            get
            {
                return 12;
            }
        }
        public int AESKeyMaxLength
        {
            get
            {
                return 32;
            }
        }
        public int ApplicationMaxLength
        {
            get
            {
                return 6;
            }
        }
        public int DesfireMaxKeyIndex
        {
            get
            {
                // Fixed at 13, in line with the crypto key list's last index.
                return 13;
            }
        }
        public int DesfireMaxFileID
        {
            get
            {
                // A fixed limit for the DesFire file id; FileIDDesFire itself stores whatever it
                // receives.
                return 31;
            }
        }
        public int MemoryMaxLength
        {
            get
            {
                // The memory limits share the value 255 and are exposed for binding only.
                return 255;
            }
        }
        public int MemoryMaxOffset
        {
            get
            {
                return 255;
            }
        }
        #endregion

        #region Properties (Unsused)
        public string FileName
        {
            get
            {
                return _configCard.FileName;
            }
            set
            {
                // Setting the name marks the card dirty even when it is unchanged and raises no
                // FileName event; DisplayName is raised only if the card was clean before.
                _configCard.FileName = value;
                SetDirty();
            }
        }
        #endregion
        #region Properites (Secure Save)

        public bool HasPassword
        {
            get
            {
                // Read straight from the card; nothing in this class raises a change for it.
                return _configCard.HasPassword;
            }
        }

        /// <summary>
        /// Write-only, so a password can be handed to the card but never read back through the view
        /// model.
        /// </summary>
        public string Password
        {
            set
            {
                _configCard.Password = value;
                // Only a card with keys treats a password change as an edit; otherwise the dirty
                // state stays as it was.
                if (HasKeys)
                {
                    SetDirty();
                }
            }
        }

        public bool HasKeys
        {
            get
            {
                // Read by the Password setter to decide whether a new password marks the card
                // dirty.
                return _configCard.HasKeys;
            }
        }

         #endregion
       

        #endregion
    }
}
