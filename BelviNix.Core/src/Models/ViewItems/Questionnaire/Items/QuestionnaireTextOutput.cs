/*
 * A read-only questionnaire entry that shows a question's title and answer description. There is
 * no answer record, so it takes no source, update action or validator. Its Blueprint keeps the raw
 * question and builds an entry under the given parent.
 */
using BelviNix.Core.Extensions;
using BelviNix.Core.Models.Database.User.Questionnaire;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    /// <summary>
    /// Shows the question's title and texts; it has no answer.
    /// </summary>
    public class QuestionnaireTextOutput : QuestionnaireEntry
    {
        public QuestionnaireTextOutput(BasisFrage rawQuestion, IQuestionnaireEntry parent) : base(parent)
        {
            RawQuestion = rawQuestion;
        }

        public BasisFrage RawQuestion { get; }

        public string Title => RawQuestion.CompleteTitle();

        public string Text => RawQuestion.CompleteAnswerDescription();

        public class Blueprint : IQuestionnaireEntryBlueprint
        {
            private readonly BasisFrage _rawQuestion;

            public Blueprint(BasisFrage rawQuestion)
            {
                _rawQuestion = rawQuestion;
            }

            /// <summary>
            /// Each call creates a new entry, so entries built for different parents share only the
            /// raw question.
            /// </summary>
            public IQuestionnaireEntry Build(IQuestionnaireEntry parent)
            {
                return new QuestionnaireTextOutput(_rawQuestion, parent);
            }
        }
    }
}
