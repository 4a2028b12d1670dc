using System.Collections.Generic;
using System.Linq;
using MvvmCross.Plugin.FieldBinding;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    /// <summary>
    /// A questionnaire entry holding one bindable Value. Validate runs the value's validators and
    /// shows the first error in Error; once an error is shown, every change validates again so the
    /// error goes away as soon as the value is fixed. Each change of the value is reported to the
    /// tree.
    /// </summary>
    public abstract class BaseMvxQuestion<T> : QuestionnaireEntry
    {
        protected BaseMvxQuestion(IQuestionnaireEntry parent, T value = default) : base(parent)
        {
            Value = new QuestionField<T>(value, OnValueChanged);
        }

        public QuestionField<T> Value { get; }

        public INC<ValidationError> Error { get; } = new NC<ValidationError>();

        private void OnValueChanged()
        {
            if (Error.Value != null)
            {
                ValidateSelf();
            }
            TriggerChangedEvent();
        }

        public override IEnumerable<QuestionValidationError> Validate()
        {
            var errors = Value.Validate();
            Error.Value = errors.FirstOrDefault();
            return errors.Select(e => new QuestionValidationError(this, e)).ToList();
        }

        public override void ValidateSelf()
        {
            Error.Value = Value.Validate().FirstOrDefault();
        }
    }
}
