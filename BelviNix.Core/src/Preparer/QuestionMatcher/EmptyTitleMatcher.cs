/*
 * Flags questions with no usable heading: a null or empty Ueberschrift, or a composed title that
 * trims to just "()", such as " () ".
 */
using System;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Extensions;

namespace BelviNix.Core.Preparer.QuestionMatcher
{
    class EmptyTitleMatcher : IQuestionMatcher
    {
        public bool Matches(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            return Matches(rawQuestion);
        }

        public bool Matches(BasisFrage rawQuestion)
        {
            return string.IsNullOrEmpty(rawQuestion.Ueberschrift) || rawQuestion.CompleteTitle().Trim().Equals("()");
        }

    }
}
