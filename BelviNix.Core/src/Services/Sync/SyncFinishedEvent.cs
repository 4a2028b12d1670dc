/*
 * Messenger message that carries the SyncProgress of a finished sync, tagged with its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace BelviNix.Core.Services.Sync
{
    public class SyncFinishedEvent : MvxMessage
    {
        public SyncProgress Progress { get; }

        internal SyncFinishedEvent(object sender, SyncProgress progress) : base(sender)
        {
            Progress = progress;
        }
    }
}
