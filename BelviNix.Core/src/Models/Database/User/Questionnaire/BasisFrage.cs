/*
 * Base record for stored questions, extending TransferEntity with GetId returning Id. Equality and
 * hashing combine Id with Version, so separate versions of one question are distinct, and Muss is
 * read from JSON through MussBooleanConverter.
 */
using System;
using Prinonor.Common.Types;
using Newtonsoft.Json;
using SQLite;

namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	public abstract class BasisFrage : TransferEntity
	{
		[ PrimaryKey ]
		public long Id
		{
			get;
			set;
		}

		[ PrimaryKey ]
		public int Version
		{
			get;
			set;
		}

		public int? Type
		{
			get;
			set;
		}

		public int? Fragetyp
		{
			get;
			set;
		}

		public int? Laufnr
		{
			get;
			set;
		}
		
		public int? SubLaufnr
		{
			get;
			set;
		}
		
		public int? Raster
		{
			get;
			set;
		}

		[ MaxLength( 16 ) ]
		public string Inhalt
		{
			get;
			set;
		}

		/// <summary>
		/// Reads the string "1" as true and any other string or null as false; CanWrite is false,
		/// so the converter is not used when writing.
		/// </summary>
		[JsonConverter(typeof(MussBooleanConverter))]
		public bool Muss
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

		[ MaxLength( 16 ) ]
		public string Bereich
		{
			get;
			set;
		}

		[ MaxLength( 255 ) ]
		[ JsonProperty( "bereich_bez" ) ]
		public string BereichBez
		{
			get;
			set;
		}


		[ MaxLength( 255 ) ]
		public string Ueberschrift
		{
			get;
			set;
		}

		[ MaxLength( 512 ) ]
		public string Text1
		{
			get;
			set;
		}
		
		[ MaxLength( 512 ) ]
		public string Text2
		{
			get;
			set;
		}

		[ MaxLength( 512 ) ]
		public string Text3
		{
			get;
			set;
		}

		[ MaxLength( 16 ) ]
		public string ICode
		{
			get;
			set;
		}

		[ MaxLength( 16 ) ]
		public string Item
		{
			get;
			set;
		}


		public BasisFrage() { }


		/// <summary>
		/// Text and metadata columns are ignored, so a changed copy with the same Id and Version
		/// still counts as equal.
		/// </summary>
		public override bool Equals( object obj )
		{
			return obj is BasisFrage other &&
				Id == other.Id &&
				Version == other.Version;
		}

		public override int GetHashCode()
		{
			// unchecked keeps the multiplications from throwing even in an overflow-checked build.
			return unchecked( -612338121 * -1521134295 + Id.GetHashCode() ) * -1521134295 + Version.GetHashCode();
		}

		public override long GetId()
		{
			return Id;
		}
	}
}
