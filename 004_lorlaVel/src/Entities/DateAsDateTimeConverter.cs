using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace lorlaVel.Entities
{
	/// <summary>
	/// Writes Date and Date? as the base ISO date-time text and reads them back, so Date must
	/// convert to and from DateTime both ways.
	/// </summary>
	public class DateAsDateTimeConverter : IsoDateTimeConverter
	{
		public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
		{
			// value is never null here, since GetType would throw on it.
			var type = value.GetType ();
			if (IsNullableDate (type)) {
				// nullable date => nullable datetime
				DateTime? date = (Date?)value;
				base.WriteJson (writer, date, serializer);
			} else if (IsDateType (type)) {
				// date => datetime
				base.WriteJson (writer, (DateTime) (Date) value, serializer);
			} else {
				throw new NotSupportedException ("Only supports conversion of Date and Date? types.");
			}
		}
		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// this base call may throw some of its exceptions
			// we're not doing much error checking with the value given
			// the base class should cover most cases for us
			var datetimeValue = base.ReadJson (reader, objectType, existingValue, serializer);
			// Nullable is checked before plain Date, since a Date? target must keep a null read as
			// null rather than cast it to Date.
			if (IsNullableType (objectType) && Nullable.GetUnderlyingType (objectType) == typeof(Date)) {
				return (Date?)(DateTime?)datetimeValue;
			} else if (objectType == typeof(Date)) {
				// datetime => date
				return (Date)(DateTime)datetimeValue;
			} else {
				// Any target other than Date or Date? is refused after the base read has already
				// run.
				throw new NotSupportedException ("DateConverter only supports Date and Date? types.");
			}
		}
		private bool IsNullableDate (Type type)
		{
			return IsNullableType (type) && IsDateType (Nullable.GetUnderlyingType (type));
		}
		private bool IsNullableType (Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}
		private bool IsDateType (Type type)
		{
			return type == typeof(Date);
		}
		public override bool CanConvert (Type objectType)
		{
			return objectType == typeof(Date) || objectType == typeof(Date?);
		}
	}

}
