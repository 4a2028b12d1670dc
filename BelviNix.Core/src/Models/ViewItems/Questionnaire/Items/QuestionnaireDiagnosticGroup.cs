/*
 * Groups a yes/no radio question with one dependent text question and shows the text question only
 * while the radio answer is "1". The group watches each immediate change of the radio value, adds
 * or removes the dependent entry at index 1, and holds it in a field while it is hidden.
 */
using BelviNix.Core.Models.Database.User;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Merged.Interfaces;
using BelviNix.Core.Preparer.QuestionMatcher;
using System;
using System.Collections.Generic;
using Prinonor.Common.Debugging;
using Prinonor.Questionnaire.Blueprint;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireDiagnosticGroup : Prinonor.Questionnaire.Instance.QuestionnaireGroup, ITallevioQuestion
    {

        /// <summary>
        /// Kept here even while it is removed from the group, so showing it again brings back the
        /// same instance.
        /// </summary>
        private QuestionnaireTextInput _dependentQuestion;
        public bool IsEditable => true;

        /// <summary>
        /// Reads through MainQuestion, so it is only available after Build has set that field.
        /// </summary>
        public BasisFrage RawQuestion => MainQuestion.RawQuestion;

        public QuestionnaireRadioButton MainQuestion;

        public AnswerSource Source { get; set; }

        public QuestionnaireDiagnosticGroup(Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent) : base(parent)
        {
        }

        private void Build(QuestionnaireRadioButton mainQuestion, QuestionnaireTextInput dependentQuestion)
        {
            MainQuestion = mainQuestion;
            MainQuestion.Value.ImmediateChanged += OnFieldsChanged;
            _dependentQuestion = dependentQuestion;

            Add(MainQuestion);
            // Applies the stored radio answer once, so a saved "1" shows the dependent question
            // straight away.
            OnFieldsChanged(null, null);
        }

        private void OnFieldsChanged(object sender, EventArgs e)
        {
            // A blank answer leaves the group unchanged, and so does any value other than "0" or
            // "1"; with "0" the group shrinks to one entry.
            if (string.IsNullOrWhiteSpace(MainQuestion.Value.Value))
            {
                return;
            }
            if ("0".Equals(MainQuestion.Value.Value))
            {
                if (Count == 2)
                    RemoveAt(1);
            }
            else if ("1".Equals(MainQuestion.Value.Value))
            {
                // Only added when it is not shown yet, e.g. after "1", cleared, "1" again.
                if (Count == 1)
                    Add(_dependentQuestion);
            }
        }

        /// <summary>
        /// The group keeps no answer of its own, so the value is ignored.
        /// </summary>
        public void SetAnswerValue(String value)
        {
        }

        public class Blueprint : IQuestionnaireEntryBlueprint
        {
            public QuestionnaireRadioButton.Blueprint MainQuestion { get; }
            public List<IQuestionMatcher> SubQuestionMatchers { get; } = new List<IQuestionMatcher>();
            public List<IQuestionnaireEntryBlueprint> QuestionBlueprints = new List<IQuestionnaireEntryBlueprint>();

            private BasisFrage _rawQuestion;


            public Blueprint(BasisFrage rawQuestion, QuestionnaireRadioButton.Blueprint mainQuestion, IQuestionMatcher subQuestionMatcher)
            {
                _rawQuestion = rawQuestion;
                MainQuestion = mainQuestion;
                SubQuestionMatchers.Add(subQuestionMatcher); //only one in that case
            }

            internal void AddQuestionBlueprints(IEnumerable<IQuestionnaireEntryBlueprint> questions)
            {
                // Logs the number of blueprints already present, before the new ones are added.
                Logger.Info(QuestionBlueprints.Count.ToString());
                QuestionBlueprints.AddRange(questions);
            }

            /// <summary>
            /// Only the first entry of QuestionBlueprints is built as the dependent question, so
            /// that list must not be empty. Entries that are not a radio button or a text input
            /// come through the "as" casts as null.
            /// </summary>
            public Prinonor.Questionnaire.Instance.IQuestionnaireEntry Build(Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent)
            {
                var merged = new QuestionnaireDiagnosticGroup(parent);
                merged.Build(
                    MainQuestion.Build(merged) as QuestionnaireRadioButton,
                    QuestionBlueprints[0].Build(merged) as QuestionnaireTextInput
                );
                return merged;
            }
        }

    }
}
