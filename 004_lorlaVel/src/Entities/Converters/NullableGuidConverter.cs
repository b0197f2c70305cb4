/*
 * A missing value is written as JSON null and a present one as the writer's Guid text. HandleNull
 * lets Read and Write deal with nulls themselves.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities.Converters
{
  /// <summary>
  /// Guid? as text; null and blank text read as null.
  /// </summary>
  public class NullableGuidConverter : JsonConverter<Guid?>
  {
    public override bool HandleNull => true;

    public override Guid? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
      var text = reader.TokenType == JsonTokenType.Null ? null : reader.GetString();
      // Non-blank text that is not a Guid makes Guid.Parse throw FormatException.
      return string.IsNullOrWhiteSpace(text) ? (Guid?)null : Guid.Parse(text);
    }

    public override void Write(Utf8JsonWriter writer, Guid? value, JsonSerializerOptions options)
    {
      if (value.HasValue) writer.WriteStringValue(value.Value);
      else writer.WriteNullValue();
    }
  }
}
