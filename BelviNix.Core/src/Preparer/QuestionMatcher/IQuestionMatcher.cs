/*
 * Yes-or-no test on a raw question, implemented by the content-type matchers.
 */
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Preparer.QuestionMatcher
{
    public interface IQuestionMatcher
    {
        bool Matches(BasisFrage rawQuestion);
    }
}
