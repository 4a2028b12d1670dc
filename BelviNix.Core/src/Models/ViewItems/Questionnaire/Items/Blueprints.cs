using System.Collections.Generic;
using System.Globalization;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Validators;
using BelviNix.Core.Preparer;
using BelviNix.Core.Preparer.QuestionMatcher;
using Prinonor.Questionnaire.Blueprint;
using PrepareAction = BelviNix.Core.Preparer.ActionQuestionPreparer.PrepareAction;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    /// <summary>
    /// The item templates the preparers choose from. Each call gives new blueprints, so one member
    /// can serve many questions. Items of a question that shows more than one item keep their
    /// extra text in Extension2; the names of question 1 use Extension1, Extension2 and Fallnummer.
    /// </summary>
    public static class Blueprints
    {
        public static IQuestionnaireEntryBlueprint Date(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new QuestionnaireDateInput.Blueprint();

        public static IQuestionnaireEntryBlueprint DateTime(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new QuestionnaireDateInput.DateTimeBlueprint();

        /// <summary>
        /// A date that must lie at least the given number of years back, e.g. a birth date.
        /// </summary>
        public static PrepareAction Age(int minimumYears)
            => (q, a, p) => new QuestionnaireDateInput.Blueprint { Validators = { new MinimumAgeValidator(minimumYears, "questionnaire_admin_validation_bb5age") } };

        public static IQuestionnaireEntryBlueprint SingleDigitInt(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new QuestionnaireIntInput.Blueprint();

        public static IQuestionnaireEntryBlueprint FloatInput(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new QuestionnaireFloatInput.Blueprint();

        /// <summary>
        /// A decimal input that warns (without blocking completion) when the number lies outside
        /// [min, max], and when it is missing only if warnWhenEmpty is set.
        /// </summary>
        public static PrepareAction NumberBetweenWarning(float min, float max, bool warnWhenEmpty, string warningKey)
            => (q, a, p) => new QuestionnaireFloatInput.Blueprint { ParsedWarningValidators = { new NumberBetweenValidator(min, max, warnWhenEmpty, warningKey) } };

        public static PrepareAction FreeText(int maxLength)
            => (q, a, p) => new QuestionnaireTextInput.Blueprint(true) { MaxLength = maxLength };

        public static IQuestionnaireEntryBlueprint DetailedDefinition(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new QuestionnaireTextInput.Blueprint(true);

        public static IQuestionnaireEntryBlueprint Signature(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new QuestionnaireTextInput.Blueprint { DefaultValue = $"{p.StaffObject.Firstname} {p.StaffObject.Lastname}" };

        public static IQuestionnaireEntryBlueprint PersonalFunctionAduaMds(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new QuestionnaireTextInput.Blueprint { DefaultValue = p.StaffObject.Function };

        public static IQuestionnaireEntryBlueprint FirstName(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new QuestionnaireTextInput.Blueprint { DefaultValue = p.Patient.Firstname };

        public static IQuestionnaireEntryBlueprint LastName(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new QuestionnaireTextInput.Blueprint { DefaultValue = p.Patient.Lastname };

        public static IQuestionnaireEntryBlueprint FirstNameToExt1(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new QuestionnaireTextInput.Blueprint { DefaultValue = p.Patient.Firstname, Source = AnswerSource.Extension1 };

        public static IQuestionnaireEntryBlueprint LastNameInExtension1(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new QuestionnaireTextInput.Blueprint { DefaultValue = p.Patient.Lastname, Source = AnswerSource.Extension1 };

        /// <summary>
        /// The client's first and last name and the case number.
        /// </summary>
        public static IEnumerable<IQuestionnaireEntryBlueprint> SurnameLastnameFallnummer(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new[]
            {
                new QuestionnaireTextInput.Blueprint { DefaultValue = p.Patient.Firstname, Source = AnswerSource.Extension1, TitleKey = "questionnaire_general_surname" },
                new QuestionnaireTextInput.Blueprint { DefaultValue = p.Patient.Lastname, Source = AnswerSource.Extension2, TitleKey = "questionnaire_general_lastname" },
                new QuestionnaireTextInput.Blueprint { Source = AnswerSource.Fallnummer, TitleKey = "questionnaire_general_CaseNumber" },
            };

        public static IEnumerable<IQuestionnaireEntryBlueprint> DateAndText(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new IQuestionnaireEntryBlueprint[] { new QuestionnaireDateInput.Blueprint(), AdditionalText() };

        public static IEnumerable<IQuestionnaireEntryBlueprint> IntAndText(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new IQuestionnaireEntryBlueprint[] { new QuestionnaireIntInput.Blueprint(), AdditionalText() };

        /// <summary>
        /// The options with a text that is always shown.
        /// </summary>
        public static IEnumerable<IQuestionnaireEntryBlueprint> CheckboxAndText(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => new IQuestionnaireEntryBlueprint[] { new QuestionnaireRadioButton.Blueprint(), AdditionalText() };

        /// <summary>
        /// The options with a text shown while the last option ("other") is chosen.
        /// </summary>
        public static IQuestionnaireEntryBlueprint RadiobuttonAndText(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p)
            => RadioWithText(q, a, p, null);

        /// <summary>
        /// The options with a text shown while the option with the given key is chosen.
        /// </summary>
        public static PrepareAction RadioAndText(int optionKey)
            => (q, a, p) => RadioWithText(q, a, p, optionKey.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Yes/no radio button whose "yes" shows the one text question the matcher names.
        /// </summary>
        public static PrepareAction DiagnosticGroup(IQuestionMatcher subQuestionMatcher)
            => (q, a, p) => new QuestionnaireDiagnosticGroup.Blueprint(q, Bound(new QuestionnaireRadioButton.Blueprint(), q, a, p), subQuestionMatcher);

        /// <summary>
        /// Radio button whose last option ("yes") shows the room's questions the matcher names.
        /// </summary>
        public static PrepareAction RoomGroup(IQuestionMatcher subQuestionMatcher)
            => (q, a, p) => new QuestionnaireChoiceGroup.Blueprint(Bound(new QuestionnaireRadioButton.Blueprint(), q, a, p), subQuestionMatcher);

        /// <summary>
        /// The question as a heading over the questions the matcher names; the preparer links the
        /// radio button that decides whether they are shown.
        /// </summary>
        public static PrepareAction Group(IQuestionMatcher subQuestionMatcher)
            => (q, a, p) => new QuestionnaireVariableGroup.Blueprint(new QuestionnaireTextOutput.Blueprint(q), subQuestionMatcher);

        private static QuestionnaireChoiceGroup.Blueprint RadioWithText(BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p, string shownForKey)
        {
            var group = new QuestionnaireChoiceGroup.Blueprint(Bound(new QuestionnaireRadioButton.Blueprint(), q, a, p), shownForKey: shownForKey);
            group.SubQuestions.Add(Bound(AdditionalText(), q, a, p));
            return group;
        }

        private static QuestionnaireTextInput.Blueprint AdditionalText()
            => new QuestionnaireTextInput.Blueprint { Source = AnswerSource.Extension2, TitleKey = "questionnaire_general_Remarks" };

        /// <summary>
        /// Blueprints inside a group are not seen by the preparer's loop, so they are bound here.
        /// </summary>
        private static T Bound<T>(T blueprint, BasisFrage q, BasisAbklaerung a, QuestionnairePrepareParameter p) where T : TallevioQuestionBlueprint
        {
            blueprint.RawQuestion = q;
            blueprint.RawAnswer = a;
            blueprint.UpdateAction = p.UpdateAction;
            return blueprint;
        }
    }
}
