/*
 * Accepts any question whose content type is Date, ignoring the answer and the parameter; the MH
 * preparer maps such questions to the date blueprint.
 */
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Extensions;

namespace BelviNix.Core.Preparer.QuestionMatcher
{
    class DateQuestionMatcher : IQuestionMatcher
    {
        public bool Matches(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            return Matches(rawQuestion);
        }

        public bool Matches(BasisFrage rawQuestion)
        {
            return rawQuestion.GetContentType() == ContentType.Date;
        }
    }
}
