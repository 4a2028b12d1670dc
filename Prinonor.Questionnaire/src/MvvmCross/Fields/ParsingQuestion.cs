using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    /// <summary>
    /// A question edited as text whose parsed form is kept in ParsedValue (null while the text is
    /// empty or not a number). Text that is not empty and cannot be parsed is a validation error
    /// with the given key.
    /// </summary>
    public abstract class ParsingQuestion<TParsed> : BaseMvxQuestion<string>
    {
        protected ParsingQuestion(IQuestionnaireEntry parent, string parseErrorKey, string value) : base(parent, value)
        {
            ParsedValue = new QuestionField<TParsed>(Parse(value));
            Value.ImmediateChanged += (sender, e) => ParsedValue.Value = Parse(Value.Value);
            Value.AddValidator(new ParseValidator(this, parseErrorKey));
        }

        public QuestionField<TParsed> ParsedValue { get; }

        protected abstract TParsed Parse(string text);

        private class ParseValidator : IValueValidator<string>
        {
            private readonly ParsingQuestion<TParsed> _question;
            private readonly string _errorKey;

            public ParseValidator(ParsingQuestion<TParsed> question, string errorKey)
            {
                _question = question;
                _errorKey = errorKey;
            }

            public ValidationError Validate(string value)
            {
                return string.IsNullOrWhiteSpace(value) || _question.Parse(value) != null ? null : new ValidationError(_errorKey);
            }
        }
    }
}
