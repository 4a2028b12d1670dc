/*
 * Matches a question by its exact item and, optionally, its exact icode.
 */
using System;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Preparer.QuestionMatcher
{
    class SpecialCaseQuestionMatcher : IQuestionMatcher
    {
        public SpecialCaseQuestionMatcher(string item, string icode)
        {
            Item = item;
            Icode = icode;
        }

        public SpecialCaseQuestionMatcher(string item)
        {
            Item = item;
        }

        public string Item { get; }
        public string Icode { get; }

        public bool Matches(BasisFrage rawQuestion)
        {
            var itemMatches = Item?.Equals(rawQuestion.Item);
            var codeMatches = Icode?.Equals(rawQuestion.ICode);
            // A null Item never matches, because itemMatches is then null. A null Icode, as the
            // one-argument constructor leaves it, accepts any ICode. For example, ("O1", "CHO1")
            // needs both values to match, while ("O1") accepts item "O1" with any icode.
            return itemMatches == true && (codeMatches == null || codeMatches == true);
        }

        public override string ToString()
        {
            return GetType().Name + " (item: " + Item + ", icode: " + Icode + ")";
        }
    }
}
