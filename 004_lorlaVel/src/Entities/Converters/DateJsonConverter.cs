/*
 * Two converters for Date: one for the plain struct, and one for Date? that turns null or blank
 * text into null. Both write through Date.ToString and read through Date.Parse.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities.Converters
{
  /// <summary>
  /// Date as "yyyy-MM-dd" text.
  /// </summary>
  public class DateJsonConverter : JsonConverter<Date>
  {
    /// <summary>
    /// If a JSON null reaches this method, GetString gives null and Date.Parse throws
    /// FormatException.
    /// </summary>
    public override Date Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
      Date.Parse(reader.GetString());

    public override void Write(Utf8JsonWriter writer, Date value, JsonSerializerOptions options) =>
      writer.WriteStringValue(value.ToString());
  }

  /// <summary>
  /// Date? as "yyyy-MM-dd" text; null and blank text read as null.
  /// </summary>
  public class NullableDateJsonConverter : JsonConverter<Date?>
  {
    /// <summary>
    /// Lets Read see a Null token and Write see a missing value, so the branches below decide both
    /// cases.
    /// </summary>
    public override bool HandleNull => true;

    public override Date? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
      var text = reader.TokenType == JsonTokenType.Null ? null : reader.GetString();
      return string.IsNullOrWhiteSpace(text) ? (Date?)null : Date.Parse(text);
    }

    public override void Write(Utf8JsonWriter writer, Date? value, JsonSerializerOptions options)
    {
      if (value.HasValue) writer.WriteStringValue(value.Value.ToString());
      else writer.WriteNullValue();
    }
  }
}
