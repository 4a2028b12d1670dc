using System;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Validators
{
    /// <summary>
    /// A birth date must lie at least the given number of years before today. A missing date is
    /// left to the mandatory check.
    /// </summary>
    public class MinimumAgeValidator : IValueValidator<DateTime?>
    {
        private readonly int _years;
        private readonly string _errorKey;

        public MinimumAgeValidator(int years, string errorKey)
        {
            _years = years;
            _errorKey = errorKey;
        }

        public ValidationError Validate(DateTime? value)
        {
            return value.HasValue && value.Value.Date > DateTime.Today.AddYears(-_years) ? new ValidationError(_errorKey, _years) : null;
        }
    }
}
