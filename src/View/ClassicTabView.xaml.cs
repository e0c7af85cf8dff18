/*
 * Limits typed text to hexadecimal or decimal integers through preview handlers that swallow
 * anything that does not parse. A click handler shows a fixed information message from the
 * resources.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CCCT.View
{
	/// <summary>
	/// Interaction logic for ClassicTabView.xaml
	/// </summary>
	public partial class ClassicTabView : UserControl
	{
		public ClassicTabView()
		{
			InitializeComponent();
		}

		private void OnPreviewTextInputHex(object sender, TextCompositionEventArgs e)
		{
			int value;
			e.Handled = !int.TryParse(e.Text, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out value);
		}

		private void OnPreviewTextInputNumber(object sender, TextCompositionEventArgs e)
		{
			int value;
			// Only the newly typed text is parsed, not the field's whole content, so a single
			// digit passes while a lone sign or separator has no digits and is refused.
			e.Handled = !int.TryParse(e.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
		}

		private void OnClickKeyInformation(object sender, RoutedEventArgs e)
		{
			// Both the message and the title are resource strings, so the wording follows the
			// localized resources.
			CenteredMessageBox.Show(Properties.Resources.ConfigCardViewModel_IncludeKeyInformation, Properties.Resources.MainWindowViewModel_DisplayName, MessageBoxButton.OK, MessageBoxImage.Information);
		}
	}
}
