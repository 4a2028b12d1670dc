/*
 * Yields an empty sequence for every question, so a question routed here produces no questionnaire
 * entries; the MH preparer sends empty-title questions to it.
 */
using System.Collections.Generic;
using BelviNix.Core.Models.Database.User.Questionnaire;
using Prinonor.Questionnaire.Blueprint;
using System.Linq;

namespace BelviNix.Core.Preparer
{
    public class SkipQuestionPreparer : IQuestionPreparer
    {
        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            return Enumerable.Empty<IQuestionnaireEntryBlueprint>();
        }
    }
}
