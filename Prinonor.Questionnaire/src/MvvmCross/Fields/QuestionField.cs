using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Plugin.FieldBinding;
using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    /// <summary>
    /// A bindable value of a question with its validators. A set that really changes the value
    /// raises ImmediateChanged first, then lets the owning question react (validation, change event
    /// of the tree), then raises Changed. Everything runs synchronously on the setting thread.
    /// </summary>
    public class QuestionField<T> : INC<T>
    {
        private readonly List<IValueValidator<T>> _validators = new List<IValueValidator<T>>();
        private readonly Action _afterImmediateChanged;
        private T _value;

        public QuestionField(T value, Action afterImmediateChanged = null)
        {
            _value = value;
            _afterImmediateChanged = afterImmediateChanged;
        }

        public event EventHandler ImmediateChanged;

        public event EventHandler Changed;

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
                ImmediateChanged?.Invoke(this, EventArgs.Empty);
                _afterImmediateChanged?.Invoke();
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        object INotifyChange.Value => _value;

        public void AddValidator(IValueValidator<T> validator)
        {
            _validators.Add(validator);
        }

        /// <summary>
        /// The errors of all validators for the current value, in the order they were added.
        /// </summary>
        public List<ValidationError> Validate()
        {
            return _validators.Select(v => v.Validate(_value)).Where(e => e != null).ToList();
        }
    }
}
