/*
 * Base exception for transaction errors; it carries only a message, with no inner exception.
 */
using System;

namespace Prinonor.EntityModel.Transactional {
    public class TransactionException : Exception
    {
        public TransactionException(string message) : base(message)
        {
        }
    }
}
