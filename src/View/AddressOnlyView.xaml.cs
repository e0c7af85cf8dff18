/*
 * Filters typed text in this view: each preview handler lets input through only when it parses as
 * a hexadecimal or decimal integer, and swallows it otherwise.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace CCCT.View
{
	/// <summary>
	/// Interaction logic for AddressOnlyView.xaml
	/// </summary>
	public partial class AddressOnlyView : UserControl
	{
		public AddressOnlyView()
		{
			InitializeComponent();
		}

		private void OnPreviewTextInputHex(object sender, TextCompositionEventArgs e)
		{
			int value;
			// Setting Handled to true keeps the text out of the control; "f" parses as 15 and
			// passes, while "g" fails and is dropped.
			e.Handled = !int.TryParse(e.Text, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out value);
		}

		private void OnPreviewTextInputNumber(object sender, TextCompositionEventArgs e)
		{
			int value;
			e.Handled = !int.TryParse(e.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
		}
	}
}
