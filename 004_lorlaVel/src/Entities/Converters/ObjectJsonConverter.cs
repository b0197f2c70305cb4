using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities.Converters
{
  /// <summary>
  /// Reads an object-typed value as a plain value: string, bool, long (or decimal, then double),
  /// Dictionary&lt;string, object&gt; for objects and List&lt;object&gt; for arrays. Writes the
  /// runtime type of the value.
  /// </summary>
  public class ObjectJsonConverter : JsonConverter<object>
  {
    public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
      using var document = JsonDocument.ParseValue(ref reader);
      return ToObject(document.RootElement, false);
    }

    public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
    {
      if (value == null) writer.WriteNullValue();
      else if (value.GetType() == typeof(object)) { writer.WriteStartObject(); writer.WriteEndObject(); }
      else JsonSerializer.Serialize(writer, value, value.GetType(), options);
    }

    /// <summary>
    /// Objects become ExpandoObjects when expando is set, else dictionaries.
    /// </summary>
    internal static object ToObject(JsonElement element, bool expando)
    {
      switch (element.ValueKind)
      {
        case JsonValueKind.String: return element.GetString();
        case JsonValueKind.True: return true;
        case JsonValueKind.False: return false;
        case JsonValueKind.Number:
          if (element.TryGetInt64(out var l)) return l;
          if (element.TryGetDecimal(out var m)) return m;
          return element.GetDouble();
        case JsonValueKind.Array: return element.EnumerateArray().Select(e => ToObject(e, expando)).ToList();
        case JsonValueKind.Object:
          IDictionary<string, object> result = expando ? new ExpandoObject() : new Dictionary<string, object>();
          foreach (var property in element.EnumerateObject()) result[property.Name] = ToObject(property.Value, expando);
          return result;
        default: return null;
      }
    }
  }
}
