using System.Linq;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Extensions
{
    public static class BasisFrageExtensions
    {
        public static ContentType GetContentType(this BasisFrage question)
        {
            return (ContentType)(question.Type ?? 0);
        }

        /// <summary>
        /// Heading and item, e.g. "Geschlecht (AA3)".
        /// </summary>
        public static string CompleteTitle(this BasisFrage question)
        {
            return $"{question.Ueberschrift} ({question.Item})";
        }

        /// <summary>
        /// The question's texts 1 to 3 that are not blank, one per line.
        /// </summary>
        public static string CompleteAnswerDescription(this BasisFrage question)
        {
            return string.Join("\n", new[] { question.Text1, question.Text2, question.Text3 }.Where(t => !string.IsNullOrWhiteSpace(t)));
        }
    }
}
