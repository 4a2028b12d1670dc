// Stand-in for Android's date and time picker dialogs (DatePickerDialog, TimePickerDialog): one
// static hook through which the app asks the phone host (stubs/Device) for a date.
using System;
using System.Threading.Tasks;

namespace Android.App
{
    public static class DatePrompt
    {
        /// <summary>
        /// Set by the host: shows the title and initial value and completes with the chosen date
        /// and time, or null when the user cancels.
        /// </summary>
        public static Func<string, DateTime?, Task<DateTime?>> Handler { get; set; }

        /// <summary>
        /// Opens the picker; null means cancelled (also when no host has set a handler).
        /// </summary>
        public static Task<DateTime?> Ask(string title, DateTime? initial)
        {
            var handler = Handler;
            return handler != null ? handler(title, initial) : Task.FromResult<DateTime?>(null);
        }
    }
}
