/*
 * Fills the About window's text blocks from attributes of the running assembly as it is built.
 */
using System.Reflection;
using System.Windows;

namespace CCCT.Dialogs
{
    /// <summary>
    /// Shows the program's title, description, version and copyright from its assembly attributes.
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
            // Owned by the main window, the dialog stays above it.
            Owner = Application.Current.MainWindow;

            Assembly assembly = Assembly.GetExecutingAssembly();
            // Each attribute must be present on the assembly, or the property read throws; the
            // version comes from the assembly name instead.
            ProductTitle.Text = assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
            Description.Text = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>().Description;
            Version.Text = "Version " + assembly.GetName().Version;
            Copyright.Text = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
        }
    }
}
