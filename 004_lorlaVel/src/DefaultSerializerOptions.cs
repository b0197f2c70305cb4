/*
 * Shared System.Text.Json settings for three uses: table storage, blob storage and the API. All
 * three keep C# property names as written, accept trailing commas and register the same custom
 * converters for dates, types, enums, nullable Guids, objects, byte arrays and card expirations.
 * These static instances are shared by every caller, and System.Text.Json locks an options object
 * after its first use, so later edits throw.
 */
using lorlaVel.Entities.Converters;
using lorlaVel.Entities;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace lorlaVel
{
    public static class DefaultSerializerOptions
    {
        /// <summary>
        /// ReferenceHandler.Preserve writes $id and $ref metadata, so shared or cyclic object
        /// graphs round-trip instead of failing on a cycle.
        /// </summary>
        public static readonly JsonSerializerOptions TableSerializationOptions = new JsonSerializerOptions()
        {
            PropertyNamingPolicy = null,
            ReferenceHandler = ReferenceHandler.Preserve,
            AllowTrailingCommas = true,
            Converters = {
                new DateJsonConverter(),
                new NullableDateJsonConverter(),
                new TypeJsonConverter(),
                new StringEnumConverterFactory(),
                new NullableGuidConverter(),
                new ObjectJsonConverter(),
                new ByteArrayConverter(),
                new CreditCardExpirationConverter()
            }
        };

        /// <summary>
        /// Identical in every setting to TableSerializationOptions, yet a separate object.
        /// </summary>
        public static readonly JsonSerializerOptions BlobSerializationOptions = new JsonSerializerOptions()
        {
            PropertyNamingPolicy = null,
            ReferenceHandler = ReferenceHandler.Preserve,
            AllowTrailingCommas = true,
            Converters =
            {
                new DateJsonConverter(),
                new NullableDateJsonConverter(),
                new TypeJsonConverter(),
                new StringEnumConverterFactory(),
                new NullableGuidConverter(),
                new ObjectJsonConverter(),
                new ByteArrayConverter(),
                new CreditCardExpirationConverter()
            }
        };

        /// <summary>
        /// Unlike the storage options, this matches property names case-insensitively and reads
        /// numbers given as JSON strings such as "42". It writes no reference metadata and adds the
        /// expandable-entity converter.
        /// </summary>
        public static readonly JsonSerializerOptions ApiSerializationOptions = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = null,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            AllowTrailingCommas = true,
            Converters =
            {
                new DateJsonConverter(),
                new NullableDateJsonConverter(),
                new TypeJsonConverter(),
                new StringEnumConverterFactory(),
                new NullableGuidConverter(),
                new ObjectJsonConverter(),
                new ByteArrayConverter(),
                new CreditCardExpirationConverter(),
                new ExpandableEntitySystemTextJsonConverter()
            }
        };

    }
}
