/*
 * Rejects text longer than a set limit and passes the limit on to the error text.
 */
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Validators
{
    public class MaxLengthValidator : IValueValidator<string>
    {
        private readonly int _maxLength;
        private readonly string _errorKey;

        public MaxLengthValidator(int maxLength, string errorKey)
        {
            _maxLength = maxLength;
            _errorKey = errorKey;
        }

        public ValidationError Validate(string value)
        {
            // Null and values at the limit pass. With limit 3, "abc" gives null and "abcd" gives
            // an error carrying 3. Length counts UTF-16 code units.
            return value != null && value.Length > _maxLength ? new ValidationError(_errorKey, _maxLength) : null;
        }
    }
}
