/*
 * Filled-state flags of a patient's answers, read by the service to choose a questionnaire's
 * displayed state.
 */
namespace BelviNix.Core.Services.Questionnaire
{
    public class QuestionnaireFilledStateProjection
    {
        public bool Editing { get; set; }
        public bool Existing { get; set; }
        public bool Locked { get; set; }
    }
}
