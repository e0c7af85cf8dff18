using System.Windows;

namespace CCCT.Dialogs
{
    /// <summary>
    /// Asks for the password of an export for the integrated system, typed twice.
    /// </summary>
    public partial class EnterPasswordIntegratedDialog : Window
    {
        public EnterPasswordIntegratedDialog()
        {
            InitializeComponent();
        }

        public string Password { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (SetPasswordDialog.CheckPasswords(PasswordEntry, PasswordConfirm))
            {
                Password = PasswordEntry.Password;
                DialogResult = true;
            }
        }
    }
}
