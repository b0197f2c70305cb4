using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities.Converters
{
  /// <summary>
  /// System.Type as its assembly-qualified name; an unknown name throws on read.
  /// </summary>
  public class TypeJsonConverter : JsonConverter<Type>
  {
    public override Type Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
      var name = reader.GetString();
      return string.IsNullOrEmpty(name) ? null : Type.GetType(name, true);
    }

    public override void Write(Utf8JsonWriter writer, Type value, JsonSerializerOptions options) =>
      writer.WriteStringValue(value.AssemblyQualifiedName);
  }
}
