/*
 * Wraps one stored questionnaire answer as an editable nullable date or date-time field. The
 * constructor reads the raw answer string through an AnswerSource and parses it by its length.
 * Each immediate change of Value runs the update action it was given. The date can be set through
 * a popup picker, checked against another date field, or written back to the raw answer in the
 * format that Parse reads. Three nested blueprints build the field: the plain one, the date-time
 * one, and one that fills in today's date when no answer is stored.
 */
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Plugin.FieldBinding;
using BelviNix.Core.Commands;
using BelviNix.Core.Extensions;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Merged.Interfaces;
using BelviNix.Core.Models.ViewItems.Questionnaire.Validators;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using BelviNix.Core.Services.Popup;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnaireDateInput : BaseMvxQuestion<DateTime?>, ITallevioSaveableQuestion
    {
        /// <summary>
        /// Takes this field's date and the other field's date, either of which may be null, and
        /// returns the ValidationError that ConnectOtherDateField stores in Warning.
        /// </summary>
        public delegate ValidationError DateValidator(DateTime? thisDate, DateTime? otherDate);

        private readonly Action _updateAction;
        public bool IsDateTime;
        /// <summary>
        /// A Codtr of exactly "0" locks the field; any other value, null included, leaves it
        /// editable.
        /// </summary>
        public bool IsEditable => RawAnswer.Codtr != "0";
        public string Format => IsDateTime ? "TALLEVIO_DateTime" : "TALLEVIO_Date";
        public string SetDateText => EventedLanguageBinder.Default.GetText("questionnaire_general_setdatetext");

        /// <summary>
        /// Kept apart from the validators on Value and only written by the handler from
        /// ConnectOtherDateField, so it stays at its initial state until one of the connected dates
        /// changes.
        /// </summary>
        public readonly INC<ValidationError> Warning = new NC<ValidationError>();

        public AnswerSource Source { get; set; }

        public QuestionnaireDateInput(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, AnswerSource source, Action updateAction, Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent) : base(parent, Parse(source.Get(rawAnswer)))
        {
            Source = source.NotNull();
            RawQuestion = rawQuestion;
            RawAnswer = rawAnswer;
            _updateAction = updateAction;
            Value.Value = Parse(source.Get(rawAnswer));
            // Subscribed after the stored answer has been assigned, so loading the answer does not
            // run the update action.
            Value.ImmediateChanged += Value_Changed;
            // Mandatory questions get an extra validator that rejects a null date.
            if (RawQuestion.Muss)
                Value.AddValidator(new MandatoryFieldValidator<DateTime?>("questionnaire_general_FieldMustNotBeEmpty"));
        }

        /// <summary>
        /// The same handler is attached to both fields, so Warning on this field is recomputed when
        /// either date changes; the other field's Warning is not touched. Handlers are never
        /// detached, and calling this twice for the same pair runs the validator twice per change.
        /// </summary>
        public void ConnectOtherDateField(QuestionnaireDateInput other, DateValidator validator)
        {
            var validate = new EventHandler((sender, evt) =>
            {
                Warning.Value = validator(Value.Value, other.Value.Value);
            });
            other.Value.Changed += validate;
            Value.Changed += validate;
        }

        /// <summary>
        /// Strings of 10 characters or fewer are read as dates and longer ones as date-times:
        /// "05.12.2024" (10) is a date and "05.3.2024 14:30" (15) is a date-time. A string in
        /// neither format gives null instead of throwing.
        /// </summary>
        private static DateTime? Parse(string wert)
        {
            if (wert == null) return null;
            return wert.Length <= 10 ? ParseDate(wert) : ParseDateTime(wert);
        }

        private static DateTime? ParseDateTime(string wert)
        {
            // "dd" needs a two-digit day, while "M" takes a month of one or two digits.
            if (DateTime.TryParseExact(wert, "dd.M.yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var date))
                return date;
            return null;
        }

        private static DateTime? ParseDate(string wert)
        {
            if (DateTime.TryParseExact(wert, "dd.M.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var date))
                return date;
            return null;
        }

        public class Blueprint : TallevioQuestionBlueprint<DateTime?>
        {
            /// <summary>
            /// Defaults to AnswerSource.Wert; the other two blueprints keep the Source their base
            /// blueprint provides.
            /// </summary>
            public AnswerSource Source { get; set; } = AnswerSource.Wert;

            internal override BaseMvxQuestion<DateTime?> BuildInternal(Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent)
            {
                return new QuestionnaireDateInput(RawQuestion, RawAnswer, Source, UpdateAction, parent);
            }
        }

        #region validation
        private void Value_Changed(object sender, EventArgs e)
        {
            _updateAction();
        }
        #endregion

        public class DateTimeBlueprint : TallevioQuestionBlueprint<DateTime?>
        {
            /// <summary>
            /// IsDateTime is set after the constructor has run, so the stored answer is still
            /// parsed by its length; the flag only changes the picker and the format written back.
            /// </summary>
            internal override BaseMvxQuestion<DateTime?> BuildInternal(Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent)
            {
                return new QuestionnaireDateInput(RawQuestion, RawAnswer, Source, UpdateAction, parent)
                {
                    IsDateTime = true
                };
            }
        }

        public class AutofillBlueprint : TallevioQuestionBlueprint<DateTime?>
        {
            internal override BaseMvxQuestion<DateTime?> BuildInternal(Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent)
            {
                var question = new QuestionnaireDateInput(RawQuestion, RawAnswer, Source, UpdateAction, parent);
                // An empty answer is replaced with today's date at midnight. The constructor has
                // already attached Value_Changed at that point, so this change reaches the same
                // handler as a user edit.
                if (!question.Value.Value.HasValue)
                {
                    question.Value.Value = DateTime.Now.Date;
                }
                return question;
            }
        }

        #region ui additions

        public string Title => RawQuestion.CompleteTitle();

        public string Hint => RawQuestion.CompleteAnswerDescription();

        /// <summary>
        /// A new command instance is created on each read of the property.
        /// </summary>
        public IMvxAsyncCommand PickerCommand => new TallevioAsyncCommand(OpenPicker);


        /// <summary>
        /// The popup service is resolved on every call. The current value is passed as the picker's
        /// starting point, and a cancelled picker is only logged, which leaves Value unchanged.
        /// </summary>
        private async Task OpenPicker()
        {
            var service = MvvmCross.Mvx.IoCProvider.Resolve<IPopupService>();
            try
            {
                if (IsDateTime)
                {
                    Value.Value = await service.PickDateTime(Value.Value).AnyContext();
                }
                else
                {
                    Value.Value = await service.PickDate(Value.Value).AnyContext();
                }
            }
            catch (TaskCanceledException e)
            {
                Logger.Info(e.Message);
            }
        }
        #endregion

        #region convert

        public BasisFrage RawQuestion { get; }
        public BasisAbklaerung RawAnswer { get; }
        public BasisAbklaerung PrepareRawAnswer()
        {
            // Date-time answers are written as "dd.M.yyyy HH:mm" and date answers as "dd.M.yyyy",
            // in the invariant culture that Parse reads, for example "05.3.2024 14:30". Parse must
            // keep accepting these formats. A null value writes null.
            if (IsDateTime)
                Source.Set(RawAnswer, Value.Value?.ToString("dd.M.yyyy HH:mm", CultureInfo.InvariantCulture));
            else
                Source.Set(RawAnswer, Value.Value?.ToString("dd.M.yyyy", CultureInfo.InvariantCulture));
            // Returns the same RawAnswer instance that Source.Set has just updated.
            return RawAnswer;
        }
        #endregion

        /// <summary>
        /// Writes the string to the raw answer as it is, without touching Value and without the
        /// formatting that PrepareRawAnswer applies.
        /// </summary>
        public void SetAnswerValue(String value)
        {
            Source.Set(RawAnswer, value);
        }
    }
}
