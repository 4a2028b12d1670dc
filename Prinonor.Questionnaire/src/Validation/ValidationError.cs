/*
 * Error descriptor holding a key and its parameters exactly as passed, with no checks.
 */
namespace Prinonor.Questionnaire.Validation
{
    public class ValidationError
    {
        public ValidationError(string errorKey, params object[] errorParams)
        {
            Key = errorKey;
            Params = errorParams;
        }

        public string Key { get; }

        public object[] Params { get; }
    }
}
