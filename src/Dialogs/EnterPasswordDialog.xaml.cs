using System.Windows;
using CCCT.ViewModel;

namespace CCCT.Dialogs
{
    /// <summary>
    /// Asks for the password of a card file with encrypted keys; only the right one closes it with
    /// OK.
    /// </summary>
    public partial class EnterPasswordDialog : Window
    {
        public EnterPasswordDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The card being opened, which checks the password.
        /// </summary>
        public ConfigCardViewModel ConfigCardViewModel { get; set; }

        public string Password { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (!ConfigCardViewModel.VerifyEnteredPassword(PasswordEntry.Password))
            {
                CenteredMessageBox.Show(Properties.Resources.ConfigCardViewModel_PasswordError, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            Password = PasswordEntry.Password;
            DialogResult = true;
        }
    }
}
