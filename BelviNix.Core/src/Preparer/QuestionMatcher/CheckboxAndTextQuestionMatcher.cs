/*
 * Accepts a question only when its content type is RasterAndText and its question type is
 * RadioButton.
 */
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Extensions;

namespace BelviNix.Core.Preparer.QuestionMatcher
{
    public class CheckboxAndTextQuestionMatcher : IQuestionMatcher
    {
        public bool Matches(BasisFrage rawQuestion)
        {
            return rawQuestion.GetContentType() == ContentType.RasterAndText && rawQuestion.Fragetyp == QuestionType.RadioButton;
        }
    }
}
