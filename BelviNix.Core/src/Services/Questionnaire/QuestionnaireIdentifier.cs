/*
 * Immutable pair of questionnaire type and id; QuestionnaireTableMapping's constructor uses only
 * the type from it.
 */
namespace BelviNix.Core.Services.Questionnaire
{
    public class QuestionnaireIdentifier
    {
        public QuestionnaireType Type { get; }
        public int Id { get; }

        public QuestionnaireIdentifier(QuestionnaireType type, int id)
        {
            Type = type;
            Id = id;
        }
    }
}
