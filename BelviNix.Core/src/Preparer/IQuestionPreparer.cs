using System.Collections.Generic;
using BelviNix.Core.Models.Database.User.Questionnaire;
using Prinonor.Questionnaire.Blueprint;

namespace BelviNix.Core.Preparer
{
    /// <summary>
    /// Turns one question and its answer into the blueprints of its entries. Null means "not
    /// handled here", an empty sequence "show nothing".
    /// </summary>
    public interface IQuestionPreparer
    {
        IEnumerable<IQuestionnaireEntryBlueprint> Prepare(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter);
    }
}
