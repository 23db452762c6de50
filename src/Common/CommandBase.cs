using System;
using System.Windows.Input;

namespace BrineRex.Common
{
    /// <summary>
    /// Command whose work and enabled rule are delegates set by the view model.
    /// </summary>
    public class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public Action<object> DoExecute { get; set; }

        public Func<object, bool> DoCanExecute { get; set; }

        public bool CanExecute(object parameter)
        {
            return DoCanExecute?.Invoke(parameter) ?? true;
        }

        public void Execute(object parameter)
        {
            DoExecute?.Invoke(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
