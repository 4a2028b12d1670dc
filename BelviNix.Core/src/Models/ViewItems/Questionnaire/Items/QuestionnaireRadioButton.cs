/*
 * A radio-button question item. It takes its initial selection from one answer column and offers
 * the options parsed from the question's Inhalt. It writes the chosen key back into the shared
 * answer record on save. The nested Blueprint supplies question, answer, source and update action
 * and builds the item under a parent entry. Every value change calls the update action
 * immediately, and a required question gets a validator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BelviNix.Core.Extensions;
using BelviNix.Core.Models.Database.User.Questionnaire;
using MvvmCross.Commands;
using Prinonor.Common;
using Prinonor.Questionnaire.MvvmCross.Fields;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    /// <summary>
    /// Single choice among the options in the question's Inhalt ("1=weiblich,2=männlich"). Value
    /// is the chosen option's key, null while nothing is chosen.
    /// </summary>
    public class QuestionnaireRadioButton : BaseMvxQuestion<string>, ITallevioSaveableQuestion
    {
        private readonly Action _updateAction;

        /// <summary>
        /// source.NotNull() runs inside the base call because the base needs the initial value. The
        /// other arguments are checked in the body afterwards.
        /// </summary>
        public QuestionnaireRadioButton(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, AnswerSource source, Action updateAction, Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent) : base(parent, source.NotNull().Get(rawAnswer))
        {
            RawQuestion = rawQuestion.NotNull();
            RawAnswer = rawAnswer.NotNull();
            Source = source;
            _updateAction = updateAction.NotNull();
            Options = ParseOptions(rawQuestion.Inhalt);
            // ImmediateChanged also fires when DeleteSelectionCommand clears the value, so the
            // update action sees every edit.
            Value.ImmediateChanged += (sender, e) => _updateAction();
            if (RawQuestion.Muss)
                Value.AddValidator(new MandatoryFieldValidator<string>("questionnaire_general_FieldMustNotBeEmpty"));
        }

        public BasisFrage RawQuestion { get; }
        public BasisAbklaerung RawAnswer { get; }
        public AnswerSource Source { get; set; }
        /// <summary>
        /// Codtr "0" marks a locked answer. Every other code, null included, counts as editable.
        /// </summary>
        public bool IsEditable => RawAnswer.Codtr != "0";

        public IReadOnlyList<Option> Options { get; }

        /// <summary>
        /// Null when Inhalt yields no options.
        /// </summary>
        public string LastOptionKey => Options.LastOrDefault()?.Key;

        public ICommand DeleteSelectionCommand => new MvxCommand(() => Value.Value = null);

        public string Title => RawQuestion.CompleteTitle();

        public string Hint => RawQuestion.CompleteAnswerDescription();

        /// <summary>
        /// For example, "1=weiblich,2=männlich" gives keys 1 and 2 with their texts. "a,,b" drops
        /// the empty entry and uses a and b as both key and text. "x=y=z" splits once, giving key x
        /// and text y=z. Null gives an empty list.
        /// </summary>
        private static List<Option> ParseOptions(string content)
        {
            return (content ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(option => option.Split(new[] { '=' }, 2))
                .Select(parts => new Option(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : parts[0].Trim()))
                .ToList();
        }

        /// <summary>
        /// Writes the current selection, null if none, into the shared RawAnswer and returns that
        /// same instance, so callers get the changed record.
        /// </summary>
        public BasisAbklaerung PrepareRawAnswer()
        {
            Source.Set(RawAnswer, Value.Value);
            return RawAnswer;
        }

        /// <summary>
        /// Writes straight to the record without touching Value, so the shown selection and the
        /// record differ until the next PrepareRawAnswer.
        /// </summary>
        public void SetAnswerValue(string value)
        {
            Source.Set(RawAnswer, value);
        }

        public class Option
        {
            public Option(string key, string text)
            {
                Key = key;
                Text = text;
            }

            public string Key { get; }
            public string Text { get; }
        }

        public class Blueprint : TallevioQuestionBlueprint<string>
        {
            internal override BaseMvxQuestion<string> BuildInternal(Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent)
            {
                return new QuestionnaireRadioButton(RawQuestion, RawAnswer, Source, UpdateAction, parent);
            }
        }
    }
}
