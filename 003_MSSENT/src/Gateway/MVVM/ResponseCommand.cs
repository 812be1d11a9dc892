/*
 * Runs an action as a command while tracking, through Executed and a one-shot timer, whether an
 * awaited response arrived in time.
 */
using System;
using System.Timers;
using System.Windows.Input;

namespace MS.SENT.Gateway.MVVM
{
    /// <summary>
    /// Command that starts a one-shot timeout on every execution; unless ConfirmResponse is called
    /// first, the no-response callback receives responseID.
    /// </summary>
    public class ResponseCommand : ICommand
    {
        System.Timers.Timer TimeOut;
        int responseID;
        Predicate<object> canExecuteMethod;
        Action<object> executeMethod;
        Action<int> timeoutMethod;
        /// <summary>
        /// Runs on a thread-pool thread, because the timer has no synchronizing object, so a
        /// callback that touches controls has to marshal to the UI thread itself.
        /// </summary>
        void TimeOut_Elapsed(object sender, ElapsedEventArgs e)
        {
            TimeOut.Stop();
            timeoutMethod?.Invoke(responseID);
            Executed = false;
        }

        /// <summary>
        /// Set by Execute and cleared only by a timeout; ConfirmResponse stops the timer but leaves
        /// this flag true.
        /// </summary>
        public bool Executed { get; private set; } = false;

        public ResponseCommand(Action<object> executeMethod, Action<int> noResponse, Int64 timeOut, int responseID)
        {
            this.executeMethod = executeMethod;
            this.timeoutMethod = noResponse;
            this.responseID = responseID;
            // The interval is in milliseconds; a zero or negative value makes the Timer
            // constructor throw ArgumentException.
            TimeOut = new Timer(timeOut);
            TimeOut.Elapsed += TimeOut_Elapsed;
            TimeOut.AutoReset = false; // after interval only once
        }

        public void ConfirmResponse()
        {
            TimeOut.Stop();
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
            TimeOut.Start();
            Executed = true;
            this.executeMethod(parameter);
        }


    }
}
