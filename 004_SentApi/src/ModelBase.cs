using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SentApi
{
    /// <summary>
    /// A simple base class for all model classes implementing <see cref="INotifyPropertyChanged"/> and <see cref="IChangeTracking"/>.
    /// </summary>
    public class ModelBase : INotifyPropertyChanged, IChangeTracking
    {
        #region Fields
        private bool _isChanged;
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods
        public void InvokePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public void OnTrackedPropertyChanged<T>(ref T storage,
            T value, bool setDirty = true, [CallerMemberName] string propertyName = null)
        {
            // A null current value always counts as a change, so assigning null over null still
            // marks the object edited, unless setDirty is false.
            if (setDirty && (storage == null || !storage.Equals(value)))
                IsChanged = true;

            // The value is stored and announced whether or not it differed.
            OnPropertyChanged(ref storage, value, propertyName);
        }
        public void OnPropertyChanged<T>(ref T storage,
            T value, [CallerMemberName] string propertyName = null)
        {
            storage = value;
            InvokePropertyChanged(propertyName);
        }
        public void InvokePropertyChanged(string propertyName, Action callback)
        {
            InvokePropertyChanged(propertyName);
            // The callback runs after the notice, and only while at least one listener is
            // subscribed.
            if (PropertyChanged != null)
                callback?.Invoke();
        }

        protected void SetDirty() => IsChanged = true;
        public void AcceptChanges()
        {
            IsChanged = false;
        }
        #endregion

        #region Properties
        public bool IsChanged
        {
            get => _isChanged;
            // Every set raises a notice for IsChanged, even when the value is unchanged.
            protected set => OnPropertyChanged(ref _isChanged, value);
        }
        #endregion
    }
}
