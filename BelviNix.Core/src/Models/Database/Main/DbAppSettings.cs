/*
 * Key-value row for SQLite with Key as primary key, so each key holds one string.
 */
using SQLite;

namespace BelviNix.Core.Models.Database.Main
{
    public class DbAppSettings
    {
        [ PrimaryKey ]
        public string Key
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }
    }
}
