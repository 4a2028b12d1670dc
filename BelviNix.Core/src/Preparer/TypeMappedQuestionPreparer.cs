/*
 * Routes a question to the preparer registered for its numeric question type. Entries are added
 * through Add or through the write-only indexer, and both overwrite an existing key.
 */
using System.Collections.Generic;
using BelviNix.Core.Models.Database.User.Questionnaire;
using static Prinonor.Common.SimpleContracts;
using Prinonor.Questionnaire.Blueprint;

namespace BelviNix.Core.Preparer
{
    public class TypeMappedQuestionPreparer : IQuestionPreparer
    {
        private readonly IDictionary<int, IQuestionPreparer> _preparerMapping;

        public IQuestionPreparer this[int type]
        {
            set
            {
                Add(type, value);
            }
        }

        public TypeMappedQuestionPreparer()
        {
            _preparerMapping = new Dictionary<int, IQuestionPreparer>();
        }

        public TypeMappedQuestionPreparer(IDictionary<int, IQuestionPreparer> preparerMapping)
        {
            _preparerMapping = NotNull(preparerMapping);
        }

        public void Add(int type, IQuestionPreparer preparer)
        {
            this._preparerMapping[type] = preparer;
        }

        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            // Fragetyp must have a value, because .Value is read without a check. An unregistered
            // type returns null, not the empty sequence that SkipQuestionPreparer gives.
            if (_preparerMapping.TryGetValue(rawQuestion.Fragetyp.Value, out IQuestionPreparer preparer))
            {
                return preparer.Prepare(rawQuestion, rawAnswer, parameter);
            }
            return null;
        }
    }
}
