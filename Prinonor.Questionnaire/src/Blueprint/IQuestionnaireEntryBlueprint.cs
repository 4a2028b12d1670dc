/*
 * Contract for building a questionnaire entry attached to a given parent.
 */
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.Blueprint
{
    public interface IQuestionnaireEntryBlueprint
    {
        IQuestionnaireEntry Build(IQuestionnaireEntry parent);
    }
}
