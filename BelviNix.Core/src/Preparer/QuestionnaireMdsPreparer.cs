/*
 * Configures the shared preparer pipeline for the MDS answer type. The constructor supplies a
 * pipeline that nests a lookup by question id and a customizer table keyed by code or content
 * matcher inside overwritable and fallback wrappers. For each question the two overrides call
 * their base step first and then add to it: PrepareRawAnswer writes the patient's names into
 * question 1, and PrepareBlueprint passes TallevioQuestionBlueprint items to UseExtension1
 * together with the id set held in the class.
 */
using System.Collections.Generic;
using Prinonor.Questionnaire.Blueprint;
using BelviNix.Core.Models.Database;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using static BelviNix.Core.Models.ViewItems.Questionnaire.Items.QuestionnaireDateInput;
using BelviNix.Core.Preparer.QuestionMatcher;
using BelviNix.Core.Preparer.QuestionMatcher.ContentTypeMatcher;

namespace BelviNix.Core.Preparer
{
    /// <summary>
    /// Preparer for the MDS questionnaire. It pins several questions by id and adds plausibility
    /// warnings for two measurements.
    /// </summary>
    public class QuestionnaireMdsPreparer : QuestionnaireBasePreparer<RaiAbklaerungMds>
    {
        /// <summary>
        /// Question ids whose blueprint is passed to UseExtension1 in PrepareBlueprint.
        /// </summary>
        private readonly HashSet<long> _extension1Fields = new HashSet<long>
        {
            60, 61, 62, 63, 64, 65, 66, 67,
            68, 102, 103, 104, 175, 203,
            204, 206, 207, 235
        };

        /// <summary>
        /// Ids 202 and 205 get an AutofillBlueprint and id 2 gets a plain Blueprint. L1a and L1b
        /// get NumberBetweenWarning with bounds 100 and 190, and 40 and 100.
        /// QuestionnaireMdsPreparerV3 reuses these same bounds and message keys under the codes K1a
        /// and K1b. Ids 206 and 207 are in both the id map and _extension1Fields.
        /// </summary>
        public QuestionnaireMdsPreparer() : base(
            new FallbackQuestionPreparer(
                new OverwritableQuestionPreparer(
                    new IdMappedQuestionPreparer
                    {
                        {1, new ActionQuestionPreparer(Blueprints.SurnameLastnameFallnummer)},
                        {2, new ActionQuestionPreparer(new Blueprint())},
                        {207, new ActionQuestionPreparer(Blueprints.PersonalFunctionAduaMds)},
                        {206, new ActionQuestionPreparer(Blueprints.Signature)},
                        {202, new ActionQuestionPreparer(new AutofillBlueprint())},
                        {205, new ActionQuestionPreparer(new AutofillBlueprint())}
                    },
                    new QuestionCustomizerPreparer
                    {
                        {"L1a", new ActionQuestionPreparer(Blueprints.NumberBetweenWarning(100, 190, false, "questionnaire_mds_validation_l1a"))},
                        {"L1b", new ActionQuestionPreparer(Blueprints.NumberBetweenWarning(40, 100, false, "questionnaire_mds_validation_l1b"))},
                        {"P1", new ActionQuestionPreparer(Blueprints.SingleDigitInt)},
                        {"S2", new ActionQuestionPreparer(Blueprints.Signature)},
                        {new DetailedDefinitionMatcher(), new ActionQuestionPreparer(Blueprints.DetailedDefinition)},
                        {new EmptyTitleMatcher(), new SkipQuestionPreparer()},
                        {new LongtextMatcher(), new ActionQuestionPreparer(Blueprints.FreeText(500))},
                        {new DatetimeMatcher(), new ActionQuestionPreparer(Blueprints.DateTime)},
                        {new DateTextMatcher(), new ActionQuestionPreparer(Blueprints.DateAndText)},
                        {new IntegerQuestionMatcher(), new ActionQuestionPreparer(Blueprints.SingleDigitInt)},
                        {new FloatQuestionMatcher(), new ActionQuestionPreparer(Blueprints.FloatInput)},
                        {new RadioButtonAndTextQuestionMatcher(), new ActionQuestionPreparer(Blueprints.RadiobuttonAndText)}
                    })))
        {
        }

        /// <summary>
        /// Reads parameter.Patient only for question 1, so a null Patient throws there and nowhere
        /// else in this override. Every other id leaves this step with only the base changes.
        /// </summary>
        protected override void PrepareRawAnswer(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            // The base runs first, so the patient names below take precedence over what it wrote.
            base.PrepareRawAnswer(rawQuestion, rawAnswer, parameter);

            // Question 1 is pre-filled with the patient's first name in Extension1 and last name
            // in Extension2.
            if (rawQuestion.Id == 1)
            {
                // The home survey preparer writes the same two values for its own question 1,
                // which also uses the SurnameLastnameFallnummer blueprint.
                rawAnswer.Extension1 = parameter.Patient.Firstname;
                rawAnswer.Extension2 = parameter.Patient.Lastname;
            }
        }

        /// <summary>
        /// Runs after the base step, so UseExtension1 receives the blueprint in the state the base
        /// left it.
        /// </summary>
        protected override void PrepareBlueprint(IQuestionnaireEntryBlueprint item, BasisFrage rawQuestion,
            BasisAbklaerung rawAnswer)
        {
            // Only TallevioQuestionBlueprint items are passed to UseExtension1.
            base.PrepareBlueprint(item, rawQuestion, rawAnswer);

            if (item is TallevioQuestionBlueprint tallevioQuestionBlueprint)
            {
                // The full id set goes along with the raw question, so adding an id to
                // _extension1Fields is enough to include that question.
                UseExtension1(tallevioQuestionBlueprint, rawQuestion, _extension1Fields);
            }
        }
    }
}
