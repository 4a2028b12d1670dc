/*
 * Database row for a client, keyed by SpitexId, which GetId also returns, widened to long.
 */
using SQLite;

namespace BelviNix.Core.Models.Database
{
    public class Client : TransferEntity
    {
        [PrimaryKey]
        public int SpitexId { get; set; }

        public int PatientId { get; set; }

        public string Firstname { get; set; }

        public string Lastname { get; set; }

        public override long GetId()
        {
            return SpitexId;
        }
    }
}
