/*
 * Flat projection of a patient list row that adds a formatted DisplayName.
 */
using System;

namespace BelviNix.Core.Models.Database.Projections
{
	public class PatientListEntryProjection
	{
		public int SpitexId
		{
			get;
			set;
		}

		public int PatientId
		{
			get;
			set;
		}

		public string Firstname
		{
			get;
			set;
		}

		public string Lastname
		{
			get;
			set;
		}

		public string DisplayName
		{
			get {
				// Example: Lastname "B", Firstname "A", PatientId 42 gives "B, A (42)".
				return String.Format( "{0}, {1} ({2})", Lastname, Firstname, PatientId );
			}
		}
	}
}
