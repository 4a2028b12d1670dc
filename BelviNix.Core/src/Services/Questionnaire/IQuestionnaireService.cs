/*
 * Contract for questionnaires. It loads questions per type and answers per patient and type,
 * including only the locked ones. It lists assessments and selectable questionnaires, and saves
 * answers, with a flag that also completes the questionnaire.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelviNix.Core.ViewModels;

namespace BelviNix.Core.Services.Questionnaire
{
    public interface IQuestionnaireService
    {
        List<QuestionnaireType> ActiveQuestionnaireTypes { get; }

        Task<List<QuestionnaireAssessement>> GetAssessments(long patientId, QuestionnaireType questionnaireType);

        Task<SelectableQuestionnaire> LoadSelectableQuestionnaire(long patientId, QuestionnaireType questionnaireType);

        Task<List<SelectableQuestionnaire>> LoadSelectableQuestionnaires(long patientId);

        Task<RawQuestionnaire> LoadQuestionnaire(QuestionnaireType questionnaireType);

        Task<RawQuestionnaireAnswers> LoadAnswers(QuestionnaireType questionnaireType, long patientId);

        Task<RawQuestionnaireAnswers> LoadLockedAbklaerungen(QuestionnaireType questionnaireType, long patientId);

        Task SaveQuestionnaire(RawQuestionnaire questionnaire, RawQuestionnaireAnswers answers, QuestionnaireParameter parameter, bool doComplete);
    }
}
