/*
 * Contract for a questionnaire, exposed solely through its root entry.
 */
namespace Prinonor.Questionnaire.Instance
{
    public interface IQuestionnaire
    {
        IQuestionnaireEntry Root { get; }
    }
}
