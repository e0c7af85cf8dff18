/*
 * The main window implements IMainWindowView so the view model can add, remove and select card
 * tabs and update the recent-file list without handling WPF controls directly. Each card tab
 * carries its ConfigCardViewModel as DataContext, and FindTab uses this to map a view model back
 * to its tab for removal and selection. Window closing is routed through the view model's
 * commands, which can cancel it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CCCT.View;
using CCCT.ViewModel;

namespace CCCT
{
    public interface IMainWindowView
    {
        void AddTab(ConfigCardViewModel view);
        void RemoveTab(ConfigCardViewModel view);
        ConfigCardViewModel CurrentViewModel
        {
            get;
            set;
        }
        void RecentFileListInsert(string filepath);
        void RecentFileListRemove(string filepath);
    }

    /// <summary>
    /// The main window: the menus, the Start tab and one tab for each open card.
    /// </summary>
    public partial class MainWindow : Window, IMainWindowView
    {
        private readonly RecentFileList _recentFileList = new RecentFileList();

        public MainWindow()
        {
            InitializeComponent();
        }

        public RecentFileList RecentFileList
        {
            get
            {
                return _recentFileList;
            }
        }

        private MainWindowViewModel ViewModel
        {
            get
            {
                return (MainWindowViewModel)DataContext;
            }
        }

        public void AddTab(ConfigCardViewModel view)
        {
            UserControl content;
            // Address-only and factory-reset cards share the reduced AddressOnlyView, set-system
            // cards get SetSystemView, and every other card gets the full ConfigCardView.
            if (view.IsAddressOnly || view.IsFactoryReset)
            {
                content = new AddressOnlyView();
            }
            else if (view.IsSetSystem)
            {
                content = new SetSystemView();
            }
            else
            {
                content = new ConfigCardView();
            }
            // Both the content and the tab get the view model; the tab's DataContext is what
            // FindTab and CurrentViewModel read back.
            content.DataContext = view;
            TabItem tab = new TabItem { DataContext = view, Header = new ConfigTabItemHeader(), Content = content };
            CardTabs.Items.Add(tab);
            // Selecting the new tab makes it the current card right away.
            CardTabs.SelectedItem = tab;
        }

        public void RemoveTab(ConfigCardViewModel view)
        {
            CardTabs.Items.Remove(FindTab(view));
        }

        /// <summary>
        /// The view model of the selected card tab; null on the Start tab.
        /// </summary>
        public ConfigCardViewModel CurrentViewModel
        {
            get
            {
                TabItem tab = CardTabs.SelectedItem as TabItem;
                return tab == null ? null : tab.DataContext as ConfigCardViewModel;
            }
            set
            {
                // A view model with no tab makes FindTab return null, which clears the selection.
                CardTabs.SelectedItem = FindTab(value);
            }
        }

        public void RecentFileListInsert(string filepath)
        {
            _recentFileList.InsertFile(filepath);
        }

        public void RecentFileListRemove(string filepath)
        {
            _recentFileList.RemoveFile(filepath);
        }

        /// <summary>
        /// Matches by reference equality against each tab's DataContext and returns null when no
        /// tab carries the given view model.
        /// </summary>
        private TabItem FindTab(ConfigCardViewModel view)
        {
            foreach (TabItem tab in CardTabs.Items)
            {
                if (tab.DataContext == view)
                {
                    return tab;
                }
            }
            return null;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // When ClosingCommand cannot execute, the close is cancelled and CancelClosingCommand
            // runs instead; otherwise ClosingCommand runs and the window goes on closing.
            if (!ViewModel.ClosingCommand.CanExecute(null))
            {
                e.Cancel = true;
                ViewModel.CancelClosingCommand.Execute(null);
            }
            else
            {
                ViewModel.ClosingCommand.Execute(null);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs after the window has closed, so ClosedCommand can no longer stop it.
            ViewModel.ClosedCommand.Execute(null);
        }
    }
}
