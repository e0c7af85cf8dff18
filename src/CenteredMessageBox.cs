using System.Windows;

namespace CCCT
{
    /// <summary>
    /// Message boxes owned by the main window, so that they show centred over it.
    /// </summary>
    public static class CenteredMessageBox
    {
        public static MessageBoxResult Show(string text)
        {
            return Show(text, string.Empty);
        }

        public static MessageBoxResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(Application.Current.MainWindow, text, caption, button, image);
        }
    }
}
