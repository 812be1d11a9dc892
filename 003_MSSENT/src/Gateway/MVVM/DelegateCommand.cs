/*
 * Wraps an execute delegate and an optional predicate as a WPF ICommand, with CanExecuteChanged
 * forwarded to the CommandManager's requery event.
 */
using System;
using System.Timers;
using System.Windows.Input;

namespace MS.SENT.Gateway.MVVM
{
    public class DelegateCommand : ICommand
    {
        Timer TimeOut;
        Predicate<Object> canExecuteMethod;
        Action<Object> executeMethod;
        Action timeoutMethod;
        public DelegateCommand(Action<Object> executeMethod) : this(executeMethod, null) { }

        public DelegateCommand(Action<Object> executeMethod, Predicate<Object> canExecuteMethod)
        {
            // A null action is rejected at construction, so Execute can call it without a check.
            if (executeMethod == null) throw new ArgumentNullException(nameof(executeMethod));

            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }
        /// <summary>
        /// Chains to the constructor without a predicate, so commands built this way can always
        /// execute. The timer interval is in milliseconds and must be positive, or the Timer
        /// constructor throws.
        /// </summary>
        public DelegateCommand(Action<Object> executeMethod, Int64 timeout, Action timeoutMethod, String actionID)
            : this(executeMethod,null)
        {
            this.timeoutMethod = timeoutMethod;
            TimeOut = new Timer(timeout);
            TimeOut.Elapsed += TimeOut_Elapsed;
        }

        private void TimeOut_Elapsed(object sender, ElapsedEventArgs e)
        {
            throw new NotImplementedException();
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecuteMethod == null || canExecuteMethod(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        
        public void Execute(object parameter)
        {
            this.executeMethod(parameter);
        }
        

    }
}
