/*
 * Minimal questionnaire that only holds the root entry it was given.
 */
namespace Prinonor.Questionnaire.Instance
{
    public class BaseQuestionnaire : IQuestionnaire
    {
        public BaseQuestionnaire(IQuestionnaireEntry root)
        {
            Root = root;
        }

        public IQuestionnaireEntry Root { get; }
    }
}
