using System.Collections.Generic;
using System.Linq;
using BelviNix.Core.Preparer.QuestionMatcher;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    /// <summary>
    /// A head entry, always shown, followed by sub-questions that are shown only while the value
    /// decider (a radio button) has the chosen key; without a chosen key that is the decider's last
    /// option. Without a decider the sub-questions are shown.
    /// </summary>
    public class QuestionnaireChoiceGroup : QuestionnaireGroup
    {
        private readonly string _shownForKey;
        private readonly List<IQuestionnaireEntry> _subQuestions = new List<IQuestionnaireEntry>();
        private QuestionnaireRadioButton _valueDecider;

        public QuestionnaireChoiceGroup(IQuestionnaireEntry parent, string shownForKey) : base(parent)
        {
            _shownForKey = shownForKey;
        }

        public bool AreSubQuestionsShown => _valueDecider == null || _valueDecider.Value.Value == (_shownForKey ?? _valueDecider.LastOptionKey);

        public void SetValueDecider(QuestionnaireRadioButton valueDecider)
        {
            _valueDecider = valueDecider;
            _valueDecider.Value.ImmediateChanged += (sender, e) => Update();
            Update();
        }

        private void Update()
        {
            if (AreSubQuestionsShown == (Count > 1))
            {
                return;
            }
            using (DeferEvents())
            {
                while (Count > 1)
                {
                    RemoveAt(Count - 1);
                }
                if (AreSubQuestionsShown)
                {
                    AddRange(_subQuestions);
                }
            }
        }

        /// <summary>
        /// SubQuestionMatcher names the questions the preparer hands to this group; a radio button
        /// as head decides the group's sub-questions itself.
        /// </summary>
        public class Blueprint : IQuestionnaireEntryBlueprint
        {
            private readonly string _shownForKey;

            public Blueprint(IQuestionnaireEntryBlueprint head, IQuestionMatcher subQuestionMatcher = null, string shownForKey = null)
            {
                Head = head;
                SubQuestionMatcher = subQuestionMatcher;
                _shownForKey = shownForKey;
            }

            public IQuestionnaireEntryBlueprint Head { get; }
            public IQuestionMatcher SubQuestionMatcher { get; }
            public List<IQuestionnaireEntryBlueprint> SubQuestions { get; } = new List<IQuestionnaireEntryBlueprint>();

            protected virtual QuestionnaireChoiceGroup CreateGroup(IQuestionnaireEntry parent, string shownForKey)
            {
                return new QuestionnaireChoiceGroup(parent, shownForKey);
            }

            public IQuestionnaireEntry Build(IQuestionnaireEntry parent)
            {
                var group = CreateGroup(parent, _shownForKey);
                var head = Head.Build(group);
                group.Add(head);
                group._subQuestions.AddRange(SubQuestions.Select(q => q.Build(group)));
                group.AddRange(group._subQuestions);
                if (head is QuestionnaireRadioButton radioButton)
                {
                    group.SetValueDecider(radioButton);
                }
                return group;
            }
        }
    }
}
