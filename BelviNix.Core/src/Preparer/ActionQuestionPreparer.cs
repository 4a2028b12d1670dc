/*
 * Adapts a delegate, a single blueprint or a fixed set of blueprints to IQuestionPreparer. Every
 * constructor funnels into the PrepareActions one, and Prepare simply calls that stored delegate.
 */
using System.Collections.Generic;
using Prinonor.Common;
using Prinonor.Questionnaire.Blueprint;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Preparer
{
    public class ActionQuestionPreparer : IQuestionPreparer
    {
        public delegate IQuestionnaireEntryBlueprint PrepareAction(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter);

        public delegate IEnumerable<IQuestionnaireEntryBlueprint> PrepareActions(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter);

        private readonly PrepareActions _factory;

        /// <summary>
        /// The chained constructor runs first with a wrapping lambda, so the null check on factory
        /// in this body still runs during construction; each Prepare call yields a one-element
        /// array.
        /// </summary>
        public ActionQuestionPreparer(PrepareAction factory)
            : this(new PrepareActions((q, a, param) => new[] { factory(q, a, param) }))
        {
            factory.RequiresNotNull(nameof(factory));
        }

        /// <summary>
        /// Every Prepare call returns this same blueprint instance, whatever the question.
        /// </summary>
        public ActionQuestionPreparer(IQuestionnaireEntryBlueprint blueprint)
            : this(new PrepareAction((q, a, param) => blueprint))
        {
            blueprint.RequiresNotNull(nameof(blueprint));
        }

        /// <summary>
        /// The same sequence is handed out on each call.
        /// </summary>
        public ActionQuestionPreparer(IEnumerable<IQuestionnaireEntryBlueprint> blueprints)
            : this(new PrepareActions((q, a, param) => blueprints))
        {
            blueprints.RequiresNotNull(nameof(blueprints));
        }

        public ActionQuestionPreparer(PrepareActions factory)
        {
            _factory = factory.NotNull();
        }

        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(BasisFrage rawQuestion, BasisAbklaerung rawAnswer,
            QuestionnairePrepareParameter parameter)
        {
            return _factory(rawQuestion, rawAnswer, parameter);
        }
    }
}
