/*
 * Configures question preparation for the RaiAbklaerungMds questionnaire by passing the base
 * preparer a chain made of an id map and a matcher table. Question 315 is mapped by id to
 * DateAndText. Codes K1a and K1b get numeric range warnings, two code pairs get name blueprints,
 * and content-type matchers cover the remaining questions. After the base step,
 * TallevioQuestionBlueprint items get Extension1 handling for a fixed set of ten ids.
 */
using System.Collections.Generic;
using Prinonor.Questionnaire.Blueprint;
using BelviNix.Core.Models.Database;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using BelviNix.Core.Preparer.QuestionMatcher;
using BelviNix.Core.Preparer.QuestionMatcher.ContentTypeMatcher;
// ReSharper disable ArrangeObjectCreationWhenTypeEvident

namespace BelviNix.Core.Preparer
{
   public class QuestionnaireMdsPreparerV3 : QuestionnaireBasePreparer<RaiAbklaerungMds>
    {
        /// <summary>
        /// Ten question ids handed to UseExtension1 in PrepareBlueprint. Only membership is
        /// checked, so the order of the initializer does not matter.
        /// </summary>
        private readonly HashSet<long> extension1Fields = new HashSet<long>()
        {
            1, 2, 7, 8, 9, 11, 12, 13, 16, 314
        };

        public QuestionnaireMdsPreparerV3() : base(
            new FallbackQuestionPreparer(
                new OverwritableQuestionPreparer(
                    new IdMappedQuestionPreparer
                    {
                        {315, new ActionQuestionPreparer(Blueprints.DateAndText)}
                    },
                    new QuestionCustomizerPreparer
                    {
                        {"K1a", new ActionQuestionPreparer(Blueprints.NumberBetweenWarning(100, 190, false, "questionnaire_mds_validation_l1a"))},
                        {"K1b", new ActionQuestionPreparer(Blueprints.NumberBetweenWarning(40, 100, false, "questionnaire_mds_validation_l1b"))},
                        {("A1a", "iA1c"), new ActionQuestionPreparer(Blueprints.LastNameInExtension1)},
                        {("A1b", "iA1a"), new ActionQuestionPreparer(Blueprints.FirstNameToExt1)},
                        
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

        protected override void PrepareBlueprint(IQuestionnaireEntryBlueprint item, BasisFrage rawQuestion,
            BasisAbklaerung rawAnswer)
        {
            // The base runs before the Extension1 handling, which applies only to
            // TallevioQuestionBlueprint items.
            base.PrepareBlueprint(item, rawQuestion, rawAnswer);

            if (item is TallevioQuestionBlueprint tallevioQuestionBlueprint)
            {
                // Passes the question together with extension1Fields, the ten ids listed above.
                UseExtension1(tallevioQuestionBlueprint, rawQuestion, extension1Fields);
            }
        }
    }
}
