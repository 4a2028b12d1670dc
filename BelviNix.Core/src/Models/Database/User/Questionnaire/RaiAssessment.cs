/*
 * SQLite record keyed by Id, with a name of at most 64 characters, audit fields and a position;
 * GetId returns Id for transfer.
 */
using System;
using Prinonor.Common.Types;
using SQLite;

namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	public class RaiAssessment : TransferEntity
	{
		[ PrimaryKey ]
		public long Id
		{
			get;
			set;
		}

		[ MaxLength( 64 ) ]
		public string Bezeichnung
		{
			get;
			set;
		}

		public DateTime? Erdat
		{
			get;
			set;
		}

		public DateTime? Aendat
		{
			get;
			set;
		}

		public int? Aenid
		{
			get;
			set;
		}

		public int? Pos
		{
			get;
			set;
		}

		public override long GetId()
		{
			return Id;
		}
	}
}
