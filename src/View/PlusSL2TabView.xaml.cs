/*
 * PlusSL2TabView's code-behind holds input filters that keep hex and numeric text boxes to
 * integer-parsable text, plus the handler that shows the key information message.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Windows;

namespace CCCT.View
{
    /// <summary>
    /// Interaction logic for PlusSL2TabView.xaml
    /// </summary>
    public partial class PlusSL2TabView : UserControl
    {
        public PlusSL2TabView()
        {
            InitializeComponent();
        }

        private void OnPreviewTextInputHex(object sender, TextCompositionEventArgs e)
        {
            int result;
            // The character is blocked when it does not parse as hex. For example, 'c' passes and
            // 'x' is rejected.
            e.Handled = !int.TryParse(e.Text, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out result);
        }

        private void OnPreviewTextInputNumber(object sender, TextCompositionEventArgs e)
        {
            int result;
            // With NumberStyles.Number a lone '-', ',' or space has no digits, so for one
            // character only 0 to 9 get through.
            e.Handled = !int.TryParse(e.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out result);
        }

        private void OnClickKeyInformation(object sender, RoutedEventArgs e)
        {
            // Shows the resource text about key information, titled with the main window's display
            // name.
            CenteredMessageBox.Show(Properties.Resources.ConfigCardViewModel_IncludeKeyInformation, Properties.Resources.MainWindowViewModel_DisplayName,
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
