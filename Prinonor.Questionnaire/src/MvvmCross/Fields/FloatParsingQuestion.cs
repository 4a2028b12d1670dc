/*
 * Parse step of a ParsingQuestion<float?>: answer text becomes a float, or null when it cannot be
 * read.
 */
using System.Globalization;
using Prinonor.Questionnaire.Instance;

namespace Prinonor.Questionnaire.MvvmCross.Fields
{
    /// <summary>
    /// Reads "12.5" and "12,5" alike, independent of the device's culture.
    /// </summary>
    public class FloatParsingQuestion : ParsingQuestion<float?>
    {
        public FloatParsingQuestion(IQuestionnaireEntry parent, string parseErrorKey, string value) : base(parent, parseErrorKey, value)
        {
        }

        protected override float? Parse(string text)
        {
            // Commas turn into dots before an invariant parse, so "1,234" reads as 1.234 and not
            // 1234. NumberStyles.Float also takes exponents, so "1e3" gives 1000.
            return float.TryParse(text?.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : (float?)null;
        }
    }
}
