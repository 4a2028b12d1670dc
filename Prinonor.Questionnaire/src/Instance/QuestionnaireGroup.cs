/*
 * Entry that owns an ordered list of child entries, where every mutating call raises one change
 * event on this group, which then bubbles to its ancestors. The group does not set its children's
 * Parent; callers pass it when constructing them.
 */
using System.Collections;
using System.Collections.Generic;

namespace Prinonor.Questionnaire.Instance
{
    public class QuestionnaireGroup : QuestionnaireEntry, IEnumerable<IQuestionnaireEntry>
    {
        private readonly List<IQuestionnaireEntry> _questions;

        public QuestionnaireGroup(IQuestionnaireEntry parent) : base(parent)
        {
            _questions = new List<IQuestionnaireEntry>();
        }

        public int Count => _questions.Count;

        /// <summary>
        /// Read-only indexer; changes go through the methods below so events fire.
        /// </summary>
        public IQuestionnaireEntry this[int index] => _questions[index];

        public void Add(IQuestionnaireEntry question)
        {
            _questions.Add(question);
            TriggerChangedEvent();
        }

        public void Insert(int index, IQuestionnaireEntry question)
        {
            _questions.Insert(index, question);
            TriggerChangedEvent();
        }

        public void AddRange(IEnumerable<IQuestionnaireEntry> questions)
        {
            // One event for the whole range, even when it is empty.
            _questions.AddRange(questions);
            TriggerChangedEvent();
        }

        public void RemoveAt(int index)
        {
            _questions.RemoveAt(index);
            TriggerChangedEvent();
        }

        public void Clear()
        {
            _questions.Clear();
            TriggerChangedEvent();
        }

        /// <summary>
        /// Depth-first pre-order walk of all descendants, not including this group: for children
        /// [A, G2[B]] it yields A, G2, B.
        /// </summary>
        public override IEnumerable<IQuestionnaireEntry> Iterate()
        {
            foreach (var question in _questions)
            {
                yield return question;
                foreach (var child in question.Iterate())
                {
                    yield return child;
                }
            }
        }

        public IEnumerator<IQuestionnaireEntry> GetEnumerator()
        {
            return _questions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _questions.GetEnumerator();
        }
    }
}
