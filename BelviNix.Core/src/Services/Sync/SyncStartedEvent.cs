using MvvmCross.Plugin.Messenger;

namespace BelviNix.Core.Services.Sync {
    /// <summary>
    /// Fired after a synchronization was started.
    /// </summary>
    public class SyncStartedEvent : MvxMessage {
        /// <summary>
        /// The event's payload: Information about the running synchronization.
        /// </summary>
        public SyncProgress Progress { get; }

        /// <summary>
        /// Internal so only the sync service raises this message.
        /// </summary>
        internal SyncStartedEvent(object sender, SyncProgress progress) : base(sender) {
            Progress = progress;
        }
    }
}
