/*
 * Searches the current staff member's clients through that member's own connection. It returns
 * list projections sorted by last name, first name and patient id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using BelviNix.Core.Models.Database;
using BelviNix.Core.Models.Database.Projections;

namespace BelviNix.Core.Services
{
    public class PatientService : IPatientService
    {
        private readonly IStaffService _staffService;

        public PatientService(IStaffService staffService)
        {
            _staffService = staffService.NotNull();
        }

        public async Task<List<PatientListEntryProjection>> Search(string text)
        {
            var staff = await _staffService.GetCurrentUser().AnyContext();
            // Null and surrounding spaces are reduced to a clean search text, so "  " searches the
            // same as "".
            var search = (text ?? string.Empty).Trim();
            return await staff.Connection.RunInTransaction(c =>
            {
                var table = c.GetMapping<Client>().TableName;
                // The search text binds to the first and fourth placeholders and the pattern to
                // the second and third. An empty search matches every client. "mei" matches names
                // containing mei (SQLite LIKE ignores ASCII case), and "42" also matches patient
                // id 42 exactly.
                var sql = $"select SpitexId, PatientId, Firstname, Lastname from {table} " +
                          "where ? = '' or Firstname like ? or Lastname like ? or cast(PatientId as text) = ? " +
                          "order by Lastname, Firstname, PatientId";
                var pattern = "%" + search + "%";
                return c.QueryAsync<PatientListEntryProjection>(sql, search, pattern, pattern, search);
            }).AnyContext();
        }
    }
}
