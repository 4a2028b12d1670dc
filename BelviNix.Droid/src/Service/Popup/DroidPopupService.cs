/*
 * Shows a date or date-time prompt through DatePrompt with a fixed title key and the initial
 * value, and returns the picked value.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Prinonor.Common.Extensions;
using BelviNix.Core.Services.Popup;

namespace BelviNix.Droid.Service.Popup
{
    /// <summary>
    /// Date and date-time pickers; a cancelled picker throws TaskCanceledException.
    /// </summary>
    public class DroidPopupService : IPopupService
    {
        public Task<DateTime?> PickDate(DateTime? initial)
        {
            return Pick("date", initial);
        }

        public Task<DateTime?> PickDateTime(DateTime? initial)
        {
            return Pick("datetime", initial);
        }

        private static async Task<DateTime?> Pick(string title, DateTime? initial)
        {
            var picked = await DatePrompt.Ask(title, initial).AnyContext();
            // A null answer is treated as cancel, so a successful pick never returns null even
            // though the result type allows it.
            if (picked == null)
            {
                throw new TaskCanceledException("The picker was cancelled");
            }
            return picked;
        }
    }
}
