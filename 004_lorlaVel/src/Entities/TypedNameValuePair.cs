using System;
using Newtonsoft.Json;

namespace lorlaVel.Entities
{
    /// <summary>
    /// A expandable name-value pair.
    /// </summary>
    public class TypedNameValuePair<T>
    {
        //     Public API     //
        public TypedNameValuePair()
        {
            // ValueType starts as the declared T; a deserializer may later overwrite it with the
            // type recorded in the payload.
            ValueType = typeof(T);
        }

        public TypedNameValuePair(string label, T value)
        {
            Label = label;
            ValueType = typeof(T);
            Value = value;
        }

        /// <summary>
        /// Detail/diagnostic label for property
        /// </summary>
        public string Label { get; set; }

        [JsonProperty(Order = 1)]
        /// <summary>
        /// The type of object in Value/SerializedPayload when this field
        /// was created.
        /// </summary>
        public Type ValueType { get; set; }

        private T _value = default(T);
        private string _serializedValue;
        private bool _valueLoaded;
        [JsonIgnore]
        /// <summary>
        /// A typed object value.  This is the data that this field stores.
        /// </summary>
        public T Value
        {
            get
            {
                // Deserialization is deferred until the first read, then cached in _value; if it
                // yields null, the payload is parsed again on every read.
                if (_value == null || !_valueLoaded)
                {
                    if (_serializedValue != null)
                    {
                        var valueType = ValueType;
                        // The recorded type must be T or derive from it, otherwise the cast below
                        // would fail; a null ValueType skips this check.
                        if (valueType != null && !typeof(T).IsAssignableFrom(valueType))
                            throw new InvalidCastException(
                                $"Type '{valueType}' cannot be assigned to '{typeof(T)}'.");

                        // Deserializing into the recorded type keeps a derived type's own fields
                        // instead of just those of T.
                        _value = (T)JsonConvert.DeserializeObject(_serializedValue, valueType);
                        _valueLoaded = true;
                    }
                }

                return _value;
            }
            set { _value = value; _valueLoaded = true; }
        }

        /// <summary>
        /// A serialized version of the Value property.
        /// </summary>
        public string SerializedPayload
        {
            // The payload is always rebuilt from Value, so a stored payload round-trips only after
            // it has been parsed once.
            get => Value is null ? null : JsonConvert.SerializeObject(Value);
            // Setting the payload does not clear a Value that is already set, and that Value wins
            // on the next read.
            set => _serializedValue = value;
        }
    }
}
