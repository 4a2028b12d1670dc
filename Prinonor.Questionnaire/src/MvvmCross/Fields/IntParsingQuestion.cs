/*
 * Parse step of a ParsingQuestion<int?>: answer text becomes a whole number or null.
 */
using System.Globalization;
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    public class IntParsingQuestion : ParsingQuestion<int?>
    {
        public IntParsingQuestion(IQuestionnaireEntry parent, string parseErrorKey, string value) : base(parent, parseErrorKey, value)
        {
        }

        protected override int? Parse(string text)
        {
            // NumberStyles.Integer allows only a sign and surrounding spaces, so "12.0", "1,000"
            // and numbers past the Int32 range all give null.
            return int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : (int?)null;
        }
    }
}
