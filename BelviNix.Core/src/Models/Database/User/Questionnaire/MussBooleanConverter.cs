using System;
using Newtonsoft.Json;

namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	/// <summary>
	/// JSON Converted for the booleans as they are returned by RaiContentTable.
	/// '0', '1und0' or null lead to false, '1' leads to true.
	/// </summary>
	/// https://stackoverflow.com/questions/9315376/how-to-parse-custom-boolean-values-during-deserialisation
	public class MussBooleanConverter : JsonConverter
	{
		/// <summary>
		/// Read-only converter: it is used for deserialisation and never for writing.
		/// </summary>
		public override bool CanRead
		{
			get
			{
				return true;
			}
		}


		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Returns true only for bool?; when attached with JsonConverter on a property, the
		/// attribute applies it regardless.
		/// </summary>
		public override bool CanConvert( Type objectType )
		{
			return objectType == typeof( bool? );
		}


		/// <summary>
		/// Casts reader.Value to string, so a JSON number or boolean token throws here. Only the
		/// exact string "1" gives true.
		/// </summary>
		public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer )
		{
			var val = ( string ) reader.Value;

			if( "1".Equals( val ) )
			{
				return true;
			}
			else if( "0".Equals( val ) )
			{
				return false;
			}
			else if( "null".Equals( val ) )
			{
				return false;
			}
			else
			{
				return false;
			}
		}


		public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
		{
			throw new NotSupportedException();
		}
	}
}
