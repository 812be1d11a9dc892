namespace MS.SENT.Gateway.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using MVVM;

    /// <summary>
    /// Each sent command starts a 500 ms timer keyed by its command byte; a reply removes it,
    /// otherwise ResponseTimeout fires with that byte.
    /// </summary>
    public abstract class Port : ModelBase
    {
        public event EventHandler<int> ResponseTimeout;
        private List<KeyValuePair<int, Timer>> _queue;

        protected void AddTimer(int id)
        {
            var timer = new Timer(500) { };
            timer.Elapsed += TimerOnElapsed;
            timer.Start();

            // The same id can be queued twice; a reply removes only the first match. The list is
            // shared by the sending, receiving and timer threads, so each use holds its lock.
            lock (_queue)
                _queue.Add(new KeyValuePair<int, Timer>(id, timer));
        }

        protected void RemoveTimer(int id)
        {
            lock (_queue)
            {
                var first = _queue.FirstOrDefault(x => x.Key == id);

                if (!first.Equals(null))
                {
                    first.Value?.Dispose();
                    _queue.Remove(first);
                }
            }
        }

        protected void ClearTimers()
        {
            // Timers are disposed before the list is cleared so none can fire afterwards.
            lock (_queue)
            {
                foreach (var keyValuePair in _queue)
                {
                    keyValuePair.Value?.Dispose();
                }
                _queue.Clear();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it can overlap sends and replies; any exception here is
        /// swallowed.
        /// </summary>
        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                KeyValuePair<int, Timer> first;
                bool timedOut = false;
                lock (_queue)
                {
                    first = _queue.FirstOrDefault(x => x.Value == sender as Timer);

                    //We already missed, but keep on trying in case it takes a while to power up on the first go
                    //This is a place holder for out of sync, but powered up
                    if (first.Key == 0)
                    {
                        return;
                    }

                    if (!first.Equals(null) && _queue.Count > 0)
                    {
                        first.Value?.Dispose();

                        _queue.Remove(first);
                        timedOut = true;
                    }
                }
                // Raised outside the lock, so a handler that sends or waits on another thread
                // cannot deadlock with it.
                if (timedOut)
                    ResponseTimeout?.Invoke(this, first.Key);
            }
            catch
            {
                
            }
        }

        protected Port()
        {
            _queue = new List<KeyValuePair<int, Timer>>();
        }
    }
}
