/*
 * Manages the open configuration cards in the main window and runs the file and smart-card actions
 * the window's commands trigger. Each action is a lazily created RelayCommand or DelegateCommand
 * whose can-execute check mostly depends on the card in the active tab. That active card is read
 * through the View, so most actions do nothing until View is assigned. ConfigCards holds the open
 * cards, and its change handler wires each card's RequestClose back here so that a card is
 * disposed and its tab removed when it asks to close. Reading builds a new card from smart-card
 * files, erasing clears them, and writing and saving act on the active card. Closing the window
 * prompts to save each dirty card in turn.
 */
using CCCT.Command;
using CCCT.Dialogs;
using CCCT.Model;
using CCCT.ViewModel;
using CCCT_CardFunctions;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace CCCT.ViewModel
{
    /// <summary>
    /// Needs its View property set by the window before the tab, focus and recent-file features
    /// work, because CurrentViewModel, AddTab and RemoveTab all go through View.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase, IMainWindowViewModel
    {
        /// <summary>
        /// Only stored here; its setter exists to re-raise the four can-save and can-write
        /// notifications whenever the window's tab selection changes.
        /// </summary>
        private int _selectedIndex;
        /// <summary>
        /// Each command field stays null until its property is first read, then holds one instance
        /// for the lifetime of this view model.
        /// </summary>
        private RelayCommand _createCardCommand;
        private RelayCommand _openFileCommand;
        private RelayCommand _saveFileCommand;
        private RelayCommand _saveFileAsCommand;
        private RelayCommand _saveAllFilesCommand;
        private RelayCommand _exportConfigCardForIntegratedCommand;
        private RelayCommand _readCardCommand;
        private RelayCommand _writeCardCommand;
        private RelayCommand _eraseCardCommand;
        private RelayCommand _selectReaderCommand;
        private RelayCommand _setPasswordCommand;
        private RelayCommand _manualCommand;
        private RelayCommand _aboutCommand;

        /// <summary>
        /// Created on first access of ConfigCards, together with the handler that subscribes to
        /// each card's close request.
        /// </summary>
        private ObservableCollection<ConfigCardViewModel> _configCardViewModels;
        private DelegateCommand _exitCommand;
        private DelegateCommand _closedCommand;
        private DelegateCommand _closingCommand;
        private DelegateCommand _cancelClosingCommand;

        /// <summary>
        /// Does no setup; the collection and commands are built lazily, and View must be assigned
        /// from outside afterwards.
        /// </summary>
        public MainWindowViewModel()
	    {
	    }

	    public ICommand CreateCardCommand
        {
            get
            {
                if (_createCardCommand == null)
                {
                    // Has no can-execute check, so a new card can be started even with no tabs
                    // open.
                    _createCardCommand = new RelayCommand(param => CreateNewConfigCard());
                }
                return _createCardCommand;
            }
        }

        public ICommand SaveFileCommand
        {
            get
            {
                if (_saveFileCommand == null)
                {
                    // Enabled only while the active card is dirty; Save As below needs only an
                    // active card.
                    _saveFileCommand = new RelayCommand(param => SaveConfigCardFile(), param => CanSaveViewModel());
                }
                return _saveFileCommand;
            }
        }
        public ICommand SaveFileAsCommand
        {
            get
            {
                if (_saveFileAsCommand == null)
                {
                    _saveFileAsCommand = new RelayCommand(param => SaveConfigCardFileAs(), param => CanSaveAsViewModel());
                }
                return _saveFileAsCommand;
            }
        }
        public ICommand ExportConfigCardForIntegratedCommand
        {
            get
            {
                if (_exportConfigCardForIntegratedCommand == null)
                {
                    // Gated by CanWriteViewModel, so it is enabled whenever any tab is active,
                    // whether or not that card has unsaved changes.
                    _exportConfigCardForIntegratedCommand = new RelayCommand(param => ExportConfigCardForIntegrated(), param => CanWriteViewModel());
                }
                return _exportConfigCardForIntegratedCommand;
            }
        }

        public ICommand SaveAllFilesCommand
        {
            get
            {
                if (_saveAllFilesCommand == null)
                {
                    // CanSaveAllViewModel asks for an active tab and at least one dirty card among
                    // all the open cards.
                    _saveAllFilesCommand = new RelayCommand(param => SaveAllConfigCardFiles(), param => CanSaveAllViewModel());
                }
                return _saveAllFilesCommand;
            }
        }

        public ICommand OpenFileCommand
        {
            get
            {
                if (_openFileCommand == null)
                {
                    _openFileCommand = new RelayCommand(param => OpenConfigCard());
                }
                return _openFileCommand;
            }
        }

        public ICommand ReadCardCommand
        {
            get
            {
                if (_readCardCommand == null)
                {
                    // Always enabled; reading creates a new tab, so no active card is needed.
                    _readCardCommand = new RelayCommand(param => ReadConfigCard());
                }
                return _readCardCommand;
            }
        }

        public ICommand WriteCardCommand
        {
            get
            {
                if (_writeCardCommand == null)
                {
                    // Writing to the card needs only an active tab; unsaved edits are written as
                    // they stand.
                    _writeCardCommand = new RelayCommand(param => WriteConfigCard(), param => CanWriteViewModel());
                }
                return _writeCardCommand;
            }
        }


        public ICommand EraseCardCommand
        {
            get
            {
                if (_eraseCardCommand == null)
                {
                    // Always enabled, and it does not depend on any open card; the confirmation
                    // prompt in EraseConfigCard is the only guard.
                    _eraseCardCommand = new RelayCommand(param => EraseConfigCard());
                }
                return _eraseCardCommand;
            }
        }

        public ICommand SelectReaderCommand
        {
            get
            {
                if (_selectReaderCommand == null)
                {
                    _selectReaderCommand = new RelayCommand(param => SelectReader());
                }
                return _selectReaderCommand;
            }
        }

        public ICommand SetPasswordCommand
        {
            get
            {
                if (_setPasswordCommand == null)
                {
                    // Enabled only when a tab is active, because the password is stored on that
                    // card.
                    _setPasswordCommand = new RelayCommand(param => SetPassword(), param => CanSetPassword());
                }
                return _setPasswordCommand;
            }
        }

        public ICommand ManualCommand
        {
            get
            {
                if (_manualCommand == null)
                {
                    // CanLaunchManual scans the program folder for PDF files every time WPF asks
                    // whether the command can run.
                    _manualCommand = new RelayCommand(param => Manual(), param => CanLaunchManual());
                }
                return _manualCommand;
            }
        }

        public ICommand AboutCommand
        {
            get
            {
                if (_aboutCommand == null)
                {
                    _aboutCommand = new RelayCommand(param => About());
                }
                return _aboutCommand;
            }
        }

        public ObservableCollection<ConfigCardViewModel> ConfigCards
        {
            get
            {
                // The CollectionChanged handler is attached only here, at creation, so cards added
                // later are always wired for RequestClose.
                if (this._configCardViewModels == null)
                {
                    this._configCardViewModels = new ObservableCollection<ConfigCardViewModel>();
                    this._configCardViewModels.CollectionChanged += this.OnConfigCardViewModelsChanged;
                }

                return this._configCardViewModels;
            }
        }

        /// <summary>
        /// Keeps exactly one RequestClose subscription per card in the collection: added cards are
        /// subscribed and removed cards are unsubscribed, so a closed card holds no link back to
        /// this view model.
        /// </summary>
        private void OnConfigCardViewModelsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (ConfigCardViewModel workspace in e.NewItems)
                    workspace.RequestClose += this.OnConfigCardViewModelRequestClose;
            }

            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                foreach (ConfigCardViewModel workspace in e.OldItems)
                    workspace.RequestClose -= this.OnConfigCardViewModelRequestClose;
            }

        }
        /// <summary>
        /// Runs when a card asks to close. It disposes the card first, then takes it out of
        /// ConfigCards, which also unhooks this handler, and finally removes its tab and refreshes
        /// the can-save and can-write flags.
        /// </summary>
        private void OnConfigCardViewModelRequestClose(object sender, EventArgs e)
        {
            ConfigCardViewModel configCardViewModel = sender as ConfigCardViewModel;

            if (configCardViewModel != null)
            {
                configCardViewModel.Dispose();
            }
            ConfigCards.Remove(configCardViewModel);

            RemoveTab(configCardViewModel);
        }

        /// <summary>
        /// Passing false does nothing. Otherwise it shows the type picker with this view model as
        /// its DataContext; the card itself is built in CreateConfigCardOnType from the chosen
        /// type.
        /// </summary>
        public void CreateNewConfigCard(bool askForType = true)
        {
            if (askForType)
            {
                var dlg = new SelectCardType();
                dlg.DataContext = this;
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Builds a blank card of the given type. It sets MainViewModel before adding the card to
        /// ConfigCards, so the card can refer back here from the moment it becomes visible.
        /// </summary>
        public void CreateConfigCardOnType(ConfigCard.configCardType configCardType)
        {
            ConfigCard configCard = ConfigCard.CreateConfigCard();
            configCard.ConfigCardType = configCardType;
            ConfigCardViewModel configCardViewModel = new ConfigCardViewModel(configCard);
            configCardViewModel.MainViewModel = this;
            this.ConfigCards.Add(configCardViewModel);

            AddTab(configCardViewModel);
        }

        /// <summary>
        /// Returns false with no message when the dialog is cancelled. It shows the failed-to-open
        /// message only when a file was chosen and OpenFile returned false.
        /// </summary>
        public bool OpenConfigCard()
        {
            var dlg = new OpenFileDialog();
            dlg.DefaultExt = "3ct";
            
            dlg.Filter = "3CT files (.3ct)|*.3ct";

            // Launch OpenFileDialog by calling ShowDialog method
            var result = dlg.ShowDialog();
            if (result == true)
            {
                if (!OpenFile(dlg.FileName))
                {
                    string message = string.Format(Properties.Resources.MainWindowViewModel_FailedToOpen, dlg.FileName);
                    CenteredMessageBox.Show(message, Properties.Resources.MainWindowViewModel_DisplayName);
                    return false;
                }
                return true;
            }
            return false;
         }

        /// <summary>
        /// Returns true either for a newly loaded card or when the same path is already open, in
        /// which case it only refocuses that tab. It returns false for a null name or when loading
        /// fails, and leaves the error message to the caller.
        /// </summary>
        public bool OpenFile(string fileName)
        {
            if (fileName == null)
            {
                return false;
            }
            //check to see if file is already loaded
            ICollectionView cvConfigCard = CollectionViewSource.GetDefaultView(ConfigCards);
            // The path match ignores case by upper-casing both sides, so C:\Cards\Lobby and
            // c:\cards\lobby count as the same file. Paths are compared as plain text, so two
            // different spellings of the same location are treated as different files.
            foreach (ConfigCardViewModel configCardViewModelExisting in cvConfigCard)
            {
                if (configCardViewModelExisting.FileName != null 
                    && configCardViewModelExisting.FileName.ToUpper() == fileName.ToUpper())
                {
                    //set this viewmodel as the open / focused one
                    View.CurrentViewModel = configCardViewModelExisting;
                    return true;
                }
            }


            // A null result means the file could not be parsed; nothing has been added yet, so
            // there is nothing to undo.
            var configCard = ConfigCard.LoadConfigCardFromFile(fileName);
            if (configCard == null)
            {
                return false;
            }
            var configCardViewModel = new ConfigCardViewModel(configCard);

            // A password prompt appears only when the file holds encrypted keys. Confirming stores
            // the password and decrypts the keys; cancelling calls SkipDecryptedKeys and the card
            // still opens, without those keys.
            if (configCard.HasEncryptedKeys)
            {
                var dlg = new EnterPasswordDialog();
                dlg.ConfigCardViewModel = configCardViewModel;
                dlg.Owner = Application.Current.MainWindow;
                var result = dlg.ShowDialog();
                if (result == true)
                {
                    configCard.Password = dlg.Password;
                    configCard.DecryptKeys();
                }
                else
                {
                    configCard.SkipDecryptedKeys();
                }
            }

            configCardViewModel.MainViewModel = this;
            this.ConfigCards.Add(configCardViewModel);

            // AddTab does nothing when View is null. After this line View.RecentFileListInsert is
            // called directly, so this path expects View to be set.
            AddTab(configCardViewModel);

            View.RecentFileListInsert(fileName);

            return true;
        }

        /// <summary>
        /// Write fills ErrorMessage in both outcomes, so the same text box is shown either way;
        /// only the icon changes, asterisk for success and exclamation for failure.
        /// </summary>
        private void WriteConfigCard()
        {
            var configCardViewModel = CurrentViewModel;
            if (configCardViewModel != null)
            {
                string ErrorMessage = null;
                bool result = configCardViewModel.Write(ref ErrorMessage);
                if (result == true)
                {
                    CenteredMessageBox.Show(ErrorMessage, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    CenteredMessageBox.Show(ErrorMessage, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Reads card files 1, 2 and 4 from the reader named in settings, and stops at the first
        /// failure with the reader's error and the file number. File 5 is then read on a
        /// best-effort basis. A new tab opens only if file 2 has content and the files parse into a
        /// card.
        /// </summary>
        public bool ReadConfigCard()
        {
            var smartCard = new SmartCard();
            byte[] crestronConnectCertificate = null;
            byte[] crestronConnectConfigFile = null;
            byte[] crestronConnectGPRSKeys = null;
            byte[] crestronConnectOSDPKeys = null;
            byte[] crestronConnectEncryptedOSDPKeys = null;

            string ErrorMessage = null;
            // File 1 is read first; if it fails, files 2 and 4 are never attempted.
            if (!smartCard.Read3CTFile(Properties.Settings.Default.ReaderName, 1, 0, 0, out crestronConnectCertificate, out ErrorMessage))
            {
                string message = string.Format("{0}\n{1}\nFile: {2}", Properties.Resources.MainWindowViewModel_ReadError, ErrorMessage, "0x01");
                CenteredMessageBox.Show(message, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            if (!smartCard.Read3CTFile(Properties.Settings.Default.ReaderName, 2, 0, 0, out crestronConnectConfigFile, out ErrorMessage))
            {
                string message = string.Format("{0}\n{1}\nFile: {2}", Properties.Resources.MainWindowViewModel_ReadError, ErrorMessage, "0x02");
                CenteredMessageBox.Show(message, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if (!smartCard.Read3CTFile(Properties.Settings.Default.ReaderName, 4, 0, 0, out crestronConnectOSDPKeys, out ErrorMessage))
            {
                string message = string.Format("{0}\n{1}\nFile: {2}", Properties.Resources.MainWindowViewModel_ReadError, ErrorMessage, "0x04");
                CenteredMessageBox.Show(message, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            // The result is ignored, so a failed read of file 5 leaves its buffer null. That null
            // is what triggers the no-keys-read notice further down.
            smartCard.Read3CTFile(Properties.Settings.Default.ReaderName, 5, 0, 0, out crestronConnectEncryptedOSDPKeys, out ErrorMessage);
            // A null buffer, or one whose first byte is zero, is treated as an empty card. In that
            // case the files already read are discarded and no tab is created.
            if (crestronConnectConfigFile == null || crestronConnectConfigFile[0] == 0)
            {
                // no configuration file present
                CenteredMessageBox.Show(Properties.Resources.MainWindowViewModel_ConfigCardEmpty, Properties.Resources.MainWindowViewModel_DisplayName);
                return false;
            }

            // All five buffers are passed by ref. The fourth one is never read from the card, so
            // it is always null here.
            var configCard = ConfigCard.LoadConfigCardFromCard(
                ref crestronConnectCertificate,
                ref crestronConnectConfigFile,
                ref crestronConnectGPRSKeys,
                ref crestronConnectOSDPKeys,
                ref crestronConnectEncryptedOSDPKeys);

            if (configCard != null)
            {
                var configCardViewModel = new ConfigCardViewModel(configCard);
                // If the card reports card keys or an OSDP key but file 5 could not be read, an
                // information notice is shown. The card still opens in that case.
                if (configCard.CardHasCardKeys || configCard.CardHasOSDPKey)
                {
                    if (crestronConnectEncryptedOSDPKeys == null)
                    {
                        CenteredMessageBox.Show(Properties.Resources.ConfigCardViewModel_CardReadNoKeysRead, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                configCardViewModel.MainViewModel = this;
                this.ConfigCards.Add(configCardViewModel);

                AddTab(configCardViewModel);
            }
            else
            {
                // Unlike the other messages, this one is a literal string rather than a resource,
                // and it has no caption.
                CenteredMessageBox.Show("Error parsing configuration from card");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only Yes erases. Cancel returns straight away, and No matches neither case, so it falls
        /// out of the switch and also does nothing.
        /// </summary>
        private void EraseConfigCard()
        {
            var result = CenteredMessageBox.Show(Properties.Resources.MainWindowViewModel_ReallyEraseCard, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            switch (result)
            {
                case MessageBoxResult.Cancel:
                    return;
                case MessageBoxResult.Yes:
                    {
                        Erase();
                        break;
                    }
            }
        }


        /// <summary>
        /// Saves the given card, or the active one when none is given. It returns false when
        /// validation fails, the file dialog is cancelled or the password prompt is cancelled.
        /// AskToSave relies on that false to stop closing. In every other case it returns true,
        /// including when nothing is dirty or no card is active. The result of Save only decides
        /// whether the recent-file list is updated.
        /// </summary>
        private bool SaveConfigCardFile(ConfigCardViewModel configCardViewModel= null)
        {
            if (configCardViewModel == null)
            {
                configCardViewModel = CurrentViewModel;
            }
            if (configCardViewModel != null)
            {
                if (!configCardViewModel.CanSave)
                {
                    CenteredMessageBox.Show(Properties.Resources.ConfigCardViewModel_CardSaveFailedValidationErrors, Properties.Resources.ConfigCardViewModel_DataValidation, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                // A card with no file name yet is handled like Save As: the dialog suggests the
                // card name, and the chosen path becomes the card's FileName before saving.
                if (String.IsNullOrEmpty(configCardViewModel.FileName))
                {
                    var dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.FileName = configCardViewModel.GetCardName();
                    dlg.DefaultExt = "3ct";
                    
                    dlg.Filter = "3CT files (.3ct)|*.3ct";

                    var result = dlg.ShowDialog();
                    if (result == true)
                    {
                        configCardViewModel.FileName = dlg.FileName;
                        // The on-save password prompt appears only for cards that have keys but no
                        // password. Leaving IncludePassword unchecked still saves, just without
                        // setting a password; only cancelling the dialog stops the save.
                        if (configCardViewModel.HasKeys && !configCardViewModel.HasPassword)
                        {
                            var dlgPw = new SetPasswordDialogOnSave();
                            dlgPw.Owner = Application.Current.MainWindow;
                            var pwResult = dlgPw.ShowDialog();
                            if (pwResult != true)
                            {
                                return false;
                            }
                            var doIncludePassword = dlgPw.IncludePassword.IsChecked;
                            if (doIncludePassword == true)
                            {
                                configCardViewModel.Password = dlgPw.Password;
                            }

                        }
                        if (configCardViewModel.Save())
                        {
                            View.RecentFileListInsert(dlg.FileName);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (configCardViewModel.IsDirty)
                {
                    if (configCardViewModel.HasKeys && !configCardViewModel.HasPassword)
                    {
                        var dlgPw = new SetPasswordDialogOnSave();
                        dlgPw.Owner = Application.Current.MainWindow;
                        
                        var pwResult = dlgPw.ShowDialog();
                        if (pwResult != true)
                        {
                            return false;
                        }
                        if (dlgPw.IncludePassword.IsChecked == true)
                        {
                            configCardViewModel.Password = dlgPw.Password;
                        }
                    }
                    if (configCardViewModel.Save())
                    {
                        View.RecentFileListInsert(configCardViewModel.FileName);
                    }
                }
            }
            return true;
        }



        /// <summary>
        /// Always asks for a new path, even if the card already has one. It writes through
        /// SaveAs(path) instead of setting FileName and calling Save. It applies the same
        /// validation and password rules as SaveConfigCardFile but returns nothing.
        /// </summary>
        private void SaveConfigCardFileAs()
        {
            var configCardViewModel = CurrentViewModel;
            if (configCardViewModel != null)
            {
                if (!configCardViewModel.CanSave)
                {
                    CenteredMessageBox.Show(Properties.Resources.ConfigCardViewModel_CardSaveFailedValidationErrors, Properties.Resources.ConfigCardViewModel_DataValidation, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                var dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.FileName = configCardViewModel.GetCardName();
                dlg.DefaultExt = "3ct";
                
                dlg.Filter = "3CT files (.3ct)|*.3ct";

                var result = dlg.ShowDialog();
                if (result == true)
                {
                    if (configCardViewModel.HasKeys && !configCardViewModel.HasPassword)
                    {
                        var dlgPw = new SetPasswordDialogOnSave();
                        dlgPw.Owner = Application.Current.MainWindow;

                        var pwResult = dlgPw.ShowDialog();
                        if (pwResult != true)
                        {
                            return;
                        }
                        if (dlgPw.IncludePassword.IsChecked == true)
                        {
                            configCardViewModel.Password = dlgPw.Password;
                        }
                    }

                    if (configCardViewModel.SaveAs(dlg.FileName))
                    {
                        View.RecentFileListInsert(dlg.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the active card in the integrated export format. This path has no opt-out for the
        /// password: if the card has none, the user must enter one, and cancelling that prompt
        /// aborts the export after a path was already chosen.
        /// </summary>
        private void ExportConfigCardForIntegrated()
        {
            var configCardViewModel = CurrentViewModel;
            if (!configCardViewModel.CanSave)
            {
                CenteredMessageBox.Show(
                    Properties.Resources.ConfigCardViewModel_CardSaveFailedValidationErrors, 
                    Properties.Resources.ConfigCardViewModel_DataValidation, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            
            var dlg = new Microsoft.Win32.SaveFileDialog();
            // Replace swaps every occurrence of the native extension text in the suggested name
            // for the export extension. A name that does not contain that text is offered
            // unchanged.
            dlg.FileName = configCardViewModel.GetCardName().Replace(".3ct", ".ccct");
            dlg.DefaultExt = "ccct";

            dlg.Filter = "CCCT files (.ccct)|*.ccct";

            var result = dlg.ShowDialog();

            if (result == true)
            {
                if (!configCardViewModel.HasPassword)
                {
                    var pwDlg = new EnterPasswordIntegratedDialog();
                    pwDlg.Owner = Application.Current.MainWindow;
                    var pwResult = pwDlg.ShowDialog();
                    if (pwResult == true)
                    {
                        configCardViewModel.Password = pwDlg.Password;
                    }
                    else
                    {
                        return;
                    }
                }

                string ErrorMessage = null;
                // Validation already passed above, so ErrorMessage here reports only export
                // failures and is shown only when the export returns false.
                if (!configCardViewModel.ExportForIntegrated(
                    dlg.FileName, 
                    ref ErrorMessage))
                {
                    CenteredMessageBox.Show(ErrorMessage, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Calls Save directly on each card in the default view's order, so no validation, file
        /// dialog or password prompt runs. At the first failure it focuses that card and stops,
        /// leaving later cards unsaved. Every card that saved, clean ones included, is pushed onto
        /// the recent-file list.
        /// </summary>
        private void SaveAllConfigCardFiles()
        {
            ICollectionView cvConfigCard = CollectionViewSource.GetDefaultView(ConfigCards);
            foreach (ConfigCardViewModel configCardViewModel in cvConfigCard)
            {
                if (configCardViewModel.Save() == false)
                {
                    CurrentViewModel = configCardViewModel;
                    break;
                }
                View.RecentFileListInsert(configCardViewModel.FileName);
            }
        }

        /// <summary>
        /// Reached only from EraseConfigCard after Yes. The reader's ErrorMessage is not shown;
        /// every failure shows the same generic erase-failed text.
        /// </summary>
        private void Erase()
        {
            string ErrorMessage = null;
            var smartCard = new SmartCard();
            // Erases files 1 to 5 in order by writing null with the final flag set, and stops at
            // the first failure with the erase-failed message. The success message appears only
            // when all five writes succeed.
            if (!smartCard.Write3CTFile(Properties.Settings.Default.ReaderName, 1, 0, null, out ErrorMessage, true))
            {
                CenteredMessageBox.Show(Properties.Resources.MainWindowViewModel_EraseFailed, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (!smartCard.Write3CTFile(Properties.Settings.Default.ReaderName, 2, 0, null, out ErrorMessage, true))
            {
                CenteredMessageBox.Show(Properties.Resources.MainWindowViewModel_EraseFailed, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (!smartCard.Write3CTFile(Properties.Settings.Default.ReaderName, 3, 0, null, out ErrorMessage, true))
            {
                CenteredMessageBox.Show(Properties.Resources.MainWindowViewModel_EraseFailed, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (!smartCard.Write3CTFile(Properties.Settings.Default.ReaderName, 4, 0, null, out ErrorMessage, true))
            {
                CenteredMessageBox.Show(Properties.Resources.MainWindowViewModel_EraseFailed, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (!smartCard.Write3CTFile(Properties.Settings.Default.ReaderName, 5, 0, null, out ErrorMessage, true))
            {
                CenteredMessageBox.Show(Properties.Resources.MainWindowViewModel_EraseFailed, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            CenteredMessageBox.Show(Properties.Resources.MainWindowViewModel_CardErased, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Read, write and erase each look up Properties.Settings.Default.ReaderName at the moment
        /// they run, so a reader change takes effect on the next card operation without a restart.
        /// </summary>
        private void SelectReader()
        {
            var dlg = new SelectReaderDialog();
            dlg.Owner = Application.Current.MainWindow;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Replaces the active card's password only when the dialog is confirmed; cancelling leaves
        /// the existing password as it was.
        /// </summary>
        private void SetPassword()
        {
            var configCardViewModel = CurrentViewModel;
            if (configCardViewModel != null)
            {
                var dlg = new SetPasswordDialog();
                dlg.Owner = Application.Current.MainWindow;
                var result = dlg.ShowDialog();
                if (result == true)
                {
                    configCardViewModel.Password = dlg.Password;
                }
            }
        }


        public bool CanSetPassword()
        {
            return CurrentViewModel != null;
        }

        /// <summary>
        /// Opens every PDF in the executable's folder with its default handler. CanLaunchManual
        /// keeps the command enabled only when exactly one is present, so in practice one file
        /// opens.
        /// </summary>
        private void Manual()
        {
            // as no accessible macro support, make sure Manual [PDF] is the only PDF.
            DirectoryInfo di_path = Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string path = di_path.ToString();
            string[] filesInDirectory = Directory.GetFiles(path, "*.pdf");
            foreach (var file in filesInDirectory)
            {
                Process.Start(file);
            }
        }

        /// <summary>
        /// The assembly folder is scanned on every query. With zero PDFs or with two or more the
        /// command is disabled; only a count of exactly one enables it.
        /// </summary>
        public bool CanLaunchManual()
        {
            // as no accessible macro support, make sure Manual [PDF] is the only PDF.
            DirectoryInfo di_path = Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string path = di_path.ToString();
            string[] filesInDirectory = Directory.GetFiles(path, "*.pdf");
            if (filesInDirectory.Length == 1)
            {
                return true;
            }
            // no manual or more then 1
            return false;
        }

        private void About()
        {
            // Shown with no Owner set, unlike most other dialogs here, which are owned by the main
            // window.
            var dlg = new AboutDialog();
            dlg.ShowDialog();
        }


         public ICommand ExitCommand
        {
            get
            {
                if (_exitCommand == null)
                {
                    _exitCommand = new DelegateCommand(Exit);
                }

                return _exitCommand;
            }
        }

        void Exit()
        {
             // Closing the main window goes through the window's own close sequence, the same one
             // the window close button uses.
             Application.Current.MainWindow.Close();
        }

        public ICommand ClosedCommand
        {
            get
            {
                if (_closedCommand == null)
                {
                    _closedCommand = new DelegateCommand(Closed);
                }

                return _closedCommand;

            }
        }

        void Closed()
        {
        }

        public ICommand ClosingCommand
        {
            get
            {
                // The save prompts live in CanExecuteClosing rather than in the execute method.
                // Each time this command's CanExecute is evaluated, it may show one save prompt
                // per dirty card.
                return _closingCommand ?? (_closingCommand = new DelegateCommand(ExecuteClosing, CanExecuteClosing));
            }
        }

        void ExecuteClosing()
        {
        }

        /// <summary>
        /// Asks about each open card in collection order and stops at the first Cancel or failed
        /// save, returning false; cards after that one are not asked. Cards saved before the stop
        /// stay saved. With no collection yet, or with every card clean, it returns true at once.
        /// </summary>
        bool CanExecuteClosing()
        {
            if (_configCardViewModels != null)
            {
                foreach (var configCardViewModel in _configCardViewModels)
                {
                    if (!AskToSave(configCardViewModel))
                    {
                        // User does not want to close
                        return false;
                    } 
                }
            }
            return true;
        }

        public ICommand CancelClosingCommand
        {
            get
            {
                return _cancelClosingCommand ?? (_cancelClosingCommand = new DelegateCommand(CancelClosing));
            }
        }

        void CancelClosing()
        {

        }

        /// <summary>
        /// Set from outside. CurrentViewModel, AddTab and RemoveTab tolerate a null View, but
        /// OpenFile and the save paths call View directly.
        /// </summary>
        public IMainWindowView View
        {
            get;
            set;
        }

        /// <summary>
        /// These Can… methods back the commands, while the matching Can…CurrentViewModel properties
        /// below hold the same logic for data binding. A change to one rule must be copied to its
        /// twin.
        /// </summary>
        public bool CanSaveViewModel()
        {
            if (CurrentViewModel != null && CurrentViewModel.IsDirty)
            {
                return true;
            }
            return false;
        }
        public bool CanSaveAsViewModel()
        {
            if (CurrentViewModel != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns false whenever no tab is active, even if some open card is dirty; otherwise one
        /// dirty card among all of them is enough.
        /// </summary>
        public bool CanSaveAllViewModel()
        {
            if (CurrentViewModel == null)
            {
                return false;
            }

            ICollectionView cvConfigCard = CollectionViewSource.GetDefaultView(ConfigCards);
            foreach (ConfigCardViewModel configCardViewModel in cvConfigCard)
            {
                if (configCardViewModel.IsDirty)
                {
                    return true;
                }
            }
            return false;
        }
        public bool CanWriteViewModel()
        {
            if (CurrentViewModel != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// These properties are refreshed only when SelectedIndex changes or a tab is added or
        /// removed. An edit that makes the active card dirty does not raise them from here.
        /// </summary>
        public bool CanSaveCurrentViewModel
        {
            get
            {
                if (CurrentViewModel != null && CurrentViewModel.IsDirty)
                {
                    return true;
                }
                return false;
            }
        }
        public bool CanSaveAsCurrentViewModel
        {
            get
            {
                if (CurrentViewModel != null)
                {
                    return true;
                }
                return false;
            }
        }
        public bool CanSaveAllViewModels
        {
            get
            {
                if (CurrentViewModel == null)
                {
                    return false;
                }

                ICollectionView cvConfigCard = CollectionViewSource.GetDefaultView(ConfigCards);
                foreach (ConfigCardViewModel configCardViewModel in cvConfigCard)
                {
                    if (configCardViewModel.IsDirty)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public bool CanWriteCurrentViewModel
        {
            get
            {
                if (CurrentViewModel != null)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Every change to the index re-raises all four binding flags. That is how the bound menu
        /// state follows tab switches, since the flags themselves depend on View.CurrentViewModel.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                OnPropertyChanged("CanSaveCurrentViewModel");
                OnPropertyChanged("CanSaveAsCurrentViewModel");
                OnPropertyChanged("CanSaveAllViewModels");
                OnPropertyChanged("CanWriteCurrentViewModel"); 
            }
        }

        /// <summary>
        /// With no View, the card stays in ConfigCards but gets no tab, and the flags are not
        /// refreshed.
        /// </summary>
        private void AddTab(ConfigCardViewModel configCardViewModel)
        {
            if (View != null)
            {
                View.AddTab(configCardViewModel);
                OnPropertyChanged("CanSaveCurrentViewModel");
                OnPropertyChanged("CanSaveAsCurrentViewModel");
                OnPropertyChanged("CanSaveAllViewModels");
                OnPropertyChanged("CanWriteCurrentViewModel");
            }
        }
        /// <summary>
        /// Raises the same four flags as AddTab after the tab is removed, so the menu state
        /// reflects the new active card, or the lack of one.
        /// </summary>
        private void RemoveTab(ConfigCardViewModel configCardViewModel)
        {
            if (View != null)
            {
                View.RemoveTab(configCardViewModel);
                OnPropertyChanged("CanSaveCurrentViewModel");
                OnPropertyChanged("CanSaveAsCurrentViewModel");
                OnPropertyChanged("CanSaveAllViewModels");
                OnPropertyChanged("CanWriteCurrentViewModel");
            }
        }

        /// <summary>
        /// Stores nothing itself; the active card is whatever the View reports, and it is null when
        /// no View is set. Assigning it switches the View's focused tab.
        /// </summary>
        ConfigCardViewModel CurrentViewModel
        {
            get
            {
                if (View != null)
                {
                    return View.CurrentViewModel;
                }
                return null;
            }
            set
            {
                if (View != null)
                {
                    View.CurrentViewModel = value;
                }
            }
        }
 
        /// <summary>
        /// Returns true when the card is clean, when the user answers No, or when the user answers
        /// Yes and SaveConfigCardFile succeeds. It returns false on Cancel, or after Yes if
        /// validation fails or a save dialog is cancelled. For example, Yes on a never-saved card
        /// followed by cancelling the file dialog gives false.
        /// </summary>
        public bool AskToSave(ConfigCardViewModel configCardViewModel)
        {
            if (configCardViewModel.IsDirty)
            {
                string info = string.Format(Properties.Resources.ConfigCardViewModel_SaveChanges, configCardViewModel.GetCardName());
                var result = CenteredMessageBox.Show(info, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                switch (result)
                {
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        {
                            if (!SaveConfigCardFile(configCardViewModel))
                            {
                                return false;
                            }
                            break;
                        }
                }
            }
            return true;
        }
    }
}
