/*
 * Checks the completion rules of BaseTransaction: disposing rolls back only a transaction that is
 * still open, and once a transaction is committed or rolled back, any further completion throws
 * without calling a hook again.
 */
using System.Collections.Generic;
using Prinonor.EntityModel.Transactional;
using Xunit;

namespace BelviNix.Tests.Library
{
    public class TransactionTests
    {
        /// <summary>
        /// Each hook appends its name, so the tests can see exactly which hooks ran and how often.
        /// </summary>
        private class RecordingTransaction : BaseTransaction
        {
            public List<string> Calls { get; } = new List<string>();
            protected override void DoCommit() => Calls.Add("commit");
            protected override void DoRollback() => Calls.Add("rollback");
        }

        [Fact]
        public void DisposeRollsBackAnUnfinishedTransactionOnly()
        {
            var open = new RecordingTransaction();
            open.Dispose();
            var committed = new RecordingTransaction();
            committed.Commit();
            committed.Dispose();

            Assert.Equal(new[] { "rollback" }, open.Calls);
            Assert.Equal(new[] { "commit" }, committed.Calls);
        }

        [Fact]
        public void SecondCompletionThrows()
        {
            var transaction = new RecordingTransaction();
            transaction.Rollback();

            Assert.Throws<TransactionCompletedException>(() => transaction.Commit());
            Assert.Throws<TransactionCompletedException>(() => transaction.Rollback());
            Assert.Equal(new[] { "rollback" }, transaction.Calls);
        }
    }
}
