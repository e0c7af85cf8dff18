/*
 * A window that lets the user pick one of four configuration card types. Each button handler takes
 * the MainWindowViewModel from the window's DataContext and asks it to create a card of the
 * matching ConfigCard.configCardType. It then sets DialogResult to true and closes. The caller
 * must set a MainWindowViewModel as DataContext before any button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using CCCT.Model;
using CCCT.ViewModel;
using Microsoft.Win32;
using ListViewItem = System.Windows.Controls.ListViewItem;


namespace CCCT.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectCardType.xaml
    /// </summary>
    public partial class SelectCardType : Window
    {
        public SelectCardType()
        {
            InitializeComponent();
            // Owning the dialog by the main window keeps it above that window and minimizes it
            // along with it.
            this.Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// The Standard button maps to AddressAndConfig. The other three handlers repeat these
        /// steps with their own type.
        /// </summary>
        private void Standard_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel vm = DataContext as MainWindowViewModel;
            vm.CreateConfigCardOnType(ConfigCard.configCardType.AddressAndConfig);
            // Setting DialogResult makes ShowDialog return true to the caller, signalling that a
            // card was created.
            DialogResult = true;
            this.Close();
        }

        private void AddressOnly_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel vm = DataContext as MainWindowViewModel;
            vm.CreateConfigCardOnType(ConfigCard.configCardType.AddressOnly);
            DialogResult = true;
            this.Close();
        }

        private void FactoryReset_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel vm = DataContext as MainWindowViewModel;
            vm.CreateConfigCardOnType(ConfigCard.configCardType.FactoryReset);
            DialogResult = true;
            this.Close();
        }

        private void SetSystem_Click(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel vm = DataContext as MainWindowViewModel;
            vm.CreateConfigCardOnType(ConfigCard.configCardType.SetSystem);
            DialogResult = true;
            this.Close();
        }
    }
}
