/*
 * Prepares the MH questionnaire by giving the base preparer a table of per-question blueprints and
 * then post-processing the result. Prepare runs the base preparation first, because the date
 * checks and the room link look up fields that exist only after it. The static group matchers are
 * shared: they feed IsQuestionInGroup and are also handed to the group blueprints, so changing one
 * changes both uses. After the base step, PrepareBlueprint adds extension handling driven by the
 * numbers in _extension1Fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Questionnaire.Blueprint;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using BelviNix.Core.Preparer.QuestionMatcher;
using BelviNix.Core.Preparer.QuestionMatcher.ContentTypeMatcher;
using BelviNix.Core.Preparer.QuestionMatcher.GroupSpecialCaseMatcher;

namespace BelviNix.Core.Preparer
{
    public class QuestionnaireMhPreparer : QuestionnaireBasePreparer<RaiAbklaerungMh>
    {
        /// <summary>
        /// Numbers passed to UseExtension1 for each question blueprint; as a HashSet, duplicate
        /// numbers collapse and membership tests are cheap.
        /// </summary>
        private readonly HashSet<long> _extension1Fields = new HashSet<long>
            { 10, 125, 126, 127, 128, 129, 130, 131, 216, 219, 340, 342, 362, 363, 495 };

        /// <summary>
        /// These matchers serve both the group membership list and the blueprints:
        /// variableGroupMatcher drives the ("O2", "CHO3") group, and the two diagnostic matchers
        /// drive the R1a and R2a diagnostic groups. For the R2 pair, the header is ("R2a", "CHR2b")
        /// and its members match ("R2b", "CHR2a").
        /// </summary>
        private static readonly StartsWithQuestionMatcher variableGroupMatcher = new StartsWithQuestionMatcher("O2", "iP1");
        private static readonly SpecialCaseQuestionMatcher diagnosticOneMatcher = new SpecialCaseQuestionMatcher("R1b", "CHR1b");
        private static readonly SpecialCaseQuestionMatcher diagnosticTwoMatcher = new SpecialCaseQuestionMatcher("R2b", "CHR2a");

        /// <summary>
        /// IsQuestionInGroup reports any question that one of these matchers accepts as part of a
        /// group.
        /// </summary>
        private readonly List<IQuestionMatcher> _groupMatcher = new List<IQuestionMatcher>   {
            variableGroupMatcher,
            diagnosticOneMatcher,
            diagnosticTwoMatcher,
        };

        /// <summary>
        /// Builds the preparer chain. IdMappedQuestionPreparer keys its entries by numeric id, and
        /// QuestionCustomizerPreparer keys them by (item, icode) tuple, by bare item string or by
        /// matcher instance; both are wrapped in OverwritableQuestionPreparer and
        /// FallbackQuestionPreparer. Questions caught by EmptyTitleMatcher map to
        /// SkipQuestionPreparer and so produce no entries.
        /// </summary>
        public QuestionnaireMhPreparer() : base(
            new FallbackQuestionPreparer(
                new OverwritableQuestionPreparer(
                    new IdMappedQuestionPreparer
                    {
                        // Personen-Angaben
                        [1] = new ActionQuestionPreparer(Blueprints.SurnameLastnameFallnummer),
                        [2] = new ActionQuestionPreparer(Blueprints.Date),
                        [355] = new ActionQuestionPreparer(Blueprints.LastName),
                        [356] = new ActionQuestionPreparer(Blueprints.FirstName),
                    },
                    new QuestionCustomizerPreparer
                    {
                        [("A7a", "CHA7a")] = new ActionQuestionPreparer(Blueprints.FreeText(160)),
                        [("A7b", "CHA7b")] = new ActionQuestionPreparer(Blueprints.FreeText(160)),
                        [("A7c", "CHA7c")] = new ActionQuestionPreparer(Blueprints.FreeText(160)),
                        // Diagnose-Gruppen
                        [new SpecialCaseQuestionMatcher("R1a", "CHR1a")] = new ActionQuestionPreparer(Blueprints.DiagnosticGroup(diagnosticOneMatcher)),
                        [new SpecialCaseQuestionMatcher("R2a", "CHR2b")] = new ActionQuestionPreparer(Blueprints.DiagnosticGroup(diagnosticTwoMatcher)),
                        // Größe - Gewicht
                        ["L1a"] = new ActionQuestionPreparer(Blueprints.NumberBetweenWarning(100, 190, false, "questionnaire_mds_validation_l1a")),
                        ["L1b"] = new ActionQuestionPreparer(Blueprints.NumberBetweenWarning(40, 100, false, "questionnaire_mds_validation_l1b")),
                        // Unterschrift
                        ["U1"] = new ActionQuestionPreparer(Blueprints.Signature),

                        [("N1a", "iK1ab")] = new ActionQuestionPreparer(Blueprints.NumberBetweenWarning(100, 190, false, "questionnaire_mds_validation_l1a")),
                        [("N1b", "iK1bb")] = new ActionQuestionPreparer(Blueprints.NumberBetweenWarning(40, 100, false, "questionnaire_mds_validation_l1b")),
                        [("A1a", "iA1a")] = new ActionQuestionPreparer(Blueprints.FreeText(160)),
                        [("A1b", "iA1b")] = new ActionQuestionPreparer(Blueprints.FreeText(160)),
                        [("A10", "iB1a")] = new ActionQuestionPreparer(Blueprints.FreeText(500)),
                        [("B3", "CHB3")] = new ActionQuestionPreparer(Blueprints.RadioAndText(2)),
                        [("B4", "iB4")] = new ActionQuestionPreparer(Blueprints.RadioAndText(21)),

                        [("O2", "CHO3")] = new ActionQuestionPreparer(Blueprints.Group(variableGroupMatcher)),
                        [new DateQuestionMatcher()] = new ActionQuestionPreparer(Blueprints.Date),
                        [new EmptyTitleMatcher()] = new SkipQuestionPreparer(),
                        [new DetailedDefinitionMatcher()] = new ActionQuestionPreparer(Blueprints.DetailedDefinition),
                        [new LongtextMatcher()] = new ActionQuestionPreparer(Blueprints.FreeText(500)),
                        [new DatetimeMatcher()] = new ActionQuestionPreparer(Blueprints.DateTime),
                        [new DateTextMatcher()] = new ActionQuestionPreparer(Blueprints.DateAndText),
                        [new IntegerQuestionMatcher()] = new ActionQuestionPreparer(Blueprints.SingleDigitInt),
                        [new FloatQuestionMatcher()] = new ActionQuestionPreparer(Blueprints.FloatInput),
                        [new RadioButtonAndTextQuestionMatcher()] = new ActionQuestionPreparer(Blueprints.RadiobuttonAndText),
                    }
                )
            )
        )
        {

        }



        public override async Task<TallevioQuestionnaire> Prepare(QuestionnairePrepareParameter toPrepare, CancellationToken ct = default(CancellationToken))
        {
            // first prepare the normal way
            var questionnaire = await base.Prepare(toPrepare, ct).AnyContext();

            // enrich the special date questions
            FillSpecialDates(questionnaire);

            // Connect O1 -> O2, if room is variable (last option)
            var roomDecider = questionnaire.FindField<QuestionnaireRadioButton>(
                new SpecialCaseQuestionMatcher("O1", "CHO1"));

            // Only the first QuestionnaireVariableGroup in the tree is linked. If there is no such
            // group, or O1/CHO1 is not found as a radio button, the link is skipped silently and
            // the questionnaire is returned without it.
            if (questionnaire.Root.Iterate().FirstOrDefault(e => e is QuestionnaireVariableGroup) is QuestionnaireVariableGroup room
                && roomDecider != null)
            {
                room.SetValueDecider(roomDecider);
            }
            return questionnaire;
        }

        /// <summary>
        /// True when any group matcher accepts the question, for example an item starting with "O2"
        /// with an icode starting with "iP1".
        /// </summary>
        protected override bool IsQuestionInGroup(BasisFrage rawQuestion)
        {
            // Any stops at the first matcher that accepts, so the list order affects only how many
            // matchers run.
            return _groupMatcher.Any(matcher => matcher.Matches(rawQuestion));
        }
        private static void FillSpecialDates(TallevioQuestionnaire questionnaire)
        {
            // Each validator returns null for a valid pair and a ValidationError carrying a
            // message key otherwise.
            ConnectDates(
                questionnaire,
                new SpecialCaseQuestionMatcher("A9", "iA9"),
                new SpecialCaseQuestionMatcher("B2", "iB2"),
                (a, b) =>
                {
                    // Valid only when both a and b are present and a is not earlier than b: equal
                    // values pass, a one day before b fails, and a missing value on either side
                    // also yields the a9 error.
                    return a != null && b != null && a.Value >= b.Value ? null : new Prinonor.Questionnaire.Validation.ValidationError("questionnaire_mh_validation_a9");
                });
            ConnectDates(
                questionnaire,
                new SpecialCaseQuestionMatcher("B2", "iB2"),
                new SpecialCaseQuestionMatcher("U2", "iU2"),
                (a, b) =>
                {
                    // The default is the reverse of the check above: this yields an error only
                    // when both values are present and a is earlier than b, so a missing value
                    // passes here.
                    return a != null && b != null && a.Value < b.Value ? new Prinonor.Questionnaire.Validation.ValidationError("questionnaire_mh_validation_b2") : null;
                });
        }

        protected override void PrepareBlueprint(IQuestionnaireEntryBlueprint item, BasisFrage rawQuestion, BasisAbklaerung rawAnswer)
        {
            // The base blueprint step runs first; then only TallevioQuestionBlueprint items get
            // UseExtension1 with this preparer's number set, and other blueprint types keep just
            // the base step.
            base.PrepareBlueprint(item, rawQuestion, rawAnswer);
            if (item is TallevioQuestionBlueprint blueprint)
            {
                UseExtension1(blueprint, rawQuestion, _extension1Fields);
            }
        }
    }
    
}
