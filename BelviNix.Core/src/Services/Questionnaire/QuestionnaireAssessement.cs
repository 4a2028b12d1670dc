/*
 * Holds an assessment's id and title as returned by QuestionnaireAssessementQuery.
 */
namespace BelviNix.Core.Services.Questionnaire
{
    public class QuestionnaireAssessement
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
