using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DORVOLIO.Models.Dto
{
    /// <summary>
    /// Base of the models that tell a bound grid when one of their values changes.
    /// </summary>
    public class DataTableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and tells of the change; returns false, and tells nothing, when the value
        /// is the same, unless force is set. onChanged runs after a change.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null, Action onChanged = null, bool force = false)
        {
            if (!force && EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty<T>(ref T storage, T value, bool force, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, value, propertyName, null, force);
        }
    }
}
