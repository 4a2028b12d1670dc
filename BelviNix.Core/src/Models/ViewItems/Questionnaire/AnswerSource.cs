/*
 * A closed set of the four string columns of BasisAbklaerung that a questionnaire item can be
 * bound to. Each instance holds a getter and a setter lambda. Items call Get when they are built
 * and Set when the answer is saved or overwritten.
 */
using System;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Models.ViewItems.Questionnaire
{
    /// <summary>
    /// The column of the answer record an item reads its value from and writes it to.
    /// </summary>
    public sealed class AnswerSource
    {
        public static readonly AnswerSource Wert = new AnswerSource(a => a.Wert, (a, v) => a.Wert = v);
        public static readonly AnswerSource Extension1 = new AnswerSource(a => a.Extension1, (a, v) => a.Extension1 = v);
        public static readonly AnswerSource Extension2 = new AnswerSource(a => a.Extension2, (a, v) => a.Extension2 = v);
        public static readonly AnswerSource Fallnummer = new AnswerSource(a => a.Fallnummer, (a, v) => a.Fallnummer = v);

        private readonly Func<BasisAbklaerung, string> _get;
        private readonly Action<BasisAbklaerung, string> _set;

        /// <summary>
        /// The constructor is private, so these four static instances are the only sources, and
        /// reference equality identifies the column.
        /// </summary>
        private AnswerSource(Func<BasisAbklaerung, string> get, Action<BasisAbklaerung, string> set)
        {
            _get = get;
            _set = set;
        }

        public string Get(BasisAbklaerung answer)
        {
            return _get(answer);
        }

        public void Set(BasisAbklaerung answer, string value)
        {
            _set(answer, value);
        }
    }
}
