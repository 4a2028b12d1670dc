/*
 * Decides whether a questionnaire question's Item, and optionally its ICode, begins with
 * configured prefixes, comparing ordinally and ignoring case.
 */
using System;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Preparer.QuestionMatcher.GroupSpecialCaseMatcher
{
    internal class StartsWithQuestionMatcher : IQuestionMatcher
    {
        readonly string itemText;
        /// <summary>
        /// When null, Matches checks only the Item prefix; the one-argument constructor leaves it
        /// null.
        /// </summary>
        readonly string icodeText;

        public StartsWithQuestionMatcher(string itemText, string icodeText) {
            this.itemText = itemText;
            this.icodeText = icodeText;
        }

        public StartsWithQuestionMatcher(string itemText) : this(itemText, null)
        {
        }

        public bool Matches(BasisFrage rawQuestion)
        {
            if(icodeText != null)
                return rawQuestion.Item.StartsWith(itemText, StringComparison.OrdinalIgnoreCase) && rawQuestion.ICode.StartsWith(icodeText, StringComparison.OrdinalIgnoreCase);

            return rawQuestion.Item.StartsWith(itemText, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            // A null icodeText concatenates as an empty string, so the ICode part ends blank.
            return GetType().Name + ": Item starting with " + this.itemText + ", Icode starting with " + this.icodeText;
        }
    }
}
