using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.Common.Sqlite.Schema;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.DatabaseMigration.Staff
{
    /// <summary>
    /// A staff database holds, beside the given tables, the questions and answers of all four
    /// questionnaire types.
    /// </summary>
    public class StaffSchemaManager : SchemaManager
    {
        private static readonly Type[] QuestionnaireTables =
        {
            typeof(RaiAdminFrage), typeof(RaiHwFrage), typeof(RaiMdsFrage), typeof(RaiMhFrage),
            typeof(RaiAbklaerungAdmin), typeof(RaiAbklaerungHw), typeof(RaiAbklaerungMds), typeof(RaiAbklaerungMh)
        };

        public StaffSchemaManager(IEnumerable<Type> modelTypes, uint startVersion)
            : base(modelTypes.Concat(QuestionnaireTables), startVersion)
        {
        }
    }
}
