/*
 * Access to the shared main database and to one user database per staff member, chosen by staff
 * id. RunInMainTransaction runs an action on the main connection, and IAppSchemaManager gives one
 * schema manager for each kind of database.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Schema;

namespace BelviNix.Core.Services.Database
{
    public interface IDatabaseService
    {
        Task<SQLiteAsyncConnectionExt> MainConnection();

        Task RunInMainTransaction(Func<SQLiteAsyncConnectionExt, Task> action);

        Task<T> RunInMainTransaction<T>(Func<SQLiteAsyncConnectionExt, Task<T>> action);

        Task<DbConnection> UserConnection(long staffId);

        Task CloseUserConnection(long staffId);
    }

    public interface IAppSchemaManager
    {
        ISchemaManager MainManager { get; }

        ISchemaManager UserManager { get; }
    }
}
