/*
 * Wraps one stored answer as a text field that is parsed into a nullable float. Hard validators
 * run on the raw text and depend on the question's content type and on whether it is mandatory.
 * Separate warning validators run on the parsed value. Each immediate change of the parsed value
 * runs the update action. Saving writes back the raw text, not the parsed number.
 */
using BelviNix.Core.Extensions;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Merged.Interfaces;
using BelviNix.Core.Models.ViewItems.Questionnaire.Validators;
using Prinonor.Common;
using Prinonor.Questionnaire.MvvmCross.Fields;
using System;
using System.Collections.Generic;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireFloatInput : FloatParsingQuestion, ITallevioSaveableQuestion
    {
        private readonly Action _updateAction;
        /// <summary>
        /// Checks ParsedValue against the warning validators from the blueprint. It is kept apart
        /// from the validators on Value, so warnings do not block the raw text from being accepted.
        /// </summary>
        public readonly ValidationNc<float?> Warning;

        public AnswerSource Source { get; set; }

        /// <summary>
        /// The base receives the error key and the stored answer string as its starting text.
        /// </summary>
        public QuestionnaireFloatInput(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, AnswerSource answerSource, Action updateAction, List<IValueValidator<float?>> warningValidators, Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent) : base(parent, "questionnaire_validation_novalue", answerSource.Get(rawAnswer))
        {
            Source = answerSource.NotNull();
            RawQuestion = rawQuestion;
            RawAnswer = rawAnswer;
            _updateAction = updateAction;
            ParsedValue.ImmediateChanged += ParsedValue_Changed;
            Warning = new ValidationNc<float?>(ParsedValue, warningValidators);
            // Validated once here, so a stored answer shows its warnings before any edit.
            Warning.Validate();
            AddValidators();
        }

        public bool IsEditable => RawAnswer.Codtr != "0";

        private void AddValidators()
        {
            // Float questions always get the float format validator, and empty input passes only
            // when the question is not mandatory. For other content types, only mandatory
            // questions get a check, and it only tests for emptiness.
            if (RawQuestion.GetContentType() == ContentType.Float)
            {
                if (RawQuestion.Muss)
                {
                    var floatValidator = new FloatDefinitionValidator("questionnaire_general_FloatFieldContainsInvalidCharError", "questionnaire_general_FloatFieldTooLongError")
                    {
                        IsEmptyValueValid = false,
                    };
                    Value.AddValidator(floatValidator);
                }
                else
                {
                    var floatValidator = new FloatDefinitionValidator("questionnaire_general_FloatFieldContainsInvalidCharError", "questionnaire_general_FloatFieldTooLongError")
                    {
                        IsEmptyValueValid = true,
                    };
                    Value.AddValidator(floatValidator);
                }
            }
            else
            {
                if (RawQuestion.Muss)
                    Value.AddValidator(new MandatoryFieldValidator<string>("questionnaire_general_FieldMustNotBeEmpty"));
            }
        }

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
            // The raw text is saved as typed rather than the parsed float, so the stored string
            // keeps the user's formatting.
            Source.Set(RawAnswer, Value.Value);
            return RawAnswer;
        }
        public void SetAnswerValue(String value)
        {
            Source.Set(RawAnswer, value);
        }
        #endregion

        public class Blueprint : TallevioQuestionBlueprint<string, float?>
        {
            internal override BaseMvxQuestion<string> BuildInternal(Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent)
            {
                // The parsed-value warning validators from the blueprint become the Warning
                // validators of the new field.
                return new QuestionnaireFloatInput(RawQuestion, RawAnswer, Source, UpdateAction, ParsedWarningValidators, parent);
            }
        }

        #region ui additions

        public string Hint => RawQuestion.CompleteAnswerDescription();

        public string Title => RawQuestion.CompleteTitle();
        #endregion
    }
}
