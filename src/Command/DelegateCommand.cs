using System;

namespace CCCT.Command
{
    /// <summary>
    /// A RelayCommand for delegates that take no parameter.
    /// </summary>
    public class DelegateCommand : RelayCommand
    {
        public DelegateCommand(Action execute, Func<bool> canExecute = null)
            : base(param => execute(), canExecute == null ? (Predicate<object>)null : param => canExecute())
        {
        }
    }
}
