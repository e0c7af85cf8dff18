using System.Windows;
using CCCT.ViewModel;

namespace CCCT
{
    /// <summary>
    /// Starts the program: the main view model and the main window, joined to each other.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Display timeouts over 60 s are allowed once a card with one has been loaded.
        /// </summary>
        public static bool AllowMaximumDisplayTimeout;

        public static bool AllowNFCSetting;

        public static MainWindow MainView;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindowViewModel viewModel = new MainWindowViewModel();
            MainWindow window = new MainWindow();
            viewModel.View = window;
            window.DataContext = viewModel;
            MainView = window;
            window.Show();
        }
    }
}
