/*
 * Accepts a question when its item ends with one given text and its icode ends with another; both
 * suffixes must match.
 */
using System;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Preparer.QuestionMatcher.GroupSpecialCaseMatcher
{
    class EndsWithQuestionMatcher : IQuestionMatcher
    {
        private readonly string itemText;
        private readonly string icodeText;

        public EndsWithQuestionMatcher(string itemText, string icodeText)
        {
            this.itemText = itemText;
            this.icodeText = icodeText;
        }

        public bool Matches(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            return Matches(rawQuestion);
        }

        public bool Matches(BasisFrage rawQuestion)
        {
            // Item and ICode are dereferenced directly, so both must be non-null; for example,
            // suffixes "b" and "1b" accept item "R1b" with icode "CHR1b".
            return rawQuestion.Item.EndsWith(itemText)
                && rawQuestion.ICode.EndsWith(icodeText);
        }
    }
}
