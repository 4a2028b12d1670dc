/*
 * Base record for stored answers, mapped to JSON names by attributes and to SQLite columns.
 * Equality and hashing rest on Gid, Frage_Id and Version only, and GetId hands Gid to the transfer
 * layer. New<T> builds a fresh answer with Id from GeneralAppID and a new Gid, while
 * ResetForNewAnswer blanks per-answer metadata on an existing object.
 */
using System;
using System.Collections.Generic;
using Prinonor.Common.Types;
using Newtonsoft.Json;
using SQLite;

namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	public abstract class BasisAbklaerung : ITransferEntity<Guid>
	{
		/// <summary>
		/// Static and writable: every later New&lt;T&gt; call copies its current value into Id, so
		/// changing it affects all answers created afterwards.
		/// </summary>
		public static int GeneralAppID = -1;

		[ JsonProperty( "id" ) ]
		[ PrimaryKey ]
		public long Id
		{
			get;
			set;
		}

		[ JsonProperty( "antwortguid" ) ]
		[ PrimaryKey ]
		public Guid Gid
		{
			get;
			set;
		}

		[ JsonProperty( "frage_id" ) ]
		public long Frage_Id
		{
			get;
			set;
		}

		[ JsonProperty( "version" ) ]
		public int? Version
		{
			get;
			set;
		}

		[ JsonProperty( "assessment" ) ]
		public int? Assessment
		{
			get;
			set;
		}

		[ JsonProperty( "patientnummer" ) ]
		public long Patientennummer
		{
			get;
			set;
		}

		[ JsonProperty( "datum" ) ]
		public DateTime? Datum
		{
			get;
			set;
		}

		[ JsonProperty( "fallnummer" ) ]
		[ MaxLength( 16 ) ]
		public string Fallnummer
		{
			get;
			set;
		}

		[ JsonProperty( "typ" ) ]
		[ MaxLength( 1 ) ]
		public string Typ
		{
			get;
			set;
		}

		[ JsonProperty( "wert" ) ]
		[ MaxLength( 16 ) ]
		public string Wert
		{
			get;
			set;
		}

		[ JsonProperty( "extension1" ) ]
		[ MaxLength( 512 ) ]
		public string Extension1
		{
			get;
			set;
		}

		[ JsonProperty( "extension2" ) ]
		[ MaxLength( 512 ) ]
		public string Extension2
		{
			get;
			set;
		}

		[ JsonProperty( "extension3" ) ]
		[ MaxLength( 512 ) ]
		public string Extension3
		{
			get;
			set;
		}

		[ JsonProperty( "extension4" ) ]
		[ MaxLength( 512 ) ]
		public string Extension4
		{
			get;
			set;
		}

		[ JsonProperty( "erdat" ) ]
		public DateTime? Erdat
		{
			get;
			set;
		}

		[ JsonProperty( "aendat" ) ]
		public DateTime? Aendat
		{
			get;
			set;
		}

		[ JsonProperty( "aenid" ) ]
		public long? Aenid
		{
			get;
			set;
		}

		[ JsonProperty( "pos" ) ]
		public int? Pos
		{
			get;
			set;
		}

		[ JsonProperty( "ignore" ) ]
		public int? Ue
		{
			get;
			set;
		}

		[ JsonProperty( "codtr" ) ]
		[ MaxLength( 1 ) ]
		public string Codtr
		{
			get;
			set;
		}

		/// <summary>
		/// Leaves Id, Frage_Id, Wert, the four Extension fields and Ue as they were; Gid becomes
		/// Guid.Empty, so reset answers with the same Frage_Id and Version compare equal until a
		/// new Gid is set.
		/// </summary>
		public virtual void ResetForNewAnswer()
		{
			Gid = Guid.Empty;
			Codtr = null;
			Pos = null;
			Datum = null;
			Aendat = null;
			Aenid = null;
			Erdat = null;
			Fallnummer = null;
			Assessment = null;
			Patientennummer = 0;
			Typ = null;
			Version = null;
		}

		public Guid GetId()
		{
			return Gid;
		}

		/// <summary>
		/// Example: the same Gid and Frage_Id with both Version null gives true even if Wert
		/// differs; Version 1 against null gives false.
		/// </summary>
		public override bool Equals( object obj )
		{
			if( !( obj is BasisAbklaerung other ) )
			{
				return false;
			}

			return Gid.Equals( other.Gid ) &&
				Frage_Id == other.Frage_Id &&
				Version == other.Version;
		}


		/// <summary>
		/// Uses the same three fields as Equals, so equal answers get equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			var hashCode = 1223216746;
			hashCode = hashCode * -1521134295 + Gid.GetHashCode();
			hashCode = hashCode * -1521134295 + Frage_Id.GetHashCode();
			hashCode = hashCode * -1521134295 + EqualityComparer<int?>.Default.GetHashCode( Version );
			return hashCode;
		}

		public static AnswerType New<AnswerType>() where AnswerType : BasisAbklaerung, new()
		{
			var result = new AnswerType();
			result.Id = GeneralAppID;
			result.Gid = Guid.NewGuid();
			return result;
		}
	}
}
