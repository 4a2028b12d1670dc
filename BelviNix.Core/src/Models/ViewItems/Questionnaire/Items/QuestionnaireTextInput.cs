/*
 * A text question item bound to one answer column. It always has a length validator, adds a
 * required validator when the question demands one, and takes its title from the question or from
 * a localisation key. The nested Blueprint carries the multi-line flag, length limit, title key
 * and default value. It builds the item under a parent entry and then fills in the default. Every
 * value change calls the update action immediately.
 */
using System;
using BelviNix.Core.Extensions;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Validators;
using Prinonor.Common;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.Questionnaire.MvvmCross.Fields;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    /// <summary>
    /// Single- or multi-line text; text longer than MaxLength is a validation error.
    /// </summary>
    public class QuestionnaireTextInput : BaseMvxQuestion<string>, ITallevioSaveableQuestion
    {
        private readonly Action _updateAction;
        private readonly string _titleKey;

        public QuestionnaireTextInput(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, AnswerSource source, Action updateAction, bool isMultiLine, int maxLength, string titleKey, Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent) : base(parent, source.NotNull().Get(rawAnswer))
        {
            RawQuestion = rawQuestion.NotNull();
            RawAnswer = rawAnswer.NotNull();
            Source = source;
            _updateAction = updateAction.NotNull();
            _titleKey = titleKey;
            IsMultiLine = isMultiLine;
            MaxLength = maxLength;
            Value.ImmediateChanged += (sender, e) => _updateAction();
            // Added for every item, required or not. With the default limit of 255, a
            // 256-character value fails and the error carries 255.
            Value.AddValidator(new MaxLengthValidator(maxLength, "questionnaire_validation_maxlength"));
            if (RawQuestion.Muss)
                Value.AddValidator(new MandatoryFieldValidator<string>("questionnaire_general_FieldMustNotBeEmpty"));
        }

        public BasisFrage RawQuestion { get; }
        public BasisAbklaerung RawAnswer { get; }
        public AnswerSource Source { get; set; }
        public bool IsEditable => RawAnswer.Codtr != "0";
        public bool IsMultiLine { get; }
        public int MaxLength { get; }

        /// <summary>
        /// The question's title, or the text of the title key for the parts of a question that
        /// shows several items.
        /// </summary>
        public string Title => _titleKey == null ? RawQuestion.CompleteTitle() : EventedLanguageBinder.Default.GetText(_titleKey);

        public string Hint => RawQuestion.CompleteAnswerDescription();

        /// <summary>
        /// Writes the current text, including null after clearing, into the shared RawAnswer and
        /// returns that same instance.
        /// </summary>
        public BasisAbklaerung PrepareRawAnswer()
        {
            Source.Set(RawAnswer, Value.Value);
            return RawAnswer;
        }

        public void SetAnswerValue(string value)
        {
            Source.Set(RawAnswer, value);
        }

        /// <summary>
        /// DefaultValue fills an empty answer when the item is built; like the autofilled date it
        /// counts as a change.
        /// </summary>
        public class Blueprint : TallevioQuestionBlueprint<string>
        {
            public const int DefaultMaxLength = 255;

            private readonly bool _isMultiLine;

            /// <summary>
            /// The flag is fixed for every item this blueprint builds; it is single-line unless
            /// requested.
            /// </summary>
            public Blueprint(bool isMultiLine = false)
            {
                _isMultiLine = isMultiLine;
            }

            public int MaxLength { get; set; } = DefaultMaxLength;
            public string DefaultValue { get; set; }
            public string TitleKey { get; set; }

            internal override BaseMvxQuestion<string> BuildInternal(Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent)
            {
                var question = new QuestionnaireTextInput(RawQuestion, RawAnswer, Source, UpdateAction, _isMultiLine, MaxLength, TitleKey, parent);
                // Runs after construction, so the assignment reaches ImmediateChanged and the
                // update action. A stored empty string is replaced too, and becomes null when
                // DefaultValue is unset.
                if (string.IsNullOrEmpty(question.Value.Value))
                {
                    question.Value.Value = DefaultValue;
                }
                return question;
            }
        }
    }
}
