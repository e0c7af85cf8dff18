/*
 * Code-behind for a tabbed card configuration view. Closing a tab clears the matching card-type
 * flag on the view model and moves the selection to the profiles tab. While the view is loaded, it
 * listens to the tab collection's CurrentChanging event and vetoes a tab switch when the view
 * model reports invalid data. It also filters typed text to hex or decimal digits and shows a
 * profile information message.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using CCCT.ViewModel;
using CCCT.Properties;
using System.ComponentModel;
using System;
using System.Globalization;

namespace CCCT.View
{
    /// <summary>
    /// Interaction logic for ConfigCardView.xaml
    /// </summary>
    public partial class ConfigCardView
    {
        private CurrentChangingEventHandler _currentChangingEventHandler;

        public ConfigCardView()
        {
            InitializeComponent();

            // Handles CloseTabEvent for tabs inside this view, and OriginalSource identifies which
            // tab raised it.
            AddHandler(CloseableTabItem.CloseTabEvent, new RoutedEventHandler(CloseTab));
        }

        void CloseTab(object source, RoutedEventArgs args)
        {
            var tabControl = ConfigTab;
            var tabItem = (TabItem)args.OriginalSource;

            // A tab matching none of the five branches leaves every flag unchanged, but selection
            // still returns to tabCardProfiles.
            if (tabItem == tabClassic)
            {
                ((ConfigCardViewModel)tabItem.DataContext).Classic = false;
            }
            else if (tabItem == tabPlusSL1)
            {
                ((ConfigCardViewModel)tabItem.DataContext).PlusSL1 = false;
            }
            else // tabPlusSL2
            if (tabPlusSL2 == tabItem)
            {
                ((ConfigCardViewModel)tabItem.DataContext).PlusSL2 = false;
            }
            else // tabPlusSL3
            if (tabPlusSL3 == tabItem)
            {
                ((ConfigCardViewModel)tabItem.DataContext).PlusSL3 = false;
            }
            else
            if (tabDesFire == tabItem)
            {
                ((ConfigCardViewModel)tabItem.DataContext).DesFire = false;
            }

            // get back focus, as the closed tab could have been the selected one
            tabControl.SelectedItem = tabCardProfiles;
        }

        private void OnPreviewTextInputHex(object sender, TextCompositionEventArgs e)
        {
            int i;

            // Setting Handled to true discards the typed text, so "F" passes while "g" is blocked.
            e.Handled = !Int32.TryParse(e.Text, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out i);
        }

        private void OnPreviewTextInputNumber(object sender, TextCompositionEventArgs e)
        {
            int i;

            // For a single typed character, only a digit parses, so "-" or "." typed alone is
            // blocked.
            e.Handled = !Int32.TryParse(e.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out i);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The delegate is stored so Unloaded can detach the same subscription.
            _currentChangingEventHandler = new CurrentChangingEventHandler(Items_CurrentChanging);
            ConfigTab.Items.CurrentChanging += _currentChangingEventHandler;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ConfigTab.Items.CurrentChanging -= _currentChangingEventHandler;
        }

        private void Items_CurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            // Only cancellable changes can be vetoed; other changes go ahead even when the data is
            // invalid.
            if (e.IsCancelable)
            {
                if (!((ConfigCardViewModel)DataContext).IsValid())
                {
                    // The current tab is captured before cancelling, and SelectedItem is set back
                    // to it so the visible tab matches the unchanged current item.
                    var currentItem = ((ICollectionView)sender).CurrentItem;
                    e.Cancel = true;
                    CenteredMessageBox.Show(Properties.Resources.ConfigCardViewModel_ChangeTabValidationErrors, Properties.Resources.ConfigCardViewModel_DataValidation);
                    ConfigTab.SelectedItem = currentItem;
                }
            }
        }

        private void OnClickKeyInformation(object sender, RoutedEventArgs e)
        {
            CenteredMessageBox.Show(
                Properties.Resources.ConfigCardViewModel_ProfileInformation, 
                Properties.Resources.MainWindowViewModel_DisplayName, 
                MessageBoxButton.OK, 
                MessageBoxImage.Information);
        }
    }
}
