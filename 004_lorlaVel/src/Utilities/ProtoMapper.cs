using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Type = System.Type;
using Enum = System.Enum;
using Newtonsoft.Json;
using lorlaVel.Entities;

namespace lorlaVel.Utilities;

/// <summary>
/// Maps entity properties to generated protobuf message properties by name, with reflection results
/// cached per type pair; a type pair is only ever cached once, so later changes to the types are
/// not picked up at runtime.
/// </summary>
public static class ProtoMapper
{
    // Cache property mappings per (TEntity, TProto) type pair
    private static readonly ConcurrentDictionary<(Type Entity, Type Proto), PropertyMapping[]> _mappingCache = new();

    // Cache custom field properties per (entity, proto) type pair
    private static readonly ConcurrentDictionary<(Type Entity, Type Proto), PropertyInfo[]> _customFieldPropertiesCache = new();

    /// <summary>
    /// Convert Entity to Proto
    /// </summary>
    /// <typeparam name="TEntity">Entity type</typeparam>
    /// <typeparam name="TProto">Proto message type</typeparam>
    /// <param name="entity">Entity instance</param>
    /// <returns>Proto message</returns>
    public static TProto ToProto<TEntity, TProto>(this TEntity entity) where TProto : IMessage, new()
    {
        if (entity == null) return default;

        var proto = new TProto();
        var mappings = GetMappings<TEntity, TProto>();

        foreach (var mapping in mappings)
        {
            var value = mapping.EntityGetter(entity);
            // A null entity value clears the proto field through its generated Clear method when
            // one exists; otherwise the setter decides whether a null is written.
            if (value == null && mapping.ClearMethod != null)
            {
                mapping.ClearMethod.Invoke(proto, null);
            }
            else
            {
                mapping.ProtoSetter(proto, value);
            }
        }

        // Handle custom fields via Expandable (if both entity and proto support it)
        if (entity is ExpandableEntity expandable && proto is IMessage protoMessage)
        {
            MapCustomFields(expandable, protoMessage);
        }

        return proto;
    }

    /// <summary>
    /// Convert Proto message to a case-insensitive dictionary suitable for CEL evaluation.
    /// </summary>
    public static IDictionary<string, object> ToCelDictionary(this IMessage proto)
    {
        if (proto == null) return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        var dict = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // Standard proto properties
        foreach (var prop in proto.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
            // Descriptor and Parser are protobuf plumbing rather than data, and Expandable is
            // flattened separately below.
            if (prop.Name == "Expandable" || !prop.CanRead || prop.Name == "Descriptor" || prop.Name == "Parser")
            {
                continue;
            }

            var value = prop.GetValue(proto);
            var celValue = ConvertValueForCel(value);
            // Null results, including empty ByteStrings, leave the key absent rather than present
            // with a null value.
            if (celValue != null)
            {
                dict[prop.Name] = celValue;
            }
        }

        // Additional properties
        var expandableProp = proto.GetType().GetProperty("Expandable");
        var expandable = expandableProp?.GetValue(proto);
        if (expandable != null)
        {
            var customFieldsProp = expandable.GetType().GetProperty("CustomFields");
            if (customFieldsProp?.GetValue(expandable) is IDictionary<string, Value> customFields)
            {
                var parsedCustomFields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (var kvp in customFields)
                {
                    var parsedValue = ConvertFromProtoValue(kvp.Value);
                    // Custom fields are written at the top level after standard properties, so a
                    // custom field whose name matches a standard property overrides it, ignoring
                    // case.
                    dict[kvp.Key] = parsedValue;
                    parsedCustomFields[kvp.Key] = parsedValue;
                }

                // The nested "data" entry only appears when there is at least one custom field,
                // and it also overrides any standard property named "data".
                if (parsedCustomFields.Count > 0)
                {
                    dict["data"] = parsedCustomFields;
                }
            }
        }

        return dict;
    }

    /// <summary>
    /// Populates an existing entity instance from a Proto message.
    /// </summary>
    public static void PopulateFromProto<TProto, TEntity>(this TProto proto, TEntity entity) where TProto : IMessage where TEntity : class
    {
        if (proto == null) throw new ArgumentNullException(nameof(proto));
        if (entity == null) throw new ArgumentNullException(nameof(entity));

        var mappings = GetMappings<TEntity, TProto>();

        foreach (var mapping in mappings)
        {
            var value = mapping.ProtoGetter(proto);

            // A null proto value, or any value for a nullable entity property, is skipped unless
            // there is no HasX presence property or presence reports set, so unset optional fields
            // leave the entity value untouched.
            if ((value == null || mapping.IsOptional) && !ShouldMapDefault(mapping, proto)) continue;

            var convertedValue = ConvertValueFromProto(value, mapping);
            // A null result never overwrites the entity, so empty strings, empty bytes and
            // unconvertible values keep the entity's existing value when populating.
            if (convertedValue != null)
            {
                mapping.EntitySetter(entity, convertedValue);
            }
        }

        if (entity is ExpandableEntity expandable && proto is IMessage protoMessage)
        {
            LoadCustomFieldsFromProto(expandable, protoMessage);
        }
    }

    /// <summary>
    /// Converts a proto property value into a form usable for CEL evaluation.
    /// </summary>
    private static object ConvertValueForCel(object value)
    {
        if (value == null) return null;

        if (value is ByteString bytes)
        {
            if (bytes.IsEmpty) return null;

            // A 16-byte value is rendered as a Guid string; any other length is read as UTF-8
            // text.
            if (bytes.Length == 16)
            {
                try
                {
                    return new Guid(bytes.ToByteArray()).ToString();
                }
                catch
                {
                    return bytes.ToStringUtf8();
                }
            }

            return bytes.ToStringUtf8();
        }

        if (value is Timestamp timestamp)
        {
            return timestamp.ToDateTime();
        }

        if (value.GetType().IsEnum)
        {
            return value.ToString();
        }

        if (value is IMessage message)
        {
            return ToCelDictionary(message);
        }

        // Strings are enumerable, so they are excluded here to keep them from being split into
        // characters. Repeated fields become lists with each item converted recursively.
        if (!(value is string) && value is IEnumerable enumerable)
        {
            var list = new List<object>();
            foreach (var item in enumerable)
            {
                list.Add(ConvertValueForCel(item));
            }
            return list;
        }

        return value;
    }

    /// <summary>
    /// Convert Proto message to Entity
    /// </summary>
    public static TEntity FromProto<TProto, TEntity>(this TProto proto) where TProto : IMessage where TEntity : new()
    {
        if (proto == null) return default;

        var entity = new TEntity();
        var mappings = GetMappings<TEntity, TProto>();

        foreach (var mapping in mappings)
        {
            var value = mapping.ProtoGetter(proto);

            if ((value == null || mapping.IsOptional) && !ShouldMapDefault(mapping, proto)) continue;

            var convertedValue = ConvertValueFromProto(value, mapping);
            if (convertedValue != null)
            {
                mapping.EntitySetter(entity, convertedValue);
            }
        }

        if (entity is ExpandableEntity expandable && proto is IMessage protoMessage)
        {
            LoadCustomFieldsFromProto(expandable, protoMessage);
        }

        return entity;
    }

    #region Mapping Configuration

    /// <summary>
    /// Gets property mappings between entity and proto types (cached).
    /// </summary>
    private static PropertyMapping[] GetMappings<TEntity, TProto>()
    {
        var key = (typeof(TEntity), typeof(TProto));

        // GetOrAdd may run this factory more than once under contention, but the result depends
        // only on the two types, so any winner is equivalent. The factory also fills the
        // custom-field cache as a side effect.
        return _mappingCache.GetOrAdd(key, _ =>
        {
            var entityProps = typeof(TEntity)
                .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanRead && p.CanWrite)
                .ToList();

            var protoProps = typeof(TProto)
                .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanRead && p.CanWrite)
                .ToList();

            var result = new List<PropertyMapping>();
            var unmatchedEntityProps = new List<PropertyInfo>();

            foreach (var entityProp in entityProps)
            {
                // Indexer properties cannot be mapped to proto messages; skip them.
                if (entityProp.GetIndexParameters().Length > 0) continue;

                // ExpandableEntity base class properties should NOT be auto-mapped
                // They get special handling via the Expandable container
                // This prevents contaminating proto classes that don't have an Expandable field
                if (entityProp.DeclaringType == typeof(ExpandableEntity))
                {
                    continue;
                }

                // Only the first character is upper-cased, and the lookup below ignores case
                // anyway, so "id" and "Id" both match a proto property "Id".
                var protoName = ToPascalCase(entityProp.Name);
                var protoProp = protoProps.FirstOrDefault(p => p.Name.Equals(protoName, StringComparison.OrdinalIgnoreCase));

                if (protoProp != null && AreTypesCompatible(entityProp.PropertyType, protoProp.PropertyType))
                {
                    var entityProperty = entityProp;
                    var protoProperty = protoProp;
                    var clearMethodName = "Clear" + protoProp.Name;
                    var clearMethod = typeof(TProto).GetMethod(clearMethodName, BindingFlags.Instance | BindingFlags.Public);
                    
                    var mapping = new PropertyMapping
                    {
                        EntityProperty = entityProperty,
                        ProtoProperty = protoProperty,
                        EntityGetter = e => entityProperty.GetValue(e),
                        EntitySetter = (e, v) => entityProperty.SetValue(e, v),
                        ProtoGetter = p => protoProperty.GetValue(p),
                        ClearMethod = clearMethod,
                        IsOptional = IsNullable(entityProperty.PropertyType)
                    };
                    mapping.ProtoSetter = (p, v) =>
                    {
                        var convertedValue = ConvertForProtoSetter(v, entityProperty.PropertyType, protoProperty.PropertyType);
                        // For nullable entity properties a null converted value is skipped,
                        // leaving the proto default; for non-nullable ones the converted default
                        // is always written.
                        if (convertedValue != null || !mapping.IsOptional)
                        {
                            protoProperty.SetValue(p, convertedValue);
                        }
                    };

                    result.Add(mapping);
                }
                else
                {
                    // This entity property has no matching proto property — it will fall
                    // into the Expandable.CustomFields bag at serialization time.
                    unmatchedEntityProps.Add(entityProp);
                }
            }

            // Cache the unmatched entity properties per (entity, proto) pair so custom-field
            // serialization can enumerate all CLR custom-field properties, not just CustomFields dictionary.
            _customFieldPropertiesCache[key] = unmatchedEntityProps.ToArray();

            return result.ToArray();
        });
    }

    /// <summary>
    /// Gets all property info objects for custom field mapping between entity and proto types (cached).
    /// Returns an array of PropertyInfo that only exist in entity but not in proto.
    /// </summary>
    private static PropertyInfo[] GetCustomFieldProperties(ValueTuple<Type, Type> key, Type protoType)
    {
        // A cache hit returns whatever GetMappings stored, which also excludes properties whose
        // names matched but whose types were not compatible; the fallback below only excludes
        // names present on the proto.
        if (_customFieldPropertiesCache.TryGetValue(key, out var cached)) return cached;

        // Compute and cache - collect all entity properties that don't exist in proto
        var protoProps = new HashSet<string>(
            protoType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanRead && p.CanWrite)
                .Select(p => p.Name),
            StringComparer.OrdinalIgnoreCase
        );

        var entityType = key.Item1;
        var customProps = entityType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .Where(p => p.CanRead && p.CanWrite
                        && p.GetIndexParameters().Length == 0
                        && p.DeclaringType != typeof(ExpandableEntity)
                        && !protoProps.Contains(ToPascalCase(p.Name)))
            .ToArray();

        _customFieldPropertiesCache[key] = customProps;
        return customProps;
    }

    /// <summary>
    /// Checks if entity type and proto type are compatible for mapping
    /// </summary>
    private static bool AreTypesCompatible(Type entityType, Type protoType)
    {
        // Exact type match
        if (entityType == protoType) return true;

        // Proto type can be assigned from entity type (e.g., string -> string)
        if (protoType.IsAssignableFrom(entityType)) return true;

        // Check for common conversions
        var entityUnderlying = Nullable.GetUnderlyingType(entityType) ?? entityType;

        // Nullable entity types are unwrapped first, so int? matches long just like int. The last
        // two pairs are already covered by the exact and assignable checks above.
        var conversions = new[]
        {
            (typeof(Guid), typeof(string)),
            (typeof(Guid), typeof(ByteString)),
            (typeof(DateTime), typeof(Timestamp)),
            (typeof(string), typeof(ByteString)),
            (typeof(byte[]), typeof(ByteString)),
            (typeof(int), typeof(long)),
            (typeof(float), typeof(double)),
            (typeof(int), typeof(int)),  // For enums -> int
            (typeof(string), typeof(string)),  // For enums -> string
        };

        return conversions.Any(c => c.Item1 == entityUnderlying && c.Item2 == protoType);
    }

    /// <summary>
    /// Converts value for setting on proto property
    /// </summary>
    private static object ConvertForProtoSetter(object value, Type sourceType, Type targetType)
    {
        if (value == null)
        {
            // A null target of value type gets its default, for example 0 for long.
            return targetType.IsValueType ? GetDefaultValue(targetType) : null;
        }

        var valueType = value.GetType();

        // Guid -> string (protobuf string representation)
        if ((valueType == typeof(Guid) || valueType == typeof(Guid?)) && targetType == typeof(string))
        {
            return value.ToString();
        }

        // string -> ByteString
        if (valueType == typeof(string) && targetType == typeof(ByteString))
        {
            var str = (string)value;
            return string.IsNullOrEmpty(str) ? ByteString.Empty : ByteString.CopyFromUtf8(str);
        }

        // byte[] -> ByteString
        if (valueType == typeof(byte[]) && targetType == typeof(ByteString))
        {
            var bytes = (byte[])value;
            return bytes == null || bytes.Length == 0 ? ByteString.Empty : ByteString.CopyFrom(bytes);
        }

        // Guid -> ByteString (16 bytes)
        if ((valueType == typeof(Guid) || valueType == typeof(Guid?)) && targetType == typeof(ByteString))
        {
            var guid = valueType == typeof(Guid?) ? ((Guid?)value).GetValueOrDefault() : (Guid)value;
            return ByteString.CopyFrom(guid.ToByteArray());
        }

        // DateTime -> Timestamp
        if ((valueType == typeof(DateTime) || valueType == typeof(DateTime?)) && targetType == typeof(Timestamp))
        {
            // A boxed DateTime? unboxes as DateTime, so this cast holds for both checks.
            // Timestamp.FromDateTime requires UTC, hence the conversion of Local and Unspecified
            // kinds first.
            var dt = (DateTime)value;
            var utc = dt.Kind == DateTimeKind.Utc ? dt : dt.ToUniversalTime();
            return Timestamp.FromDateTime(utc);
        }

        // int -> long
        if (valueType == typeof(int) && targetType == typeof(long))
        {
            return (long)(int)value;
        }

        // float -> double
        if (valueType == typeof(float) && targetType == typeof(double))
        {
            return (double)(float)value;
        }

        if (value is IProtoConvertible convertible)
        {
            return convertible.ToProto();
        }

        // Directly assignable types
        if (targetType.IsAssignableFrom(valueType))
        {
            return value;
        }

        // Values that cannot be converted become the target default rather than throwing.
        return GetDefaultValue(targetType);
    }

    /// <summary>
    /// Converts value from proto property
    /// </summary>
    private static object ConvertValueFromProto(object value, PropertyMapping mapping)
    {
        if (value == null) return null;

        var valueType = value.GetType();
        var entityType = mapping.EntityProperty.PropertyType;
        var entityUnderlying = Nullable.GetUnderlyingType(entityType) ?? entityType;

        // string -> Guid
        if (valueType == typeof(string) && entityUnderlying == typeof(Guid))
        {
            var str = (string)value;
            // An empty string maps to null and is therefore skipped by the caller; a malformed
            // non-empty string throws FormatException.
            return string.IsNullOrEmpty(str) ? (Guid?)null : Guid.Parse(str);
        }

        // ByteString -> string
        if (valueType == typeof(ByteString) && entityUnderlying == typeof(string))
        {
            var bs = (ByteString)value;
            return bs.IsEmpty ? null : bs.ToStringUtf8();
        }

        // ByteString -> byte[]
        if (valueType == typeof(ByteString) && entityUnderlying == typeof(byte[]))
        {
            var bs = (ByteString)value;
            return bs.IsEmpty ? null : bs.ToByteArray();
        }

        // ByteString -> Guid
        if (valueType == typeof(ByteString) && entityUnderlying == typeof(Guid))
        {
            var bs = (ByteString)value;
            // new Guid(byte[]) requires exactly 16 bytes, so other lengths throw.
            return bs.IsEmpty ? (Guid?)null : new Guid(bs.ToByteArray());
        }

        // Timestamp -> DateTime
        if (valueType == typeof(Timestamp) && entityUnderlying == typeof(DateTime))
        {
            var ts = (Timestamp)value;
            return ts.ToDateTime();
        }

        // long -> int
        if (valueType == typeof(long) && entityUnderlying == typeof(int))
        {
            return (int)(long)value;
        }

        // double -> float
        if (valueType == typeof(double) && entityUnderlying == typeof(float))
        {
            return (float)(double)value;
        }

        // Direct assignment for compatible types
        if (entityType.IsAssignableFrom(valueType))
        {
            return value;
        }

        return null;
    }

    /// <summary>
    /// Maps Expandable properties from entity to proto.
    /// </summary>
    private static void MapCustomFields(ExpandableEntity expandable, IMessage proto)
    {
        // Use reflection to find and populate Expandable property on the proto
        var expandableProp = proto.GetType().GetProperty("Expandable");
        if (expandableProp == null) return;

        // Create Expandable object if needed
        var expandableObj = expandableProp.GetValue(proto);
        if (expandableObj == null)
        {
            expandableObj = Activator.CreateInstance(expandableProp.PropertyType);
            expandableProp.SetValue(proto, expandableObj);
        }

        // Populate CustomFields dictionary
        var customFieldsProp = expandableObj.GetType().GetProperty("CustomFields");
        if (customFieldsProp == null) return;

        var customFields = customFieldsProp.GetValue(expandableObj) as IDictionary<string, Value>;
        if (customFields == null) return;

        // Copy the entity's CustomFields entries, skipping blank keys.
        foreach (var kvp in expandable.CustomFields)
        {
            // Whitespace-only keys are dropped; keys differing only in case are kept as separate
            // entries here.
            if (string.IsNullOrWhiteSpace(kvp.Key)) continue;
            customFields[kvp.Key] = ConvertToProtoValue(kvp.Value);
        }

        // Map CLR custom-field properties (unmatched entity properties) into CustomFields proto dictionary.
        var mappingKey = (expandable.GetType(), proto.GetType());
        var customFieldProperties = GetCustomFieldProperties(mappingKey, proto.GetType());
        foreach (var entityProp in customFieldProperties)
        {
            var value = entityProp.GetValue(expandable);
            // Typed custom-field properties are written after the CustomFields dictionary, so they
            // win over a dictionary entry with the same key.
            customFields[entityProp.Name] = ConvertToProtoValue(value);
        }
    }

    /// <summary>
    /// Converts a .NET value to a proto Value.
    /// </summary>
    internal static Value ConvertToProtoValue(object value)
    {
        if (value == null) return Value.ForNull();

        var protoValue = new Value();
        switch (value)
        {
            case string s: protoValue.StringValue = s; break;
            case bool b: protoValue.BoolValue = b; break;
            case int i: protoValue.NumberValue = i; break;
            case long l: protoValue.NumberValue = l; break;
            case double d: protoValue.NumberValue = d; break;
            case float f: protoValue.NumberValue = f; break;
            // Decimal is narrowed to double, so precision beyond double is lost.
            case decimal m: protoValue.NumberValue = (double)m; break;
            case Guid g: protoValue.StringValue = g.ToString(); break;
            case DateTime dt: protoValue.StringValue = dt.ToString("O"); break;
            // Lists of value types such as List<int> do not match IEnumerable<object> and fall
            // through to JSON serialization as a string.
            case IEnumerable<object> list:
                var listValue = new ListValue();
                foreach (var item in list)
                {
                    listValue.Values.Add(ConvertToProtoValue(item));
                }
                protoValue.ListValue = listValue;
                break;
            // Only dictionaries keyed by string with object values become a Struct; other
            // dictionaries are serialized to a JSON string.
            case IDictionary<string, object> dict:
                var structValue = new Struct();
                foreach (var kvp in dict)
                {
                    structValue.Fields[kvp.Key] = ConvertToProtoValue(kvp.Value);
                }
                protoValue.StructValue = structValue;
                break;
            default:
                // Fallback: convert to string
                try
                {
                    var str = JsonConvert.SerializeObject(value);
                    protoValue.StringValue = str;
                }
                catch
                {
                    protoValue.StringValue = value.ToString();
                }
                break;
        }

        return protoValue;
    }

    /// <summary>
    /// Loads custom fields from proto Expandable.
    /// </summary>
    private static void LoadCustomFieldsFromProto(ExpandableEntity entity, IMessage proto)
    {
        var expandableProp = proto.GetType().GetProperty("Expandable");
        if (expandableProp == null) return;

        var expandableObj = expandableProp.GetValue(proto);
        if (expandableObj == null) return;

        var customFieldsProp = expandableObj.GetType().GetProperty("CustomFields");
        if (customFieldsProp == null) return;

        var customFields = customFieldsProp.GetValue(expandableObj) as IDictionary<string, Value>;
        if (customFields == null) return;

        // Load mapped custom-field properties so entity CLR props also succeed after proto deserialization.
        var mappingKey = (entity.GetType(), proto.GetType());
        var customFieldProperties = GetCustomFieldProperties(mappingKey, proto.GetType());
        var customFieldNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var customFieldProperty in customFieldProperties)
        {
            customFieldNames.Add(customFieldProperty.Name);
        }

        foreach (var kvp in customFields)
        {
            var value = ConvertFromProtoValue(kvp.Value);
            if (customFieldNames.Contains(kvp.Key))
            {
                // Route back to CLR custom-field property if it exists.
                var property = entity.GetType().GetProperty(kvp.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                // When the property is missing or not writable the value is dropped, not added to
                // CustomFields.
                if (property != null && property.CanWrite)
                {
                    try
                    {
                        var convertedValue = ConvertToPropertyType(value, property.PropertyType);
                        property.SetValue(entity, convertedValue);
                    }
                    catch
                    {
                        // Fallback to CustomFields if conversion fails.
                        entity.CustomFields[kvp.Key] = value;
                    }
                }
            }
            else
            {
                // Only extras become Custom fields
                entity.CustomFields[kvp.Key] = value;
            }
        }
    }

    /// <summary>
    /// Converts a decoded value to the exact CLR property type, especially for strongly-typed custom fields.
    /// </summary>
    internal static object ConvertToPropertyType(object value, Type targetType)
    {
        if (value == null) return null;
        if (targetType.IsInstanceOfType(value)) return value;

        var underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;

        if (underlying == typeof(Guid) && value is string guidString)
        {
            return Guid.Parse(guidString);
        }

        if (underlying == typeof(DateTime) && value is string dateString)
        {
            // Parsing uses the current culture, and the resulting Kind depends on the text.
            return DateTime.Parse(dateString);
        }

        if (underlying.IsEnum && value is string enumString)
        {
            return Enum.Parse(underlying, enumString);
        }

        if (value is IConvertible)
        {
            // Convert.ChangeType throws for unsupported targets or overflow; the caller catches
            // that.
            return Convert.ChangeType(value, underlying);
        }

        return value;
    }

    /// <summary>
    /// Converts a proto Value to .NET object
    /// </summary>
    internal static object ConvertFromProtoValue(Value protoValue)
    {
        if (protoValue == null) return null;

        return protoValue.KindCase switch
        {
            Value.KindOneofCase.StringValue => protoValue.StringValue,
            Value.KindOneofCase.NumberValue =>
                protoValue.NumberValue == Math.Floor(protoValue.NumberValue)
                    && protoValue.NumberValue >= int.MinValue && protoValue.NumberValue <= int.MaxValue
                    ? (object)(int)protoValue.NumberValue
                    : protoValue.NumberValue,
            Value.KindOneofCase.BoolValue => protoValue.BoolValue,
            Value.KindOneofCase.ListValue => protoValue.ListValue.Values.Select(ConvertFromProtoValue).ToList(),
            Value.KindOneofCase.StructValue => protoValue.StructValue.Fields.ToDictionary(
                kvp => kvp.Key,
                kvp => ConvertFromProtoValue(kvp.Value)),
            _ => null
        };
    }

    /// <summary>
    /// Determines whether proto message should map default value when property is missing.
    /// </summary>
    private static bool ShouldMapDefault(PropertyMapping mapping, object proto)
    {
        // Only fields with presence tracking get a HasX property; without one the value is always
        // mapped.
        var hasProperty = proto.GetType().GetProperty("Has" + mapping.ProtoProperty.Name);
        return hasProperty == null || (bool)hasProperty.GetValue(proto);
    }

    /// <summary>
    /// Checks if type is nullable
    /// </summary>
    private static bool IsNullable(Type type)
    {
        return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
    }

    /// <summary>
    /// Converts PascalCase or camelCase to proto-compatible name
    /// </summary>
    private static string ToPascalCase(string name)
    {
        if (string.IsNullOrEmpty(name)) return name;
        return char.ToUpperInvariant(name[0]) + name.Substring(1);
    }

    /// <summary>
    /// Gets default value for value types
    /// </summary>
    private static object GetDefaultValue(Type type)
    {
        return type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    #endregion

    /// <summary>
    /// Property mapping between entity and proto
    /// </summary>
    private class PropertyMapping
    {
        public PropertyInfo EntityProperty { get; set; }
        public PropertyInfo ProtoProperty { get; set; }
        public Func<object, object> EntityGetter { get; set; }
        public Action<object, object> EntitySetter { get; set; }
        public Func<object, object> ProtoGetter { get; set; }
        public Action<object, object> ProtoSetter { get; set; }
        public MethodInfo ClearMethod { get; set; }
        public bool IsOptional { get; set; }
    }
}
