/*
 * Base for links that track pending requests with one 500 ms timer per sent id. A subclass adds a
 * timer when it sends and removes it when a reply with that id arrives. A timer that fires first
 * is dropped and raises ResponseTimeout with its id. The list is locked on every access because
 * timers fire on thread-pool threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace SentApi
{
    public abstract class Port : ModelBase
    {
        public event EventHandler<int> ResponseTimeout;

        /// <summary>
        /// This is a list, so one id may be pending more than once; RemoveTimer drops only the
        /// oldest entry for it.
        /// </summary>
        private List<KeyValuePair<int, Timer>> timers = new List<KeyValuePair<int, Timer>>();

        protected void AddTimer(int id)
        {
            lock (timers)
            {
                Timer t = new Timer(500);
                t.Elapsed += Timer_Elapsed;
                t.Start();
                timers.Add(new KeyValuePair<int, Timer>(id, t));
            }
        }

        protected void RemoveTimer(int id)
        {
            lock (timers)
            {
                var removed = timers.FirstOrDefault(x => x.Key == id);
                // default(KeyValuePair) has Key 0 and a null Timer; a real entry always has a
                // timer, so equality means nothing was found.
                if (!removed.Equals(default(KeyValuePair<int, Timer>)))
                {
                    removed.Value?.Dispose();
                    timers.Remove(removed);
                }
            }
        }

        protected void ClearTimers()
        {
            lock (timers)
            {
                timers.ForEach(x => x.Value?.Dispose());
                timers.Clear();
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Exceptions, including any from ResponseTimeout handlers, are swallowed so none
            // escape on the timer thread.
            try
            {
                Timer elapsedTimer = sender as Timer;
                bool foundTimeout = false;
                int timeoutId = 0;
                lock (timers)
                {
                    // A timer that RemoveTimer already took out is not found here, so a late
                    // firing reports nothing.
                    KeyValuePair<int, Timer> removed = timers.FirstOrDefault(x => x.Value == elapsedTimer);
                    if (!removed.Equals(default(KeyValuePair<int, Timer>)))
                    {
                        elapsedTimer.Dispose();
                        timers.Remove(removed);
                        timeoutId = removed.Key;
                        foundTimeout = true;
                    }
                }
                // The event is raised outside the lock, so handlers may call AddTimer or
                // RemoveTimer without blocking on it.
                if (foundTimeout)
                {
                    ResponseTimeout?.Invoke(this, timeoutId);
                }
            }
            catch
            {
            }
        }

    }
}
