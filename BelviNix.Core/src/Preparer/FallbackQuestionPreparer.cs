/*
 * Wraps another preparer and, when it returns null, builds a default blueprint from the question's
 * Fragetyp. Text output, single- and multi-line text, radio button, float and single checkbox are
 * covered, each by a new one-element list. Any other type logs a warning and yields null.
 */
using System.Collections.Generic;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Questionnaire.Blueprint;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;

namespace BelviNix.Core.Preparer
{
    public class FallbackQuestionPreparer : IQuestionPreparer
    {
        private readonly IQuestionPreparer _preparer;

        public FallbackQuestionPreparer(IQuestionPreparer preparer)
        {
            _preparer = preparer.NotNull();
        }

        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(BasisFrage rawQuestion, BasisAbklaerung rawAnswer,
            QuestionnairePrepareParameter parameter) 
        {
            // Only a null result triggers the fallback; an empty sequence from the inner preparer
            // is passed through unchanged.
            return _preparer.Prepare(rawQuestion, rawAnswer, parameter) ?? Fallback(rawQuestion);
        }

        private IEnumerable<IQuestionnaireEntryBlueprint> Fallback(BasisFrage rawQuestion)
        {
            // Text output is the only case whose blueprint receives the raw question.
            if (rawQuestion.Fragetyp == QuestionType.TextOutput)
            {
                return new List<IQuestionnaireEntryBlueprint>()
                {
                    new QuestionnaireTextOutput.Blueprint(rawQuestion)
                };
            }

            // This switch is checked after the TextOutput branch, so TextOutput never reaches it.
            switch (rawQuestion.Fragetyp)
            {
                case QuestionType.SingleLineText:
                {
                    return new List<IQuestionnaireEntryBlueprint>()
                    {
                        new QuestionnaireTextInput.Blueprint()
                    };
                }

                case QuestionType.MultiLineText:
                {
                    // Differs from the single-line case only by passing true to the blueprint.
                    return new List<IQuestionnaireEntryBlueprint>()
                    {
                        new QuestionnaireTextInput.Blueprint(true)
                    };
                }

                case QuestionType.RadioButton:
                {
                    return new List<IQuestionnaireEntryBlueprint>()
                    {
                        new QuestionnaireRadioButton.Blueprint()
                    };
                }

                case QuestionType.Float:
                {
                    return new List<IQuestionnaireEntryBlueprint>()
                    {
                        new QuestionnaireFloatInput.Blueprint()
                    };
                }

                case QuestionType.SingleCheckbox:
                {
                    return new List<IQuestionnaireEntryBlueprint>()
                    {
                        new QuestionnaireSingleCheckbox.Blueprint()
                    };
                }
            }

            // Callers get null here, so they must handle a question that produced nothing.
            Logger.Warning($"Cannot create question for question type '{rawQuestion.Fragetyp}'!");
            return null;
        }
    }
}
