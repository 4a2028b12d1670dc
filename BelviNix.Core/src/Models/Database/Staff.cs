/*
 * Database row for a staff member, keyed by Id, which GetId returns for the transfer base.
 */
using SQLite;

namespace BelviNix.Core.Models.Database
{
    public class Staff : TransferEntity
    {
        [PrimaryKey]
        public long Id { get; set; }

        public string Firstname { get; set; }

        public string Lastname { get; set; }

        public string Function { get; set; }

        public override long GetId()
        {
            return Id;
        }
    }
}
