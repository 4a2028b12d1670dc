/*
 * Holds the titles and commands for moving to the previous and next questionnaire page, and shows
 * each button only when its title has text.
 */
using System.Windows.Input;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Items
{
    public class QuestionnairePager : Prinonor.Questionnaire.Instance.QuestionnaireEntry
    {
        public QuestionnairePager(string previousTitle, ICommand previousCommand, string nextTitle, ICommand nextCommand, Prinonor.Questionnaire.Instance.IQuestionnaireEntry parent) : base(parent)
        {
            PreviousTitle = previousTitle;
            PreviousCommand = previousCommand;
            NextTitle = nextTitle;
            NextCommand = nextCommand;
        }

        public string PreviousTitle { get; }
        public ICommand PreviousCommand { get; }
        /// <summary>
        /// Visibility depends only on the title; a null command with a non-blank title still shows
        /// the button.
        /// </summary>
        public bool IsPreviousVisible => !string.IsNullOrWhiteSpace(PreviousTitle);

        public string NextTitle { get; }
        public ICommand NextCommand { get; }
        public bool IsNextVisible => !string.IsNullOrWhiteSpace(NextTitle);
    }
}
