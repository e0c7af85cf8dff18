using System.Windows;

namespace CCCT.Dialogs
{
    /// <summary>
    /// Asked on saving a card with keys and no password: with IncludePassword ticked the keys are
    /// saved encrypted under the password typed here, else the card is saved without them.
    /// </summary>
    public partial class SetPasswordDialogOnSave : Window
    {
        public SetPasswordDialogOnSave()
        {
            InitializeComponent();
        }

        public string Password { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (IncludePassword.IsChecked == true)
            {
                if (!SetPasswordDialog.CheckPasswords(PasswordEntry, PasswordConfirm))
                {
                    return;
                }
                Password = PasswordEntry.Password;
            }
            DialogResult = true;
        }
    }
}
