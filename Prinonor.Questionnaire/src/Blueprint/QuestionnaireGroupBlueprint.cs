/*
 * Abstract blueprint for a group, holding child blueprints. On Build, the subclass creates the
 * empty group via BuildGroup, then every child is built with that group as parent and added in
 * order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.Blueprint
{
    public abstract class QuestionnaireGroupBlueprint : IQuestionnaireEntryBlueprint, IEnumerable<IQuestionnaireEntryBlueprint>
    {
        private readonly List<IQuestionnaireEntryBlueprint> _questions;

        protected abstract QuestionnaireGroup BuildGroup(IQuestionnaireEntry parent);

        protected QuestionnaireGroupBlueprint(List<IQuestionnaireEntryBlueprint> questions = null)
        {
            // A null list yields an empty blueprint; a passed list is kept by reference, not
            // copied.
            _questions = questions ?? new List<IQuestionnaireEntryBlueprint>();
        }

        public void AddRange(IEnumerable<IQuestionnaireEntryBlueprint> questions)
        {
            _questions.AddRange(questions);
        }

        private QuestionnaireGroup FillQuestions(QuestionnaireGroup group)
        {
            // Children are built lazily inside AddRange, so the group raises one change event for
            // the whole batch.
            group.AddRange(_questions.Select(q => q.Build(group)));
            return group;
        }
        
        public IQuestionnaireEntry Build(IQuestionnaireEntry parent)
        {
            return FillQuestions(BuildGroup(parent));
        }
        
        public IEnumerator<IQuestionnaireEntryBlueprint> GetEnumerator()
        {
            return _questions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _questions.GetEnumerator();
        }
    }
}
