/*
 * Base for bindable models that raises property-change notifications and tracks whether any
 * tracked property was edited since changes were last accepted. Setters pass their backing field
 * to OnPropertyChanged or OnTrackedPropertyChanged; the tracked form sets IsChanged, which raises
 * its own notification, and AcceptChanges clears it. Handlers are added and removed by lock-free
 * compare-and-swap so concurrent subscriptions are not lost.
 */
using System.ComponentModel;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace MS.SENT.Gateway.MVVM
{
    public class ModelBase : INotifyPropertyChanged, IChangeTracking
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PropertyChangedEventHandler _PropertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler e = this._PropertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = e;
                    // CompareExchange returns the field's prior value, so a mismatch means another
                    // thread replaced the delegate between the read and the swap, and the loop
                    // retries with the newer delegate.
                    e = Interlocked.CompareExchange(ref this._PropertyChanged, comparand + value, comparand);
                }
                while (e != comparand);
            }
            remove
            {
                PropertyChangedEventHandler e = this._PropertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = e;
                    e = Interlocked.CompareExchange(ref this._PropertyChanged, comparand - value, comparand);
                }
                while (e != comparand);
            }
        }
        public void InvokePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler propertyChanged = this._PropertyChanged;
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void OnTrackedPropertyChanged<T>(ref T storage, T value, bool setDirty = true, [CallerMemberName] string propertyName = null)
        {
            // A null storage always marks the model changed, even when value is null too; storing
            // 3 over 3 leaves IsChanged alone, while 4 over 3 sets it.
            if (storage?.Equals(value) != true)
                IsChanged = true;
            OnPropertyChanged(ref storage, value, propertyName);
        }

        public void OnPropertyChanged<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            storage = value;
            InvokePropertyChanged(propertyName);
        }

        public void InvokePropertyChanged(string propertyName, System.Action callback)
        {
            InvokePropertyChanged(propertyName);
            // The callback runs only if at least one handler is subscribed at this point.
            if (this._PropertyChanged != null)
                callback?.Invoke();
        }

        protected void SetDirty() => IsChanged = true;
        public void AcceptChanges()
        {
            IsChanged = false;
        }

        private bool _changed;

        public bool IsChanged
        {
            get => _changed;
            protected set => this.OnPropertyChanged<bool>(ref this._changed, value, nameof(IsChanged));
        }
    }
}
