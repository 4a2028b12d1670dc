/*
 * Configures admin questionnaire preparation by passing the base class a chain of preparers: an
 * id-keyed map and a matcher list, both wrapped in OverwritableQuestionPreparer and then
 * FallbackQuestionPreparer. After the base Prepare builds the questionnaire, the override attaches
 * cross-question date validators to it. While blueprints are prepared, each
 * TallevioQuestionBlueprint is also passed to the base class's UseExtension1 along with a fixed
 * set of question ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviNix.Core.Models.Database.User.Questionnaire;
using Prinonor.Common.Extensions;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Validation;
using BelviNix.Core.Models.ViewItems.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using static BelviNix.Core.Models.ViewItems.Questionnaire.Items.QuestionnaireDateInput;
using BelviNix.Core.Preparer.QuestionMatcher;
using BelviNix.Core.Preparer.QuestionMatcher.ContentTypeMatcher;

namespace BelviNix.Core.Preparer
{
    public class QuestionnaireAdminPreparer : QuestionnaireBasePreparer<RaiAbklaerungAdmin>
    {
        // answer is saved in model as entry in columns ExtensionSAPN.ParIndex1
        private readonly HashSet<long> _extension1Fields = new HashSet<long>{ 3L, 4L, 5L, 6L, 7L, 9L, 10L, 11L, 14L, 16L, 20L, 21L, 32L, 36L, 37L, 38L, 43L, 44L, 45L, 50L, 51L, 52L, 56L, 57L, 58L, 62L, 63L, 64L, 68L, 69L, 70L, 76L, 89L, 109L, 137L, 138L, 141L, 144L, 145L, 147L, };

        /// <summary>
        /// Inside the customizer, order sets precedence. EmptyTitleMatcher is checked first, so an
        /// untitled question is skipped whatever its content type. The content-type matchers come
        /// before the code entries, so a GG1a1 question that DatetimeMatcher accepts gets the
        /// DateTime blueprint, not the autofill one. DateQuestionMatcher and
        /// RadioButtonAndTextQuestionMatcher sit last and catch only what no entry above them took.
        /// </summary>
        public QuestionnaireAdminPreparer()
            : base(new FallbackQuestionPreparer(new OverwritableQuestionPreparer(new IQuestionPreparer[]
            {
                new IdMappedQuestionPreparer
                {
                    [1] = new ActionQuestionPreparer(Blueprints.SurnameLastnameFallnummer),
                    [2] = new ActionQuestionPreparer(new QuestionnaireDateInput.Blueprint()),
                    [10] = new ActionQuestionPreparer(Blueprints.LastNameInExtension1),
                    [11] = new ActionQuestionPreparer(Blueprints.FirstName),
                },

                new QuestionCustomizerPreparer
                {
                    [new EmptyTitleMatcher()] = new SkipQuestionPreparer(),
                    [new DetailedDefinitionMatcher()] = new ActionQuestionPreparer(Blueprints.DetailedDefinition),
                    [new LongtextMatcher()] = new ActionQuestionPreparer(Blueprints.FreeText(500)),
                    [new DatetimeMatcher()] = new ActionQuestionPreparer(Blueprints.DateTime),
                    [new DateTextMatcher()] = new ActionQuestionPreparer(Blueprints.DateAndText),
                    [new IntegerQuestionMatcher()] = new ActionQuestionPreparer(Blueprints.SingleDigitInt),
                    [new FloatQuestionMatcher()] = new ActionQuestionPreparer(Blueprints.FloatInput),
                    [new CheckboxAndTextQuestionMatcher()] = new ActionQuestionPreparer(Blueprints.CheckboxAndText),
                    
                    // BB51 should always be a radiobutton with an int (validate with age) and an "other" field
                    ["BB51"] = new ActionQuestionPreparer(Blueprints.Age(20)),

                    // GG1 are date + name fields that can be automatically filled from other data
                    ["GG1a1"] = new ActionQuestionPreparer(new QuestionnaireDateInput.AutofillBlueprint()),
                    ["GG1b1"] = new ActionQuestionPreparer(new QuestionnaireDateInput.AutofillBlueprint()),
                    ["GG1c1"] = new ActionQuestionPreparer(new QuestionnaireDateInput.AutofillBlueprint()),

                    ["GG1a2"] = new ActionQuestionPreparer(Blueprints.Signature),
                    ["GG1b2"] = new ActionQuestionPreparer(Blueprints.Signature),
                    ["GG1c2"] = new ActionQuestionPreparer(Blueprints.Signature),

                    ["GG1a3"] = new ActionQuestionPreparer(Blueprints.PersonalFunctionAduaMds),
                    ["GG1b3"] = new ActionQuestionPreparer(Blueprints.PersonalFunctionAduaMds),
                    ["GG1c3"] = new ActionQuestionPreparer(Blueprints.PersonalFunctionAduaMds),

                    // Adua von RAI Admin has no "heute" checkboxes -> all dates have to be inputted by user
                    [new DateQuestionMatcher()] = new ActionQuestionPreparer(Blueprints.Date),

                    // RadioButtonAndTextQuestionMatcher : otherwise "sonstige" questions are not recognized
                    [new RadioButtonAndTextQuestionMatcher()] = new ActionQuestionPreparer(Blueprints.RadiobuttonAndText),
                },
            })))
        { }

        /// <summary>
        /// The base result is awaited in full before FillSpecialDates runs, because the date
        /// validators are wired into that finished questionnaire.
        /// </summary>
        public override async Task<TallevioQuestionnaire> Prepare(QuestionnairePrepareParameter toPrepare, CancellationToken ct = default)
        {
            var result = await base.Prepare(toPrepare, ct).AnyContext();
            FillSpecialDates(toPrepare, result);
            return result;
        }

        /// <summary>
        /// Each validator returns null for a valid pair and a ValidationError otherwise, and a
        /// missing date on either side counts as invalid. For the first rule, a on day 10 and b on
        /// day 12 gives a &lt;= b, so the result is null. For the second rule, b on day 10 moves
        /// the limit to day 7: a on day 7 passes, while a on day 8 yields
        /// questionnaire_admin_validation_bb5.
        /// </summary>
        private static void FillSpecialDates(QuestionnairePrepareParameter toPrepare, TallevioQuestionnaire questionnaire)
        {
            // AA11 dates must be before GG21 dates
            ConnectDates(questionnaire, new SpecialCaseQuestionMatcher("AA11"), new SpecialCaseQuestionMatcher("GG21"),
                new DateValidator((a, b) => (a.HasValue && b.HasValue && a <= b) ? null : new ValidationError("questionnaire_admin_validation_aa1")));

            // BB51 dates must be at least 3 days before AA11
            ConnectDates(questionnaire, new SpecialCaseQuestionMatcher("BB51"), new SpecialCaseQuestionMatcher("AA11"),
                new DateValidator((a, b) => (a.HasValue && b.HasValue && a <= (b - TimeSpan.FromDays(3))) ? null : new ValidationError("questionnaire_admin_validation_bb5")));
        }

        /// <summary>
        /// The base preparation runs first. Only TallevioQuestionBlueprint items can be routed to
        /// the extension column; other blueprint types keep their normal storage.
        /// </summary>
        protected override void PrepareBlueprint(IQuestionnaireEntryBlueprint item, BasisFrage rawQuestion, BasisAbklaerung rawAnswer)
        {
            // The base call runs for every blueprint type, so items that are not
            // TallevioQuestionBlueprint still get the default preparation.
            base.PrepareBlueprint(item, rawQuestion, rawAnswer);

            if (item is TallevioQuestionBlueprint tallevioBlueprint)
            {
                // The id set belongs to this instance and is not changed after construction, so
                // adding an id to it is how another admin answer joins the extension column named
                // in the field's comment.
                UseExtension1(tallevioBlueprint, rawQuestion, _extension1Fields);
            }
        }
    }
}
