/*
 * Configures V3 admin questionnaire preparation with the same chain shape as the non-V3 preparer.
 * It differs in having a single id-keyed entry, no question-code entries, and a shorter set of
 * extension ids. It does not override Prepare, so no cross-question date validators are attached
 * after preparation. During blueprint preparation, each TallevioQuestionBlueprint is passed to
 * UseExtension1 along with that set.
 */
using System.Collections.Generic;
using Prinonor.Questionnaire.Blueprint;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using BelviNix.Core.Preparer.QuestionMatcher;
using BelviNix.Core.Preparer.QuestionMatcher.ContentTypeMatcher;

namespace BelviNix.Core.Preparer
{
    public class QuestionnaireAdminPreparerV3 : QuestionnaireBasePreparer<RaiAbklaerungAdmin>
    {
        // answer is saved in model as entry in column ExtensionSAPN.ParIndex1
        private readonly HashSet<long> extension1Fields = new HashSet<long>{ 4,5,10,11,12,14,15,16,17, 35, };
        
        /// <summary>
        /// Matcher order again decides precedence. An empty title wins over every content type, and
        /// the generic DateQuestionMatcher and RadioButtonAndTextQuestionMatcher are reached only
        /// when no earlier matcher accepts the question.
        /// </summary>
        public QuestionnaireAdminPreparerV3()
            : base(new FallbackQuestionPreparer(new OverwritableQuestionPreparer(new IQuestionPreparer[]
            {
                new IdMappedQuestionPreparer
                {
                    // Id 36 is the only question fixed by id, and it gets the date-and-text
                    // blueprint.
                    [36] = new ActionQuestionPreparer(Blueprints.DateAndText)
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

                    // Adua von RAI Admin has no "heute" checkboxes -> all dates have to be inputted by user
                    [new DateQuestionMatcher()] = new ActionQuestionPreparer(Blueprints.Date),
                    
                    // RadioButtonAndTextQuestionMatcher : otherwise "sonstige" questions are not recognized
                    [new RadioButtonAndTextQuestionMatcher()] = new ActionQuestionPreparer(Blueprints.RadiobuttonAndText),
                },
            })))
        { }

        /// <summary>
        /// Same flow as the non-V3 preparer. Base preparation first, then extension routing for
        /// Tallevio blueprints only.
        /// </summary>
        protected override void PrepareBlueprint(IQuestionnaireEntryBlueprint item, BasisFrage rawQuestion, BasisAbklaerung rawAnswer)
        {
            base.PrepareBlueprint(item, rawQuestion, rawAnswer);

            if (item is TallevioQuestionBlueprint tallevioBlueprint)
            {
                // The ids come from this instance's own set, which differs from the non-V3 set, so
                // the same question id can be treated differently by UseExtension1 in the two
                // versions.
                UseExtension1(tallevioBlueprint, rawQuestion, extension1Fields);
            }
        }
    }
}
