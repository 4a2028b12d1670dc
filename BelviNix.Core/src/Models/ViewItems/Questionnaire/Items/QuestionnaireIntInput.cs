/*
 * Wraps one raw answer record as an editable whole-number question. The constructor reads the
 * stored text through the answer source and hooks ParsedValue changes to the update action. It
 * also evaluates the warning validators against the parsed value and adds a mandatory check for
 * required questions. PrepareRawAnswer writes the current text back through the same source. The
 * nested Blueprint builds the field from its record, source, action and warning validators.
 */
using BelviNix.Core.Extensions;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Validators;
using Prinonor.Common;
using Prinonor.Questionnaire.MvvmCross.Fields;
using System;
using System.Collections.Generic;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    /// <summary>
    /// Whole-number question with the same structure as the decimal input. Here all constructor
    /// arguments are checked for null, including the update action.
    /// </summary>
    public class QuestionnaireIntInput : IntParsingQuestion, ITallevioSaveableQuestion
    {
        private readonly Action _updateAction;
        public readonly ValidationNc<int?> Warning;

        public AnswerSource Source { get; set; }

        public QuestionnaireIntInput(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, AnswerSource source, Action updateAction, List<IValueValidator<int?>> warningValidators, Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent) : base(parent, "questionnaire_validation_novalue", source.Get(rawAnswer))
        {
            RawQuestion = rawQuestion.NotNull();
            RawAnswer = rawAnswer.NotNull();
            // ParsedValue_Changed calls this action directly on every parsed change, with no check
            // of its own.
            _updateAction = updateAction.NotNull();
            Source = source.NotNull();
            ParsedValue.ImmediateChanged += ParsedValue_Changed;
            // Warnings are computed from the parsed value and validated once at construction, so
            // preloaded answers show them straight away.
            Warning = new ValidationNc<int?>(ParsedValue, warningValidators);
            Warning.Validate();
            // The mandatory check is attached to the text Value, not ParsedValue, so it tests
            // whether anything was typed.
            if (RawQuestion.Muss)
                Value.AddValidator(new MandatoryFieldValidator<string>("questionnaire_general_FieldMustNotBeEmpty"));
        }
        /// <summary>
        /// Read-only only when Codtr is exactly "0"; null or any other value keeps the field
        /// editable.
        /// </summary>
        public bool IsEditable => RawAnswer.Codtr != "0";

        #region validation
        private void ParsedValue_Changed(object sender, EventArgs e)
        {
            _updateAction();
        }
        #endregion

        #region convert

        public BasisFrage RawQuestion { get; }
        public BasisAbklaerung RawAnswer { get; }
        public BasisAbklaerung PrepareRawAnswer()
        {
            // Stores the entered text unchanged.
            Source.Set(RawAnswer, Value.Value);
            return RawAnswer;
        }
        /// <summary>
        /// Writes the given text straight to the record and leaves Value as it is, so what the
        /// field shows does not change.
        /// </summary>
        public void SetAnswerValue(String value)
        {
            Source.Set(RawAnswer, value);
        }
        #endregion

        public class Blueprint : TallevioQuestionBlueprint<string, int?>
        {
            internal override BaseMvxQuestion<string> BuildInternal(Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent)
            {
                return new QuestionnaireIntInput(RawQuestion, RawAnswer, Source, UpdateAction, ParsedWarningValidators, parent);
            }
        }

        #region ui additions

        public string Hint => RawQuestion.CompleteAnswerDescription();

        public string Title => RawQuestion.CompleteTitle();
        #endregion
    }
}
