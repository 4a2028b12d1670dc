using Prinonor.Questionnaire.Instance;

namespace BelviNix.Core.Models.ViewItems.Questionnaire
{
    /// <summary>
    /// The entries of one area (BasisFrage.Bereich), shown as one page with the area's name as
    /// its heading.
    /// </summary>
    public class QuestionnaireArea : QuestionnaireGroup
    {
        public QuestionnaireArea(string key, string title, IQuestionnaireEntry parent) : base(parent)
        {
            Key = key;
            Title = title;
        }

        public string Key { get; }

        public string Title { get; }
    }
}
