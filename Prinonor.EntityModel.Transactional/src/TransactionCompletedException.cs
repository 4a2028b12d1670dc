/*
 * Signals a commit or rollback on a transaction that has already completed.
 */
namespace Prinonor.EntityModel.Transactional {
    public class TransactionCompletedException : TransactionException
    {
        public TransactionCompletedException(string message) : base(message)
        {
        }
    }
}
