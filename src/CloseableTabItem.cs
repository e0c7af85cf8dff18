using System.Windows;
using System.Windows.Controls;

namespace CCCT
{
    /// <summary>
    /// A tab item whose header carries a close button. The button raises CloseTabEvent from the
    /// tab item, bubbling, for the owner to decide what closing means.
    /// </summary>
    public class CloseableTabItem : TabItem
    {
        public static readonly RoutedEvent CloseTabEvent = EventManager.RegisterRoutedEvent(
            "CloseTab", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CloseableTabItem));

        /// <summary>
        /// A text header is shown followed by the close button.
        /// </summary>
        protected override void OnHeaderChanged(object oldHeader, object newHeader)
        {
            base.OnHeaderChanged(oldHeader, newHeader);
            if (newHeader is string)
            {
                Button close = new Button { Content = "x", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(3, 0, 3, 0) };
                close.Click += (sender, e) => RaiseEvent(new RoutedEventArgs(CloseTabEvent, this));
                StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
                panel.Children.Add(new TextBlock { Text = (string)newHeader });
                panel.Children.Add(close);
                Header = panel;
            }
        }
    }
}
