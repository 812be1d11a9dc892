/*
 * Collects items from any thread and hands them out in batches: a timer drains the queue every
 * DequeueInterval milliseconds and raises Dequeue with everything it took.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace MS.SENT.Models
{
	public class ThrottleQueue<T>
	{
		private System.Threading.Timer _timer;
		private ConcurrentQueue<T> _queue;

		public event EventHandler<IEnumerable<T>> Dequeue = delegate { };

		private int _dequeueInterval;
		public int DequeueInterval
		{
			get { return _dequeueInterval; }
			set
			{
				_dequeueInterval = value;
				UpdateTimer();
			}
		}

		public ThrottleQueue() 
		{
			_queue = new ConcurrentQueue<T>();
			// A timer built with only a callback does not fire until DequeueInterval is set, and
			// setting it makes UpdateTimer start the timer.
			_timer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerTick));
		}

		public ThrottleQueue(int interval) : this()
		{
			DequeueInterval = interval;
		}

		public void TimerTick(object state)
		{
			var items = new List<T>(_queue.Count + 10);

			while (true)
			{
				T item;
				if (!_queue.TryDequeue(out item))
					break;

				items.Add(item);
			}

			// Raised on every tick, even with an empty list, on a thread-pool thread.
			Dequeue(this, items);
		}

		public void Enqueue(T item)
		{
			_queue.Enqueue(item);
		}

		public void Clear(T item)
		{
			_queue = new ConcurrentQueue<T>();

			// Just to restart timer
			UpdateTimer();
		}
		
		private void UpdateTimer()
		{
			_timer.Change(TimeSpan.FromMilliseconds(_dequeueInterval), TimeSpan.FromMilliseconds(_dequeueInterval));
		}
	}
}
