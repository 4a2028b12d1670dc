/*
 * Routes each question to a preparer chosen by the question's Id. The dictionary is filled through
 * Add, the set-only indexer or a collection initializer, and an Id with no entry gives null.
 */
using System.Collections;
using System.Collections.Generic;
using Prinonor.Common;
using Prinonor.Questionnaire.Blueprint;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Preparer
{
    public class IdMappedQuestionPreparer : IQuestionPreparer, IEnumerable<KeyValuePair<long, IQuestionPreparer>>
    {
        private readonly IDictionary<long, IQuestionPreparer> _preparerMapping;

        public IdMappedQuestionPreparer() : this(new Dictionary<long, IQuestionPreparer>())
        {
        }

        public IdMappedQuestionPreparer(IDictionary<long, IQuestionPreparer> preparerMapping)
        {
            _preparerMapping = preparerMapping.NotNull();
        }

        /// <summary>
        /// Write-only, so it allows initializers like { [id] = preparer } but cannot be read back.
        /// </summary>
        public IQuestionPreparer this[long id]
        {
            set { Add(id, value); }
        }

        public void Add(long id, IQuestionPreparer preparer)
        {
            // Assigning by key means a repeated id replaces the earlier preparer.
            _preparerMapping[id] = preparer;
        }

        public IEnumerator<KeyValuePair<long, IQuestionPreparer>> GetEnumerator() => _preparerMapping.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _preparerMapping.GetEnumerator();

        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            if (_preparerMapping.TryGetValue(rawQuestion.Id, out var preparer))
            {
                // The mapped preparer may itself return null.
                return preparer.Prepare(rawQuestion, rawAnswer, parameter);
            }

            return null;
        }
    }
}
