/*
 * Filters typed text in this view through three preview handlers, for hexadecimal, signed decimal
 * and unsigned decimal integers. Text that fails to parse is marked handled and never reaches the
 * control.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace CCCT.View
{
	/// <summary>
	/// Interaction logic for BehaviourTabView.xaml
	/// </summary>
	public partial class BehaviourTabView : UserControl
	{
		public BehaviourTabView()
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
			e.Handled = !int.TryParse(e.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
		}

		private void OnPreviewTextInputUNumber(object sender, TextCompositionEventArgs e)
		{
			uint value;
			// Unlike the int check, text such as "-5" fails here because uint cannot hold a
			// negative value.
			e.Handled = !uint.TryParse(e.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
		}
	}
}
