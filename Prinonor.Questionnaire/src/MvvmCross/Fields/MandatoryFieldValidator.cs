using System.Collections.Generic;
using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    /// <summary>
    /// A value is missing when it is the type's default (null, false) or blank text.
    /// </summary>
    public class MandatoryFieldValidator<T> : IValueValidator<T>
    {
        private readonly string _errorKey;

        public MandatoryFieldValidator(string errorKey)
        {
            _errorKey = errorKey;
        }

        public ValidationError Validate(T value)
        {
            var missing = EqualityComparer<T>.Default.Equals(value, default) || (value is string text && string.IsNullOrWhiteSpace(text));
            return missing ? new ValidationError(_errorKey) : null;
        }
    }
}
