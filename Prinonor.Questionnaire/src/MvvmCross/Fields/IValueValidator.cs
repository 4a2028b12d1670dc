using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    /// <summary>
    /// Checks one value; null means valid.
    /// </summary>
    public interface IValueValidator<in T>
    {
        ValidationError Validate(T value);
    }
}
