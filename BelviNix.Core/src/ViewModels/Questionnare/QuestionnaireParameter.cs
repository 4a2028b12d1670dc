/*
 * Carries navigation data between the questionnaire screens; WithClient sets Client, copies its
 * PatientId in the same step and returns the same instance, so it can follow an object
 * initializer.
 */
using BelviNix.Core.Models.Database.Projections;
using BelviNix.Core.Services.Questionnaire;

namespace BelviNix.Core.ViewModels
{
    /// <summary>
    /// Which questionnaire of which client is opened, and for which assessment.
    /// </summary>
    public class QuestionnaireParameter
    {
        public PatientListEntryProjection Client { get; set; }
        public long PatientId { get; set; }
        public QuestionnaireType QuestionnaireType { get; set; }
        public int Version { get; set; }
        public int? AssessementId { get; set; }

        public QuestionnaireParameter WithClient(PatientListEntryProjection client)
        {
            Client = client;
            PatientId = client.PatientId;
            return this;
        }
    }
}
