using System.Diagnostics.CodeAnalysis;
using BelviNix.Core.Models.Network;
using SQLite;

namespace BelviNix.Core.Models.Database.Main
{
    /// <summary>
    /// The properties of this class do not have the ExcludeFromCodeCoverage attribute as they are part of the communication with the Backend.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DbBackendData
    {
        /// <summary>
        /// Primary key used for the single stored backend row.
        /// </summary>
        public const int DefaultPrimaryKey = 0;

        [ PrimaryKey ]
        public int Id
        {
            get; set;
        }

        public int BackendId
        {
            get; set;
        }

        public string Url
        {
            get; set;
        }

        public DbBackendData()
        {
        }

        /// <summary>
        /// Leaves Id at its default 0, which equals DefaultPrimaryKey, so storing again overwrites
        /// the same row.
        /// </summary>
        public DbBackendData(BackendData backendData)
        {
            BackendId = backendData.Id;
            Url = backendData.Url;
        }
    }
}
