/*
 * Pairs a validation error, given directly or as a key with parameters, with the entry it
 * concerns.
 */
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.Validation
{
    public class QuestionValidationError
    {
        private readonly ValidationError _error;

        public QuestionValidationError(IQuestionnaireEntry question, ValidationError error)
        {
            Question = question;
            _error = error;
        }

        /// <summary>
        /// Overload that wraps key and parameters in a new ValidationError.
        /// </summary>
        public QuestionValidationError(IQuestionnaireEntry question, string errorKey, params object[] errorParams) : this(question, new ValidationError(errorKey, errorParams))
        {
        }

        public IQuestionnaireEntry Question { get; }
    }
}
