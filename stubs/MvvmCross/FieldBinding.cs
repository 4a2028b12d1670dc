// Stand-in for the MvvmCross FieldBinding plugin (not served by NuGet here): only the members this project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MvvmCross.Plugin.FieldBinding
{
    public interface INotifyChange
    {
        event EventHandler Changed;
        object Value { get; }
    }

    public interface INotifyChange<T> : INotifyChange
    {
        new T Value { get; }
    }

    /// <summary>
    /// A bindable field: a value with a Changed event.
    /// </summary>
    public interface INC<T> : INotifyChange<T>
    {
        new T Value { get; set; }
    }

    /// <summary>
    /// Raises Changed (and PropertyChanged "Value") only when a set really changes the value.
    /// </summary>
    public class NC<T> : INC<T>, INotifyPropertyChanged
    {
        private readonly Action<T> _valueChanged;
        private T _value;

        public NC()
        {
        }

        public NC(T value)
        {
            _value = value;
        }

        public NC(T value, Action<T> valueChanged)
        {
            _value = value;
            _valueChanged = valueChanged;
        }

        public event EventHandler Changed;

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }
                _value = value;
                _valueChanged?.Invoke(value);
                Changed?.Invoke(this, EventArgs.Empty);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        object INotifyChange.Value => _value;
    }
}
