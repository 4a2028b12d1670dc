using System.Text.RegularExpressions;
using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    /// <summary>
    /// Checks that text is a decimal number: an optional minus, digits and at most one decimal
    /// point or comma followed by digits, as in "-12,5". Longer text than MaxLength is an error of
    /// its own; blank text is valid only when IsEmptyValueValid is set.
    /// </summary>
    public class FloatDefinitionValidator : IValueValidator<string>
    {
        private static readonly Regex FloatPattern = new Regex(@"^-?\d+([.,]\d+)?$");
        // Answers keep their value in a column of 16 characters.
        private const int MaxLength = 16;
        private readonly string _invalidCharErrorKey;
        private readonly string _tooLongErrorKey;

        public FloatDefinitionValidator(string invalidCharErrorKey, string tooLongErrorKey)
        {
            _invalidCharErrorKey = invalidCharErrorKey;
            _tooLongErrorKey = tooLongErrorKey;
        }

        public bool IsEmptyValueValid { get; set; }

        public ValidationError Validate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return IsEmptyValueValid ? null : new ValidationError(_invalidCharErrorKey);
            }
            var text = value.Trim();
            if (!FloatPattern.IsMatch(text))
            {
                return new ValidationError(_invalidCharErrorKey);
            }
            return text.Length > MaxLength ? new ValidationError(_tooLongErrorKey, MaxLength) : null;
        }
    }
}
