/*
 * A checkbox question item bound to one answer column, converting between stored text and a bool.
 * The nested Blueprint builds it under a parent entry, and each value change calls the update
 * action at once.
 */
using System;
using BelviNix.Core.Extensions;
using BelviNix.Core.Models.Database.User.Questionnaire;
using Prinonor.Common;
using Prinonor.Questionnaire.MvvmCross.Fields;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    /// <summary>
    /// Yes/no tick stored as "1" (ticked) or "0"; a required one must be ticked.
    /// </summary>
    public class QuestionnaireSingleCheckbox : BaseMvxQuestion<bool>, ITallevioSaveableQuestion
    {
        private readonly Action _updateAction;

        /// <summary>
        /// Only the exact text "1" starts ticked. Null, "0" or any other text start unticked.
        /// </summary>
        public QuestionnaireSingleCheckbox(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, AnswerSource source, Action updateAction, Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent) : base(parent, source.NotNull().Get(rawAnswer) == "1")
        {
            RawQuestion = rawQuestion.NotNull();
            RawAnswer = rawAnswer.NotNull();
            Source = source;
            _updateAction = updateAction.NotNull();
            Value.ImmediateChanged += (sender, e) => _updateAction();
            if (RawQuestion.Muss)
                Value.AddValidator(new MandatoryFieldValidator<bool>("questionnaire_general_FieldMustNotBeEmpty"));
        }

        public BasisFrage RawQuestion { get; }
        public BasisAbklaerung RawAnswer { get; }
        public AnswerSource Source { get; set; }
        public bool IsEditable => RawAnswer.Codtr != "0";

        public string Title => RawQuestion.CompleteTitle();

        public BasisAbklaerung PrepareRawAnswer()
        {
            // Always writes "1" or "0", so saving an untouched item turns a null column into "0".
            Source.Set(RawAnswer, Value.Value ? "1" : "0");
            return RawAnswer;
        }

        public void SetAnswerValue(string value)
        {
            Source.Set(RawAnswer, value);
        }

        public class Blueprint : TallevioQuestionBlueprint<bool>
        {
            internal override BaseMvxQuestion<bool> BuildInternal(Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent)
            {
                return new QuestionnaireSingleCheckbox(RawQuestion, RawAnswer, Source, UpdateAction, parent);
            }
        }
    }
}
