/*
 * Keeps items in a list that takes additions from any thread at once but reports them to WPF
 * later: a 250 ms timer sends batches of pending items to the dispatcher, where each one is
 * announced as an Add with its index. Clearing also runs on the dispatcher and announces a Reset.
 * The pending list doubles as the lock shared by adding, flushing and clearing.
 */
using MS.SENT.Gateway.Annotations;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;

namespace MS.SENT.Models
{
	public class OptionallyObservableCollection<T> : List<T>, INotifyCollectionChanged, INotifyPropertyChanged, IEnumerable<T>
	{
		private Timer _timer;

		public event NotifyCollectionChangedEventHandler CollectionChanged = delegate { };
		private bool _blockUpdateEvents;

		public bool BlockUpdateEvents
		{
			get { return _blockUpdateEvents; }
			set { _blockUpdateEvents = value; }
		}

		private List<T> _pendingItems = new List<T>();

		public OptionallyObservableCollection()
			: base(10000)
		{
			_blockUpdateEvents = false;

			_timer = new Timer(250);
			_timer.Elapsed += new ElapsedEventHandler(_timer_Elapsed);
			_timer.Start();
		}

		private void _timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Without a current Application or dispatcher the tick does nothing, and the pending
			// items wait for a later tick.
			Application.Current?.Dispatcher?.Invoke(UpdateList);
		}

		private void UpdateList()
		{
			// Each new item is reported on its own with its index, as WPF's collection views
			// require; items are added on the receiving thread, so the lists are used under a lock.
			lock (_pendingItems)
			{
				// Pending items are the last ones in the list: with 12 items and 3 pending they
				// are reported at indexes 9, 10 and 11.
				int index = Count - _pendingItems.Count;
				foreach (var item in _pendingItems)
					CollectionChanged.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index++));
				_pendingItems.Clear();
			}
			OnPropertyChanged(nameof(Count));
		}

		public new void AddRange(IEnumerable<T> items)
		{
			lock (_pendingItems)
			{
				base.AddRange(items);
				// Both lists get the same items, so the flush can work out their indexes from the
				// end.
				_pendingItems.AddRange(items);
			}
		}

		public new void Add(T item)
		{
			lock (_pendingItems)
			{
				base.Add(item);
				_pendingItems.Add(item);
			}
		}

		public new void Clear()
		{
			Application.Current?.Dispatcher?.Invoke(ClearList);
		}

		private void ClearList()
		{
			lock (_pendingItems)
			{
				base.Clear();
				_pendingItems.Clear();
			}
			CollectionChanged.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			OnPropertyChanged(nameof(Count));
		}



		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			// Reads by index against the live Count, so items added during enumeration are
			// included rather than making it throw as List's own enumerator would.
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable<T>)this).GetEnumerator();
	}
}
