using System;
using System.Threading.Tasks;

namespace BelviNix.Core.Services.Popup
{
    /// <summary>
    /// Pickers shown by the platform. A cancelled picker throws TaskCanceledException.
    /// </summary>
    public interface IPopupService
    {
        Task<DateTime?> PickDate(DateTime? initial);

        Task<DateTime?> PickDateTime(DateTime? initial);
    }
}
