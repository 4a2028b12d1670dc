using System.Threading;
using System.Threading.Tasks;
using BelviNix.Core.Models.ViewItems.Questionnaire;
using BelviNix.Core.Services.Questionnaire;

namespace BelviNix.Core.Preparer
{
    /// <summary>
    /// Builds the questionnaire of one type and version from its questions and answers.
    /// </summary>
    public interface IQuestionnairePreparer
    {
        Task<TallevioQuestionnaire> Prepare(QuestionnairePrepareParameter toPrepare, CancellationToken ct = default);
    }

    public interface IQuestionnairePreparerFactory
    {
        IQuestionnairePreparer Get((QuestionnaireType type, int version) parameter);
    }
}
