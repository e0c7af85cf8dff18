using System.Windows.Controls;

namespace CCCT.View
{
	/// <summary>
	/// Interaction logic for CardTypeTabView.xaml
	/// </summary>
	public partial class CardTypeTabView : UserControl
	{
		/// <summary>
		/// Card type tab. Its behaviour comes entirely from XAML and bindings.
		/// </summary>
		public CardTypeTabView()
		{
			InitializeComponent();
		}
	}
}
