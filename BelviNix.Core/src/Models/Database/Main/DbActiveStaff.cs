/*
 * Row model for a SQLite table keyed by StaffId that stores a staff member's display name, access
 * token and last login time.
 */
using System;
using SQLite;

namespace BelviNix.Core.Models.Database.Main
{
    public class DbActiveStaff
    {
        [ PrimaryKey ]
        public long StaffId
        {
            get; set;
        }

        public string DisplayName
        {
            get; set;
        }

        public string AccessToken
        {
            get; set;
        }

        public DateTime LastLogin
        {
            get; set;
        }
    }
}
