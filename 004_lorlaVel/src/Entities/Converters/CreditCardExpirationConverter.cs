/*
 * Both directions delegate to CreditCardExpiration. Reading hands the JSON string to Parse, so
 * text that Parse rejects fails there; writing emits ToLongString.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities.Converters
{
  /// <summary>
  /// CreditCardExpiration as "MMyyyy" text; reads every form CreditCardExpiration.Parse reads.
  /// </summary>
  public class CreditCardExpirationConverter : JsonConverter<CreditCardExpiration>
  {
    /// <summary>
    /// Expects a string token; GetString throws for numbers and other token kinds.
    /// </summary>
    public override CreditCardExpiration Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
      CreditCardExpiration.Parse(reader.GetString());

    public override void Write(Utf8JsonWriter writer, CreditCardExpiration value, JsonSerializerOptions options) =>
      writer.WriteStringValue(value.ToLongString());
  }
}
