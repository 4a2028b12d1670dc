using System;
using System.Threading;
using Prinonor.ContentModel.Progress;
using JetBrains.Annotations;

namespace BelviNix.Core.Services.Sync {
    /// <summary>
    /// Contains status information about a currently running synchronization.
    /// Allows setting a cancellation signal and subscribing to progress- and progress text changes. 
    /// </summary>
    [PublicAPI]
    public class SyncProgress {
        /// <summary>
        /// One source per sync instance, so cancelling never affects a later synchronization, which
        /// gets a fresh SyncProgress.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// The current synchronization progress.
        /// </summary>
        public ProgressState Progress { get; private set; }

        /// <summary>
        /// The current localization text key for the progress.
        /// </summary>
        public string ProgressTextKey { get; private set; }

        /// <summary>
        /// Cancellation token of the synchronization. Once cancelled, the synchronization will abort as soon as
        /// it is able to.
        /// </summary>
        public CancellationToken CancellationToken => _cancellationTokenSource.Token;

        /// <summary>
        /// If the synchronization was terminated by an exception, this property will be set to the exception.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Event fired when the sync progress changes. The provided value is the new updated progress.
        /// </summary>
        public event ProgressChangedEvent OnProgressChanged;

        
        /// <summary>
        /// Event fired when the sync progress text key changes. The provided value is the new text key.
        /// </summary>
        public event ProgressTextKeyChangedEvent OnProgressTextKeyChanged;


        /// <summary>
        /// Cancels before recording the exception, so steps still running abort as soon as they
        /// check the token.
        /// </summary>
        internal void Fail(Exception exception) {
            _cancellationTokenSource.Cancel();
            Exception = exception;
        }

        /// <summary>
        /// Cancels the synchronization.
        /// </summary>
        public void Cancel() {
            _cancellationTokenSource.Cancel();
        }


        /// <summary>
        /// Handlers run synchronously on the caller's thread, so a slow subscriber delays the sync
        /// step that reports progress.
        /// </summary>
        internal void UpdateProgress(ProgressState progress) {
            Progress = progress;
            OnProgressChanged?.Invoke(progress);
        }

        /// <summary>
        /// Like UpdateProgress, the key is stored before the event fires, so handlers reading
        /// ProgressTextKey see the new value.
        /// </summary>
        internal void UpdateProgressText(string textKey) {
            ProgressTextKey = textKey;
            OnProgressTextKeyChanged?.Invoke(textKey);
        }
    }
}
