/*
 * Configures question preparation for the RaiAbklaerungHw questionnaire. It hands the base
 * preparer a nested chain made of an id map for question 1 and a table that pairs matchers or
 * literal question codes with the preparer each match receives. Five shared code matchers do
 * double duty: they decide which questions count as grouped, and they build the RoomGroup
 * blueprints for codes U031a to U031e. After the base work, question 1's answer receives the
 * patient's first and last name, and TallevioQuestionBlueprint items get Extension1 handling for a
 * fixed id set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Blueprint;
using BelviNix.Core.Models.Database;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using BelviNix.Core.Preparer.QuestionMatcher;
using BelviNix.Core.Preparer.QuestionMatcher.ContentTypeMatcher;
using BelviNix.Core.Preparer.QuestionMatcher.GroupSpecialCaseMatcher;

namespace BelviNix.Core.Preparer
{
    public class QuestionnaireHwPreparer : QuestionnaireBasePreparer<RaiAbklaerungHw>
    {
        /// <summary>
        /// These matchers are static so the same instances back both _groupMatcher and the
        /// RoomGroup blueprints in the constructor. Changing a code string here changes which
        /// questions are grouped and also what that room group is built from.
        /// </summary>
        private static readonly StartsWithQuestionMatcher livingAndBedroomMatcher = new StartsWithQuestionMatcher("U04");
        private static readonly StartsWithQuestionMatcher kitchenMatcher = new StartsWithQuestionMatcher("U05");
        private static readonly StartsWithQuestionMatcher bathroomMatcher = new StartsWithQuestionMatcher("U06");
        private static readonly StartsWithQuestionMatcher nebenRaeumeMatcher = new StartsWithQuestionMatcher("U07");
        private static readonly StartsWithQuestionMatcher aussenRaeumeMatcher = new StartsWithQuestionMatcher("U08");

        /// <summary>
        /// Question ids passed to UseExtension1 for TallevioQuestionBlueprint items. Because this
        /// is a set, a repeated id in the initializer would add nothing.
        /// </summary>
        private readonly HashSet<long> _extension1Fields = new HashSet<long>
        {
            18, 106,
        };

        private readonly List<IQuestionMatcher> _groupMatcher = new List<IQuestionMatcher>
        {
            livingAndBedroomMatcher,
            kitchenMatcher,
            bathroomMatcher,
            nebenRaeumeMatcher,
            aussenRaeumeMatcher,
        };

        /// <summary>
        /// Question 1 is handled by id, separately from the table below. The table mixes
        /// content-type matchers with literal codes such as U031a, U171 and U172, and each entry is
        /// paired with an ActionQuestionPreparer or SkipQuestionPreparer.
        /// </summary>
        public QuestionnaireHwPreparer() : base(
            new FallbackQuestionPreparer(
                new OverwritableQuestionPreparer(
                    new IdMappedQuestionPreparer
                    {
                        {1, new ActionQuestionPreparer(Blueprints.SurnameLastnameFallnummer)},
                    },
                    new QuestionCustomizerPreparer
                    {
                        {new EmptyTitleMatcher(), new SkipQuestionPreparer()},
                        {new DetailedDefinitionMatcher(), new ActionQuestionPreparer(Blueprints.DetailedDefinition)},
                        {new LongtextMatcher(), new ActionQuestionPreparer(Blueprints.FreeText(255))},
                        {new DatetimeMatcher(), new ActionQuestionPreparer(Blueprints.DateTime)},
                        {new DateTextMatcher(), new ActionQuestionPreparer(Blueprints.DateAndText)},
                        {"U031a", new ActionQuestionPreparer(Blueprints.RoomGroup(livingAndBedroomMatcher))},
                        {"U031b", new ActionQuestionPreparer(Blueprints.RoomGroup(kitchenMatcher))},
                        {"U031c", new ActionQuestionPreparer(Blueprints.RoomGroup(bathroomMatcher))},
                        {"U031d", new ActionQuestionPreparer(Blueprints.RoomGroup(nebenRaeumeMatcher))},
                        {"U031e", new ActionQuestionPreparer(Blueprints.RoomGroup(aussenRaeumeMatcher))},
                        {new IntegerQuestionMatcher(), new ActionQuestionPreparer(Blueprints.SingleDigitInt)},
                        {new FloatQuestionMatcher(), new ActionQuestionPreparer(Blueprints.FloatInput)},
                        {new IntAndTextQuestionMatcher(), new ActionQuestionPreparer(Blueprints.IntAndText)},
                        {"U171", new ActionQuestionPreparer(Blueprints.Date)},
                        {"U172", new ActionQuestionPreparer(Blueprints.Signature)},
                        {new DateQuestionMatcher(), new ActionQuestionPreparer(Blueprints.Date)},
                        {new RadioButtonAndTextQuestionMatcher(), new ActionQuestionPreparer(Blueprints.RadiobuttonAndText)}
                    })))
        {
        }

        protected override bool IsQuestionInGroup(BasisFrage rawQuestion)
        {
            // Returns true when any of the five room matchers accepts the question. A question
            // that none of them accepts is treated as outside every group.
            return _groupMatcher.Any(matcher => matcher.Matches(rawQuestion));
        }

        protected override void PrepareRawAnswer(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            base.PrepareRawAnswer(rawQuestion, rawAnswer, parameter);

            // Id 1 is the same question the constructor maps to the SurnameLastnameFallnummer
            // blueprint. The names are assigned after the base call, so these values are what the
            // answer holds when this override returns.
            if (rawQuestion.Id == 1)
            {
                rawAnswer.Extension1 = parameter.Patient.Firstname;
                rawAnswer.Extension2 = parameter.Patient.Lastname;
            }
        }

        protected override void PrepareBlueprint(IQuestionnaireEntryBlueprint item, BasisFrage rawQuestion,
            BasisAbklaerung rawAnswer)
        {
            // Only TallevioQuestionBlueprint items get the Extension1 handling. Other blueprint
            // types keep the base result.
            base.PrepareBlueprint(item, rawQuestion, rawAnswer);

            if (item is TallevioQuestionBlueprint tallevioQuestionBlueprint)
            {
                // Passes the question together with the fixed id set {18, 106}.
                UseExtension1(tallevioQuestionBlueprint, rawQuestion, _extension1Fields);
            }
        }
    }
}
