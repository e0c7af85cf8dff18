using System;
using System.Windows.Input;
using CCCT.Command;
using CCCT.ViewModel;

namespace CCCT.Framework
{
    /// <summary>
    /// A view model shown in a tab that can be closed: CloseCommand asks for the close through
    /// OnRequestClose, which raises RequestClose for the owner to remove the tab.
    /// </summary>
    public abstract class WorkspaceViewModel : ViewModelBase
    {
        private RelayCommand _closeCommand;

        public event EventHandler RequestClose;

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(param => OnRequestClose());
                }
                return _closeCommand;
            }
        }

        public virtual void OnRequestClose()
        {
            EventHandler handler = RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
