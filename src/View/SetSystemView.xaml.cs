/*
 * Restricts typed text in this view to hexadecimal or decimal integers, swallowing any input that
 * does not parse.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace CCCT.View
{
	/// <summary>
	/// Interaction logic for SetSystemView.xaml
	/// </summary>
	public partial class SetSystemView : UserControl
	{
		public SetSystemView()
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
			// A typed "5" parses and passes; a letter such as "x" fails, so Handled becomes true
			// and the letter is dropped.
			e.Handled = !int.TryParse(e.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
		}
	}
}
