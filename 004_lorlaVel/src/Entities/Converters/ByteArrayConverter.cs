/*
 * Converts byte arrays to and from Base64 JSON strings, so System.Text.Json reads and writes them
 * as text rather than as number arrays.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities.Converters
{
  public class ByteArrayConverter : JsonConverter<byte[]>
  {
    public override byte[] Read(
      ref Utf8JsonReader reader,
      Type typeToConvert,
      JsonSerializerOptions options) {
      string encodedText = reader.GetString();
      // A JSON null gives a null string here, which FromBase64String rejects with an exception.
      return System.Convert.FromBase64String(encodedText);
    }

    public override void Write(
      Utf8JsonWriter writer,
      byte[] value,
      JsonSerializerOptions options) {
      writer.WriteStringValue(System.Convert.ToBase64String(value));
    }
  }
}
