/*
 * Base tree node that raises OnContentChanged and forwards each change up its Parent chain, so an
 * ancestor hears about changes anywhere below it. DeferEvents suspends raising while the returned
 * object lives, and changes in that span collapse into a single event on Dispose. Iterate and
 * Validate return empty sequences here, and ValidateSelf does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.Instance
{
    public class QuestionnaireEntry : IQuestionnaireEntry
    {
        public event EventHandler OnContentChanged;

        private bool _eventsBlocked;
        private bool _eventsWaiting;

        public IQuestionnaireEntry Parent { get; }

        public QuestionnaireEntry(IQuestionnaireEntry parent)
        {
            Parent = parent;
        }

        public IDisposable DeferEvents()
        {
            return new EventDeferrer(this);
        }

        private class EventDeferrer : IDisposable
        {
            private readonly QuestionnaireEntry _questionnaireEntry;

            public EventDeferrer(QuestionnaireEntry questionnaireEntry)
            {
                _questionnaireEntry = questionnaireEntry;
                _questionnaireEntry._eventsBlocked = true;
            }

            public void Dispose()
            {
                // Unblock and clear the waiting flag before firing, so the fired event is raised
                // rather than queued again.
                _questionnaireEntry._eventsBlocked = false;
                if (_questionnaireEntry._eventsWaiting)
                {
                    _questionnaireEntry._eventsWaiting = false;
                    _questionnaireEntry.TriggerChangedEvent();
                }
            }
        }
        
        public void TriggerChangedEvent()
        {
            // While deferred, only remember that a change happened, so many changes become one
            // event later.
            if (_eventsBlocked)
            {
                _eventsWaiting = true;
            }
            else
            {
                OnContentChanged?.Invoke(this, EventArgs.Empty);
                // Bubble upward; a null Parent marks the root.
                Parent?.TriggerChangedEvent();
            }
        }
        
        public virtual IEnumerable<IQuestionnaireEntry> Iterate()
        {
            return Enumerable.Empty<IQuestionnaireEntry>();
        }

        public virtual IEnumerable<QuestionValidationError> Validate()
        {
            return Enumerable.Empty<QuestionValidationError>();
        }

        public virtual void ValidateSelf()
        {
        }
    }
}
