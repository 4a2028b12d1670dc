/*
 * Asks a list of preparers in the given order and returns the first non-null result, or null if
 * all of them return null or the list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Blueprint;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Preparer
{
    public class OverwritableQuestionPreparer : IQuestionPreparer
    {
        private readonly List<IQuestionPreparer> _preparers;

        public OverwritableQuestionPreparer(params IQuestionPreparer[] preparers)
        {
            // A null params array becomes an empty list.
            _preparers = preparers == null ? new List<IQuestionPreparer>() : new List<IQuestionPreparer>(preparers);
        }
        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            foreach (var preparer in _preparers)
            {
                // ToList materializes the result, so an empty list still counts as an answer and
                // ends the search.
                var blueprints = preparer.Prepare(rawQuestion, rawAnswer, parameter)?.ToList();
                if (blueprints != null)
                {
                    return blueprints;
                }
            }
            return null;
        }
    }
}
