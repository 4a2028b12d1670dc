using BelviNix.Core.Preparer.QuestionMatcher;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    /// <summary>
    /// A heading with the questions that only apply for one answer of a question elsewhere in the
    /// questionnaire; the preparer links that question with SetValueDecider.
    /// </summary>
    public class QuestionnaireVariableGroup : QuestionnaireChoiceGroup
    {
        public QuestionnaireVariableGroup(IQuestionnaireEntry parent) : base(parent, null)
        {
        }

        public new class Blueprint : QuestionnaireChoiceGroup.Blueprint
        {
            public Blueprint(IQuestionnaireEntryBlueprint head, IQuestionMatcher subQuestionMatcher) : base(head, subQuestionMatcher)
            {
            }

            protected override QuestionnaireChoiceGroup CreateGroup(IQuestionnaireEntry parent, string shownForKey)
            {
                return new QuestionnaireVariableGroup(parent);
            }
        }
    }
}
