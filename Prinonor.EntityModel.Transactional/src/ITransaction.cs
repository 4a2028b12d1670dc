using System;

namespace Prinonor.EntityModel.Transactional {
    public interface ITransaction : IDisposable {
        /// <summary>
        /// Commit the transaction. Calling commit or rollback more than once will result in a
        /// <see cref="TransactionCompletedException"/> being thrown.
        /// </summary>
        void Commit();

        /// <summary>
        /// Rollback the transaction. Calling commit or rollback more than once will result in a
        /// <see cref="TransactionCompletedException"/> being thrown.
        /// </summary>
        void Rollback();
    }

    /// <summary>
    /// Chooses what Dispose does with a transaction that was neither committed nor rolled back.
    /// </summary>
    public enum TransactionDisposeBehaviour {
        Commit,
        Rollback
    }
}
