using CCCT.ViewModel;

namespace CCCT
{
    /// <summary>
    /// View operations the view model calls: managing the card tabs, the current selection, and the
    /// recent file list.
    /// </summary>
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
}
