using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Validators
{
    /// <summary>
    /// Reports a number outside [min, max] (the bounds are valid), with min and max as the error's
    /// parameters. A missing number is reported only when warnWhenEmpty is set.
    /// </summary>
    public class NumberBetweenValidator : IValueValidator<float?>
    {
        private readonly float _min;
        private readonly float _max;
        private readonly bool _warnWhenEmpty;
        private readonly string _errorKey;

        public NumberBetweenValidator(float min, float max, bool warnWhenEmpty, string errorKey)
        {
            _min = min;
            _max = max;
            _warnWhenEmpty = warnWhenEmpty;
            _errorKey = errorKey;
        }

        public ValidationError Validate(float? value)
        {
            var valid = value.HasValue ? value >= _min && value <= _max : !_warnWhenEmpty;
            return valid ? null : new ValidationError(_errorKey, _min, _max);
        }
    }
}
