/*
 * The Start tab lets the user create a card of one of three types, open a card file or read a
 * card, and each of these is passed on to the MainWindowViewModel found in DataContext. It also
 * lists up to ten recently used files in check box slots. Each time the control loads, it copies
 * the recent file list from App.MainView into the slots and hides the unused ones. Clicking a slot
 * opens that file through the view model by its position in the same list.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Windows;
using System.IO;
using System.Collections.Generic;
using System;

namespace CCCT.View
{
    /// <summary>
    /// Interaction logic for StartTabView.xaml
    /// </summary>
    public partial class StartTabView : UserControl
    {
        /// <summary>
        /// This field is assigned only in UserControl_Loaded and outside design mode. LaunchRecent
        /// reads it, so clicking a slot relies on a load having run first. Index 0 belongs to
        /// Recent1.
        /// </summary>
        private List<string> _recentFiles;

        public StartTabView()
        {
            InitializeComponent();
        }


        private void OnPreviewTextInputHex(object sender, TextCompositionEventArgs e)
        {
            int result;
            e.Handled = !int.TryParse(e.Text, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out result);
        }

        private void OnPreviewTextInputNumber(object sender, TextCompositionEventArgs e)
        {
            int result;
            e.Handled = !int.TryParse(e.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out result);
        }

        /// <summary>
        /// Turns the clicked check box into its 1-based slot number. A sender that is none of the
        /// ten slots does nothing.
        /// </summary>
        private void RecentClick(object sender, RoutedEventArgs e)
        {
            if (sender.Equals(Recent1)) { LaunchRecent(1); return; }
            if (sender.Equals(Recent2)) { LaunchRecent(2); return; }
            if (sender.Equals(Recent3)) { LaunchRecent(3); return; }
            if (sender.Equals(Recent4)) { LaunchRecent(4); return; }
            if (sender.Equals(Recent5)) { LaunchRecent(5); return; }
            if (sender.Equals(Recent6)) { LaunchRecent(6); return; }
            if (sender.Equals(Recent7)) { LaunchRecent(7); return; }
            if (sender.Equals(Recent8)) { LaunchRecent(8); return; }
            if (sender.Equals(Recent9)) { LaunchRecent(9); return; }
            if (sender.Equals(Recent10)) { LaunchRecent(10); return; }
        }

        private void LaunchRecent(int i)
        {
            // A slot beyond the end of the list opens nothing; with 3 files, slot 4 returns here.
            // Slot 1 reads index 0.
            if (i > _recentFiles.Count) return;
            string filepath = _recentFiles[i - 1];
            // The view model opens the file from its full path.
            ViewModel.MainWindowViewModel viewModel = DataContext as ViewModel.MainWindowViewModel;
            viewModel.OpenFile(filepath);
        }

        /// <summary>
        /// Returns the check box for 1-based slot i. Any number outside 1 to 10 falls back to
        /// Recent10.
        /// </summary>
        private CheckBox GetCheckBox(int i)
        {
            switch (i)
            {
                case 1: return Recent1;
                case 2: return Recent2;
                case 3: return Recent3;
                case 4: return Recent4;
                case 5: return Recent5;
                case 6: return Recent6;
                case 7: return Recent7;
                case 8: return Recent8;
                case 9: return Recent9;
                case 10: return Recent10;
                default: return Recent10;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer the slots are not filled, so the recent file list is not read there.
            bool designTime = System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject());

            if (!designTime)
            {
                // This runs on every Loaded, so the slots show the list as it stands each time the
                // control loads.
                _recentFiles = App.MainView.RecentFileList.RecentFiles;
                int i = 0;
                for (; i < _recentFiles.Count; ++i)
                {
                    // The slot shows only the file name, and the full path goes into the tooltip.
                    // For example, a path ending in cards\door.xml shows door.xml.
                    string filename = Path.GetFileName(_recentFiles[i]);
                    CheckBox cb = GetCheckBox(i + 1);
                    cb.Content = filename;
                    cb.ToolTip = _recentFiles[i];
                    // A slot hidden on an earlier visit shows again once it holds a file.
                    cb.Visibility = Visibility.Visible;
                }
                // i carries on from the first loop, so the slots after the last file are hidden;
                // with 3 files that is slots 4 to 10. Hidden keeps their layout space.
                for (; i < 10; ++i)
                {
                    CheckBox cb = GetCheckBox(i + 1);
                    cb.Visibility = Visibility.Hidden;
                }
                // With no recent files the whole Recent element collapses and takes up no space.
                Recent.Visibility = _recentFiles.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void Standard_Click(object sender, RoutedEventArgs e)
        {
            // Each create button hands its card type to the view model, which builds the card.
            // This one uses AddressAndConfig.
            CCCT.ViewModel.MainWindowViewModel viewModel = DataContext as CCCT.ViewModel.MainWindowViewModel;
            viewModel.CreateConfigCardOnType(Model.ConfigCard.configCardType.AddressAndConfig);
        }

        private void AddressOnly_Click(object sender, RoutedEventArgs e)
        {
            CCCT.ViewModel.MainWindowViewModel viewModel = DataContext as CCCT.ViewModel.MainWindowViewModel;
            viewModel.CreateConfigCardOnType(Model.ConfigCard.configCardType.AddressOnly);
        }

        private void FactoryReset_Click(object sender, RoutedEventArgs e)
        {
            CCCT.ViewModel.MainWindowViewModel viewModel = DataContext as CCCT.ViewModel.MainWindowViewModel;
            viewModel.CreateConfigCardOnType(Model.ConfigCard.configCardType.FactoryReset);
        }

        /// <summary>
        /// Choosing and opening the file is left entirely to the view model.
        /// </summary>
        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            CCCT.ViewModel.MainWindowViewModel viewModel = DataContext as CCCT.ViewModel.MainWindowViewModel;
            viewModel.OpenConfigCard();
        }

        private void ReadCard_Click(object sender, RoutedEventArgs e)
        {
            // Reading a card is carried out by the view model.
            CCCT.ViewModel.MainWindowViewModel viewModel = DataContext as CCCT.ViewModel.MainWindowViewModel;
            viewModel.ReadConfigCard();
        }
    }
}
