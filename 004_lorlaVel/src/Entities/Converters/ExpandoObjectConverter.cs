using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities.Converters
{
  /// <summary>
  /// An object-typed property holding an ExpandoObject: JSON objects read as ExpandoObjects
  /// (nested ones too), other values as ObjectJsonConverter reads them.
  /// </summary>
  public class ExpandoObjectConverter : JsonConverter<object>
  {
    public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
      using var document = JsonDocument.ParseValue(ref reader);
      return ObjectJsonConverter.ToObject(document.RootElement, true);
    }

    public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
    {
      if (value is IDictionary<string, object> dictionary)
      {
        writer.WriteStartObject();
        foreach (var kvp in dictionary)
        {
          writer.WritePropertyName(kvp.Key);
          Write(writer, kvp.Value, options);
        }
        writer.WriteEndObject();
      }
      else if (value == null) writer.WriteNullValue();
      else JsonSerializer.Serialize(writer, value, value.GetType(), options);
    }
  }
}
