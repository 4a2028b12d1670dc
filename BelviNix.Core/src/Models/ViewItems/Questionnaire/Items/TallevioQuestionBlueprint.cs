using System;
using System.Collections.Generic;
using BelviNix.Core.Models.Database.User.Questionnaire;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.Fields;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    /// <summary>
    /// Template of an item bound to one question and its answer. The preparer fills in the
    /// question, the answer and the update action before the item is built; Source says which
    /// column of the answer the item uses.
    /// </summary>
    public abstract class TallevioQuestionBlueprint : IQuestionnaireEntryBlueprint
    {
        public BasisFrage RawQuestion { get; set; }

        public BasisAbklaerung RawAnswer { get; set; }

        public AnswerSource Source { get; set; } = AnswerSource.Wert;

        public Action UpdateAction { get; set; }

        public abstract IQuestionnaireEntry Build(IQuestionnaireEntry parent);
    }

    /// <summary>
    /// Adds Validators to the built item's value.
    /// </summary>
    public abstract class TallevioQuestionBlueprint<T> : TallevioQuestionBlueprint
    {
        public List<IValueValidator<T>> Validators { get; } = new List<IValueValidator<T>>();

        internal abstract BaseMvxQuestion<T> BuildInternal(IQuestionnaireEntry parent);

        public override IQuestionnaireEntry Build(IQuestionnaireEntry parent)
        {
            var question = BuildInternal(parent);
            Validators.ForEach(question.Value.AddValidator);
            return question;
        }
    }

    /// <summary>
    /// For items whose text is parsed; ParsedWarningValidators check the parsed value and give
    /// warnings that do not block completion.
    /// </summary>
    public abstract class TallevioQuestionBlueprint<T, TParsed> : TallevioQuestionBlueprint<T>
    {
        public List<IValueValidator<TParsed>> ParsedWarningValidators { get; } = new List<IValueValidator<TParsed>>();
    }
}
