using System.Windows;
using System.Windows.Controls;

namespace CCCT.Dialogs
{
    /// <summary>
    /// Asks for a new password, typed twice.
    /// </summary>
    public partial class SetPasswordDialog : Window
    {
        public SetPasswordDialog()
        {
            InitializeComponent();
        }

        public string Password { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (CheckPasswords(PasswordEntry, PasswordConfirm))
            {
                Password = PasswordEntry.Password;
                DialogResult = true;
            }
        }

        /// <summary>
        /// A password must not be empty and its confirmation must match; otherwise the reason is
        /// shown and false returned, so the dialog stays open.
        /// </summary>
        internal static bool CheckPasswords(PasswordBox password, PasswordBox confirmation)
        {
            string error = null;
            if (string.IsNullOrEmpty(password.Password))
            {
                error = Properties.Resources.ConfigCardViewModel_PasswordMandatory;
            }
            else if (password.Password != confirmation.Password)
            {
                error = Properties.Resources.ConfigCardViewModel_PasswordDontMatch;
            }
            if (error != null)
            {
                CenteredMessageBox.Show(error, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }
    }
}
