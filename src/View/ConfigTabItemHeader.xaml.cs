using System.Windows.Controls;

namespace CCCT.View
{
	/// <summary>
	/// Interaction logic for ConfigTabItem.xaml
	/// </summary>
	public partial class ConfigTabItemHeader : UserControl
	{
		/// <summary>
		/// Header content for a configuration tab. It holds no logic of its own.
		/// </summary>
		public ConfigTabItemHeader()
		{
			InitializeComponent();
		}
	}
}
