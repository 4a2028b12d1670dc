using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Models.ViewItems.Questionnaire.Merged.Interfaces
{
    /// <summary>
    /// An entry that stands for one question, alone or with the questions merged into it.
    /// </summary>
    public interface ITallevioQuestion
    {
        BasisFrage RawQuestion { get; }

        bool IsEditable { get; }

        AnswerSource Source { get; set; }

        void SetAnswerValue(string value);
    }
}
