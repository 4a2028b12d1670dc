using System;
using MvvmCross.Localization;

namespace Prinonor.MvvmCross.Plugins.Localisation
{
    /// <summary>
    /// Language binder that looks each text up through the IMvxTextProvider registered at the time
    /// of the call, and tells listeners when the language or the texts have changed so that bound
    /// texts can be read again.
    /// </summary>
    public class EventedLanguageBinder : MvxLanguageBinder
    {
        public static EventedLanguageBinder Default { get; } = new EventedLanguageBinder();

        public EventedLanguageBinder(string namespaceName = null, string typeName = null) : base(namespaceName, typeName)
        {
        }

        public event EventHandler LanguageChanged;

        /// <summary>
        /// Called by whoever loads new texts or switches the language.
        /// </summary>
        public void NotifyLanguageChanged()
        {
            LanguageChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
