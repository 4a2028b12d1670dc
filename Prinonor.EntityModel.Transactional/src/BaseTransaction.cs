namespace Prinonor.EntityModel.Transactional {
    public abstract class BaseTransaction : ITransaction {
        private readonly object _lock = new object();
        /// <summary>
        /// Starts as Rollback and nothing here changes it, so Dispose always rolls back an
        /// unfinished transaction.
        /// </summary>
        private TransactionDisposeBehaviour _behaviour = TransactionDisposeBehaviour.Rollback;
        private bool _completed;

        protected abstract void DoCommit();
        protected abstract void DoRollback();

        /// <summary>
        /// The flag is set before DoCommit runs, so if DoCommit throws, a later Rollback or Dispose
        /// will not retry or undo it.
        /// </summary>
        public void Commit() {
            lock (_lock) {
                EnsureNotCompleted();
                _completed = true;
            }

            // Runs outside the lock so a slow store call does not block other threads, which
            // already see the transaction as completed.
            DoCommit();
        }

        public void Rollback() {
            lock (_lock) {
                EnsureNotCompleted();

                // Mark ourselves as completed
                _completed = true;
            }

            // Perform the rollback now we're completed, but outside the lock
            DoRollback();
        }

        public void Dispose() {
            TransactionDisposeBehaviour behaviour;

            // Reading the behaviour and claiming completion under one lock means exactly one of
            // Commit, Rollback or Dispose does the work.
            lock (_lock) {
                behaviour = Behaviour;
                if (_completed) {
                    //If we're already completed, we don't really need to do anything
                    return;
                }

                // Mark ourselves as completed to stop anything else trying to commit
                // or rollback while this is happening
                _completed = true;
            }

            // Perform rollback or commit based on the property, but outside the lock
            switch (behaviour) {
                case TransactionDisposeBehaviour.Commit:
                    DoCommit();
                    break;

                default:
                    DoRollback();
                    break;
            }
        }

        public TransactionDisposeBehaviour Behaviour => _behaviour;

        /// <summary>
        /// Callers must hold _lock so the check and the following flag update happen as one step.
        /// </summary>
        private void EnsureNotCompleted() {
            if (_completed) {
                throw new TransactionCompletedException($"This {this.GetType().Name} has already been completed");
            }
        }
    }
}
