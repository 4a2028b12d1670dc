using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using SQLite;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
    /// <summary>
    /// Collects items and writes them in batches; <see cref="Flush"/> writes what is left.
    /// </summary>
    public interface IStreamedSqlOperation<T>
    {
        Task Push(T item);

        /// <summary>
        /// Pushes every item, then flushes, so all of them are written when the task completes.
        /// </summary>
        Task PushAll(IEnumerable<T> items);

        Task Flush();
    }

    public enum InsertType
    {
        /// <summary>
        /// INSERT OR IGNORE: a row with the same key stays as it is.
        /// </summary>
        InsertIfNotExists,

        /// <summary>
        /// INSERT OR REPLACE: a row with the same key is replaced.
        /// </summary>
        InsertOrReplace
    }

    /// <summary>
    /// Writes each batch under one hold of the connection's lock. No transaction is opened here:
    /// callers run these inside their own.
    /// </summary>
    public abstract class SqlStreamedOperation<T> : IStreamedSqlOperation<T>
    {
        public const int BatchSize = 500;

        private readonly SQLiteAsyncConnectionExt _connection;
        private readonly List<T> _buffer = new List<T>();

        protected SqlStreamedOperation(SQLiteAsyncConnectionExt connection)
        {
            _connection = connection.NotNull(nameof(connection));
        }

        public async Task Push(T item)
        {
            item.RequiresNotNull(nameof(item));
            _buffer.Add(item);
            if (_buffer.Count >= BatchSize)
            {
                await Flush().AnyContext();
            }
        }

        public async Task PushAll(IEnumerable<T> items)
        {
            foreach (var item in items.NotNull(nameof(items)))
            {
                await Push(item).AnyContext();
            }
            await Flush().AnyContext();
        }

        public async Task Flush()
        {
            if (_buffer.Count == 0)
            {
                return;
            }
            var batch = _buffer.ToArray();
            _buffer.Clear();
            await _connection.RunLockedAsync(c =>
            {
                foreach (var item in batch)
                {
                    Write(c, item);
                }
                return batch.Length;
            }).AnyContext();
        }

        protected abstract void Write(SQLiteConnection connection, T item);
    }

    /// <summary>
    /// Inserts into the table of <c>tableType</c> when given, otherwise into the table of each
    /// item's runtime type (so T may be an abstract base class).
    /// </summary>
    public class SqlStreamedInsert<T> : SqlStreamedOperation<T>
    {
        private readonly string _conflictClause;
        private readonly Type _tableType;

        public SqlStreamedInsert(SQLiteAsyncConnectionExt connection, InsertType insertType, Type tableType = null)
            : base(connection)
        {
            _conflictClause = insertType == InsertType.InsertOrReplace ? "OR REPLACE" : "OR IGNORE";
            _tableType = tableType;
        }

        protected override void Write(SQLiteConnection connection, T item)
        {
            connection.Insert(item, _conflictClause, _tableType ?? item.GetType());
        }
    }

    /// <summary>
    /// Deletes the rows of the items' runtime types by their single primary key.
    /// </summary>
    public class SqlStreamedDelete<T> : SqlStreamedOperation<T>
    {
        private readonly bool _composite;

        public SqlStreamedDelete(SQLiteAsyncConnectionExt connection) : this(connection, false)
        {
        }

        protected SqlStreamedDelete(SQLiteAsyncConnectionExt connection, bool composite) : base(connection)
        {
            _composite = composite;
        }

        protected override void Write(SQLiteConnection connection, T item)
        {
            var mapping = connection.GetMapping(item.GetType());
            var keys = mapping.Columns.Where(c => c.IsPK).ToArray();
            SimpleContracts.Requires<NotSupportedException>(_composite ? keys.Length > 0 : keys.Length == 1,
                $"Table {mapping.TableName} has {keys.Length} primary key columns");

            var condition = string.Join(" AND ", keys.Select(k => $"\"{k.Name}\" = ?"));
            connection.Execute($"DELETE FROM \"{mapping.TableName}\" WHERE {condition}", keys.Select(k => k.GetValue(item)).ToArray());
        }
    }

    /// <summary>
    /// Deletes the rows matching all primary-key columns of each item.
    /// </summary>
    public class SqlStreamedDeleteCompositePrimaryKey<T> : SqlStreamedDelete<T>
    {
        public SqlStreamedDeleteCompositePrimaryKey(SQLiteAsyncConnectionExt connection) : base(connection, true)
        {
        }
    }
}
