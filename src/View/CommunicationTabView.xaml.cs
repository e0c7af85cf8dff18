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
	/// Interaction logic for CommunicationTabView.xaml
	/// </summary>
	public partial class CommunicationTabView : UserControl
	{
		public CommunicationTabView()
		{
			InitializeComponent();
		}

		private void OnPreviewTextInputHex(object sender, TextCompositionEventArgs e)
		{
			int value;
			// HexNumber accepts both letter cases, so "A" and "a" each parse as 10 and pass.
			e.Handled = !int.TryParse(e.Text, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out value);
		}

		private void OnPreviewTextInputNumber(object sender, TextCompositionEventArgs e)
		{
			int value;
			e.Handled = !int.TryParse(e.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
		}
	}
}
