using System.Collections.Generic;
using System.Linq;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Merged.Interfaces;
using BelviNix.Core.Preparer.QuestionMatcher;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.Validation;

namespace BelviNix.Core.Models.ViewItems.Questionnaire
{
    /// <summary>
    /// A prepared questionnaire: the root holds one QuestionnaireArea per page, in order. The
    /// root's Validate checks every entry currently in the tree, hidden ones excepted.
    /// </summary>
    public class TallevioQuestionnaire : BaseQuestionnaire
    {
        public TallevioQuestionnaire() : base(new QuestionnaireRoot())
        {
        }

        private QuestionnaireGroup RootGroup => (QuestionnaireGroup)Root;

        /// <summary>
        /// The pages in order; each area is the group a QuestionnaireView connects to.
        /// </summary>
        public IReadOnlyList<QuestionnaireArea> Areas => RootGroup.OfType<QuestionnaireArea>().ToList();

        internal void AddArea(BasisFrage firstQuestion, IEnumerable<IQuestionnaireEntryBlueprint> blueprints)
        {
            var area = new QuestionnaireArea(firstQuestion.Bereich, firstQuestion.BereichBez, Root);
            area.AddRange(blueprints.Select(b => b.Build(area)).ToList());
            RootGroup.Add(area);
        }

        /// <summary>
        /// The first entry of the given type whose question the matcher accepts, or null.
        /// </summary>
        public T FindField<T>(IQuestionMatcher matcher) where T : class, ITallevioQuestion
        {
            return Root.Iterate().OfType<T>().FirstOrDefault(q => matcher.Matches(q.RawQuestion));
        }

        /// <summary>
        /// Writes every item shown in the tree back into its answer record and returns these
        /// records; the answers are the ones held by the prepare parameter's Answers.
        /// </summary>
        public List<BasisAbklaerung> PrepareRawAnswers()
        {
            return Root.Iterate().OfType<ITallevioSaveableQuestion>().Select(q => q.PrepareRawAnswer()).ToList();
        }

        private class QuestionnaireRoot : QuestionnaireGroup
        {
            public QuestionnaireRoot() : base(null)
            {
            }

            public override IEnumerable<QuestionValidationError> Validate()
            {
                return Iterate().SelectMany(entry => entry.Validate()).ToList();
            }
        }
    }
}
