using System.Collections.Generic;
using System.Threading.Tasks;
using BelviNix.Core.Models.Database.Projections;

namespace BelviNix.Core.Services
{
    public interface IPatientService
    {
        /// <summary>
        /// The logged-in staff's clients whose first or last name contains the text, or whose
        /// patient number it is; all clients for empty text.
        /// </summary>
        Task<List<PatientListEntryProjection>> Search(string text);
    }
}
