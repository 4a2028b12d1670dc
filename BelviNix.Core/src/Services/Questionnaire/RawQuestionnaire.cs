/*
 * Pairs the question list loaded for one questionnaire type with that type, as LoadQuestionnaire
 * builds it. The list reference is kept as passed, so changes made by the caller show through.
 */
using System.Collections.Generic;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Services.Questionnaire
{
    public class RawQuestionnaire
    {
        public List<BasisFrage> Questions { get; }
        public QuestionnaireType QuestionnaireType { get; }

        public RawQuestionnaire(List<BasisFrage> questions, QuestionnaireType questionnaireType)
        {
            Questions = questions;
            QuestionnaireType = questionnaireType;
        }
    }
}
