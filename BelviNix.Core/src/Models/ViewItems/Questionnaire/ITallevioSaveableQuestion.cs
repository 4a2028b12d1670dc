using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Merged.Interfaces;

namespace BelviNix.Core.Models.ViewItems.Questionnaire
{
    /// <summary>
    /// An item bound to one answer record; PrepareRawAnswer writes the item's value into it and
    /// returns it for saving.
    /// </summary>
    public interface ITallevioSaveableQuestion : ITallevioQuestion
    {
        BasisAbklaerung RawAnswer { get; }

        BasisAbklaerung PrepareRawAnswer();
    }
}
