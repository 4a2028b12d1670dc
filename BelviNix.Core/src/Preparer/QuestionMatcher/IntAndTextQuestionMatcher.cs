/*
 * Accepts any question whose content type is IntAndText, whatever its question type, using the
 * GetContentType extension.
 */
using BelviNix.Core.Extensions;
using BelviNix.Core.Models.Database.User;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Preparer.QuestionMatcher
{
    public class IntAndTextQuestionMatcher : IQuestionMatcher
    {
        public bool Matches(BasisFrage rawQuestion)
        {
            return rawQuestion.GetContentType() == ContentType.IntAndText;
        }
    }
}
