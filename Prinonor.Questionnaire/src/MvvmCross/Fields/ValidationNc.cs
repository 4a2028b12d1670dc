using System.Collections.Generic;
using System.Linq;
using MvvmCross.Plugin.FieldBinding;
using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    /// <summary>
    /// Holds the first error the validators find for a watched field (null when there is none),
    /// validated again whenever that field changes. Used for warnings that do not block saving.
    /// </summary>
    public class ValidationNc<T> : NC<ValidationError>
    {
        private readonly INotifyChange<T> _source;
        private readonly List<IValueValidator<T>> _validators;

        public ValidationNc(INotifyChange<T> source, IEnumerable<IValueValidator<T>> validators)
        {
            _source = source;
            _validators = validators?.ToList() ?? new List<IValueValidator<T>>();
            _source.Changed += (sender, e) => Validate();
        }

        public void Validate()
        {
            Value = _validators.Select(v => v.Validate(_source.Value)).FirstOrDefault(e => e != null);
        }
    }
}
