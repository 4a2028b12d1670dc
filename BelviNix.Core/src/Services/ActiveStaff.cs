using System.Threading.Tasks;
using BelviNix.Core.Models.Database.Main;
using BelviNix.Core.Services.Database;
using Prinonor.Common.Sqlite.Database;

namespace BelviNix.Core.Services
{
    /// <summary>
    /// The logged-in staff member with the connection to her own database; the empty instance
    /// means nobody is logged in.
    /// </summary>
    public class ActiveStaff
    {
        public ActiveStaff()
        {
        }

        public ActiveStaff(long staffId, string displayName, string accessToken, DbConnection connection)
        {
            StaffId = staffId;
            DisplayName = displayName;
            AccessToken = accessToken;
            Connection = connection;
        }

        public long? StaffId { get; }
        public string DisplayName { get; }
        public string AccessToken { get; }
        public DbConnection Connection { get; }

        public bool IsValid => StaffId.HasValue && Connection != null;
    }

    /// <summary>
    /// The staff member who logged in last.
    /// </summary>
    public class ActiveStaffQuery
    {
        public Task<DbActiveStaff> Execute(SQLiteAsyncConnectionExt connection)
        {
            return connection.Table<DbActiveStaff>().OrderByDescending(s => s.LastLogin).FirstOrDefaultAsync();
        }
    }
}
