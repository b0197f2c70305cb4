/*
 * Gives each ExpandableEntity type a converter that round-trips undeclared JSON properties through
 * CustomFields. Both directions first run the default serializer with a copy of the options that
 * lacks this factory, then adjust the result. Reading adds every property the type does not
 * declare to CustomFields. Writing copies the default output, drops the CustomFields property and
 * appends each custom field at the top level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities.Converters
{
  /// <summary>
  /// Writes an ExpandableEntity with its custom fields flattened beside its own properties, and
  /// reads properties the type does not declare into CustomFields.
  /// </summary>
  public class ExpandableEntitySystemTextJsonConverter : JsonConverterFactory
  {
    public override bool CanConvert(Type typeToConvert) => typeof(ExpandableEntity).IsAssignableFrom(typeToConvert);

    /// <summary>
    /// One EntityConverter&lt;T&gt; is created per concrete type, so each converter caches the
    /// declared names of its own type's properties.
    /// </summary>
    public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) =>
      (JsonConverter)Activator.CreateInstance(typeof(EntityConverter<>).MakeGenericType(typeToConvert), options);

    private class EntityConverter<T> : JsonConverter<T> where T : ExpandableEntity
    {
      // The same options without this factory, so the entity itself is written the default way.
      private readonly JsonSerializerOptions _inner;
      private readonly HashSet<string> _declared;
      private readonly string _customFieldsName;

      public EntityConverter(JsonSerializerOptions options)
      {
        // The copy is taken and stripped before use. Calling the serializer with the original
        // options would reach this factory again and recurse.
        _inner = new JsonSerializerOptions(options);
        foreach (var converter in _inner.Converters.OfType<ExpandableEntitySystemTextJsonConverter>().ToList())
          _inner.Converters.Remove(converter);
        // The set is case-insensitive and holds the CLR name, any JsonPropertyName and the
        // naming-policy name. With camelCase, FirstName adds both FirstName and firstName.
        _declared = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
          _declared.Add(property.Name);
          var jsonName = property.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name;
          if (jsonName != null) _declared.Add(jsonName);
          if (options.PropertyNamingPolicy != null) _declared.Add(options.PropertyNamingPolicy.ConvertName(property.Name));
        }
        _customFieldsName = options.PropertyNamingPolicy?.ConvertName(nameof(ExpandableEntity.CustomFields)) ?? nameof(ExpandableEntity.CustomFields);
      }

      public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
      {
        using var document = JsonDocument.ParseValue(ref reader);
        var entity = document.RootElement.Deserialize<T>(_inner);
        // A JSON null or a non-object root has no properties to collect, so it is returned exactly
        // as the default read produced it.
        if (entity == null || document.RootElement.ValueKind != JsonValueKind.Object) return entity;
        entity.CustomFields ??= new Dictionary<string, object>();
        // Values become strings, bools, numbers, dictionaries and lists. A key already read into
        // CustomFields is overwritten.
        foreach (var property in document.RootElement.EnumerateObject().Where(p => !_declared.Contains(p.Name)))
          entity.CustomFields[property.Name] = ObjectJsonConverter.ToObject(property.Value, false);
        return entity;
      }

      public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
      {
        var element = JsonSerializer.SerializeToElement(value, _inner);
        var written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        writer.WriteStartObject();
        foreach (var property in element.EnumerateObject().Where(p => p.Name != _customFieldsName))
        {
          property.WriteTo(writer);
          written.Add(property.Name);
        }
        // A custom field named like a declared property is left out rather than written twice.
        foreach (var kvp in value.CustomFields ?? new Dictionary<string, object>())
        {
          // The set is case-insensitive, so a custom field named email is also skipped when Email
          // was already written.
          if (!written.Add(kvp.Key)) continue;
          writer.WritePropertyName(kvp.Key);
          JsonSerializer.Serialize(writer, kvp.Value, kvp.Value?.GetType() ?? typeof(object), _inner);
        }
        writer.WriteEndObject();
      }
    }
  }
}
