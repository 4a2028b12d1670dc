/*
 * Accepts single-line text questions whose item ends with the configured detailed-definition
 * suffix.
 */
using System;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Preparer.QuestionMatcher
{
    public class DetailedDefinitionMatcher : IQuestionMatcher
    {
        public bool Matches(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            return Matches(rawQuestion);
        }

        public bool Matches(BasisFrage rawQuestion)
        {
            // A null Item gives null through ?. and fails the == true test, so the question is
            // rejected without throwing; a null Fragetyp is rejected as well.
            return rawQuestion.Item?.EndsWith(Constants.Questionnaire.ItemEndingForDetailedDefinition) == true
                && rawQuestion.Fragetyp.HasValue
                && rawQuestion.Fragetyp.Value == QuestionType.SingleLineText;
        }
    }
}
