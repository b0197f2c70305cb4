/*
 * Gives each entity one name-keyed property bag that joins its public CLR properties, read and
 * written by reflection, with free-form custom fields held in an ExpandoObject. The string indexer
 * and TryGetProperty always try a public property of the runtime type first and fall back to the
 * custom field dictionary, so through them a custom field named like a property is hidden behind
 * that property. GetProperties and the nested property descriptor expose the combined set, and
 * LoadValueProperties uses both to copy only simple values from another entity. The reflection
 * results and the dictionary view are cached lazily per instance.
 */
using lorlaVel.Reporting;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;

namespace lorlaVel.Entities
{
    public class ConnectorBaseEntity : ICloneable
    {
        /// <summary>
        /// Lazily cast view of CustomFields. It is null when CustomFields holds something that does
        /// not implement IDictionary&lt;string, object&gt;.
        /// </summary>
        private IDictionary<string, object> _customProperties;
        private Type _instanceType;
        /// <summary>
        /// Cached public instance properties of the runtime type, leaving out CustomFields and the
        /// indexer (reflected as Item), so GetProperties(true) never calls the indexer or returns
        /// the bag itself.
        /// </summary>
        private PropertyInfo[] _standardPropertyInfo;

        /// <summary>
        /// Starts as an empty ExpandoObject. Assigning it directly, or through RemoveAllCustomFields,
        /// gives CustomProperties a fresh dictionary view on its next read.
        /// </summary>
        [ReportColumn(Internal = true, Order = 5000)]
        [System.Text.Json.Serialization.JsonConverter(typeof(Converters.ExpandoObjectConverter))]
        public Object CustomFields { get; set; }

        public ConnectorBaseEntity()
        {
            CustomFields = new ExpandoObject();
        }

        protected IDictionary<string, object> CustomProperties
        {
            get
            {
                // Cast once; the dictionary is the ExpandoObject itself, so writes through it
                // change CustomFields directly.
                if (_customProperties == null || !ReferenceEquals(_customProperties, CustomFields))
                {
                    _customProperties = CustomFields as IDictionary<string, object>;
                }
                return _customProperties;
            }
        }

        public void RemoveCustomField(string fieldName)
        {
            // *Note not to check .ContainsKey first as an ExpandoObject IDictionary 
            // only throws an "Key does not exist" in "get" and not "Remove" or "Insert"
            CustomProperties.Remove(fieldName);
        }

        public void RemoveAllCustomFields()
        {
            CustomFields = new ExpandoObject();

            // This is required because this method doesn't touch the CustomProperties directly,
            // so we need to reset it accordingly if it has already been accessed.
            _customProperties = null;
        }


        private Type InstanceType
        {
            get
            {
                if (_instanceType == null)
                {
                    _instanceType = GetType();
                }
                return _instanceType;
            }
        }

        protected PropertyInfo[] StandardPropertyInfo
        {
            get
            {
                //use reflection to get the standard property info
                if (_standardPropertyInfo == null)
                {
                    // Only enumeration and Contains use this list; the get and set helpers look
                    // members up by name on each call.
                    _standardPropertyInfo = InstanceType
                        .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .Where(f => f.Name != "CustomFields" && f.Name != "Item").ToArray();
                }
                return _standardPropertyInfo;
            }
        }

        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        public object this[string key]
        {
            // A name that is neither a property nor a custom key reaches the ExpandoObject
            // dictionary indexer, which throws KeyNotFoundException; TryGetProperty is the
            // non-throwing path.
            get
            {
                //first try standard properties....
                object result = null;
                if (GetStandardProperty(key, out result))
                {
                    return result;
                }

                //now try custom properties....
                return CustomProperties[key];
            }
            // An unknown name creates a custom field instead of failing. A known property is set
            // by reflection, which throws if the value's type does not fit it.
            set
            {
                //first try standard properties....
                if (!SetStandardProperty(key, value))
                {
                    //...now try custom properties....
                    CustomProperties[key] = value;
                }
            }
        }

        /// <summary>
        /// Returns false, with value null, only when the name is neither a public property nor a
        /// custom key.
        /// </summary>
        public bool TryGetProperty(string key, out object value)
        {
            //first try standard properties....
            if (GetStandardProperty(key, out value))
            {
                return true;
            }

            //now try custom properties....
            return CustomProperties.TryGetValue(key, out value);
        }

        /// <summary>
        /// Yields lazily, so standard values are read by reflection during enumeration, followed by
        /// the custom keys in the dictionary's order.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetProperties(bool includeStandardProperties = false)
        {
            if (includeStandardProperties)
            {
                foreach (var property in StandardPropertyInfo)
                {
                    yield return new KeyValuePair<string, object>(property.Name, property.GetValue(this));
                }
            }

            foreach (var key in CustomProperties.Keys)
            {
                yield return new KeyValuePair<string, object>(key, CustomProperties[key]);
            }
        }

        /// <summary>
        /// Only item.Key is checked and the value is ignored. Custom keys match first; standard
        /// property names count only when includeStandardProperties is set.
        /// </summary>
        public bool Contains(KeyValuePair<string, object> item, bool includeStandardProperties = false)
        {
            if (CustomProperties.ContainsKey(item.Key))
            {
                return true;
            }

            if (includeStandardProperties)
            {
                //test against the standard properties.....
                foreach (var property in StandardPropertyInfo)
                {
                    if (property.Name == item.Key)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void LoadValueProperties(ConnectorBaseEntity source)
        {
            // This method is here to support the CloneWithMapping function
            // It will ONLY copy the Standard Value (Value Type or string) properties from the
            // source ConnectorBase entity to the destination ConnectorBase entity.  This
            // prevents clearing out OTHER Entity Objects currently held in the destination
            // ConnectorBase Entity

            foreach (var item in source.GetProperties(true))
            {
                if (string.IsNullOrWhiteSpace(item.Key))
                {
                    continue;
                }

                if (item.Key == "ExternalIds")
                {
                    continue;//never overwrite ExternalIds...
                }

                if (StandardPropertyInfo.Any(p => p.Name == item.Key && !p.CanWrite))
                {
                    continue;
                }

                // The descriptor reports the runtime type of the source's current value, or object
                // when that value is null. Null-valued properties of any declared type therefore
                // reach the object branch and are copied as null, unless declared as a reference
                // type other than string or object. Non-null values of other reference types are skipped.
                var propDesc = source.GetPropertyDescriptor(item.Key);

                if (propDesc == null)
                {
                    //Property Descriptor not found for the supplied property
                    throw new lorlaVelException("Property descriptor for '{0}' not found for entity type {1}", item.Key, GetType().Name);
                }

                if (propDesc.PropertyType.IsEnum) //Enum Properties can simply be copied over
                {
                    // Assignment goes through this entity's indexer, so a name that is a property
                    // on the source but not on this type is stored here as a custom field.
                    this[item.Key] = item.Value;
                    continue;
                }
                if (propDesc.PropertyType.IsValueType)  //Value Type Properties can simply be copied over
                {
                    this[item.Key] = item.Value;
                    continue;
                }
                if (propDesc.PropertyType == typeof(string))  //Strings return by Reference, but are also Immutable so simply copy the Reference over
                {
                    this[item.Key] = item.Value;
                    continue;
                }
                if (propDesc.PropertyType == typeof(object))  //Free-Form Object Properties can simply be copied over
                {
                    var declaredType = item.Value == null ? source.StandardPropertyInfo.FirstOrDefault(p => p.Name == item.Key)?.PropertyType : null;
                    if (declaredType == null || declaredType.IsValueType || declaredType == typeof(string) || declaredType == typeof(object))
                    {
                        this[item.Key] = item.Value;
                    }
                    continue;
                }
                //Reference Type Properties will be skipped since 'Mapping' to a different object simply 
                // doesn't make sense.  When a user 'Clone's an object, i.e. ObjectA (destination) = ObjectB 
                // (source), we only need to copy the value properties to ObjectA and then we won't touch
                // the value within the destination object's reference values, i.e. ObjectA.Phone
            }
        }

        /// <summary>
        /// Uses only the first public instance member with that name. If it is a field or method,
        /// the method returns false and the caller falls through to custom fields.
        /// </summary>
        protected bool GetStandardProperty(string name, out object result)
        {
            var members = InstanceType.GetMember(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
            if (members != null && members.Length > 0)
            {
                var member = members[0];
                if (member.MemberType == MemberTypes.Property)
                {
                    result = ((PropertyInfo)member).GetValue(this, null);
                    return true;
                }
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Write counterpart of GetStandardProperty. Returning false makes the indexer store the
        /// value as a custom field.
        /// </summary>
        protected bool SetStandardProperty(string name, object value)
        {
            var members = InstanceType.GetMember(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);
            if (members != null && members.Length > 0)
            {
                var member = members[0];
                if (member.MemberType == MemberTypes.Property)
                {
                    ((PropertyInfo)member).SetValue(this, value, null);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// MemberwiseClone copies field references, so the clone shares this instance's
        /// ExpandoObject and cached dictionary. A custom field added or removed on one shows on the
        /// other until RemoveAllCustomFields gives one of them a new bag.
        /// </summary>
        public object Clone()
        {
            //shallow clone....
            return MemberwiseClone();
        }

        /// <summary>
        /// Builds one descriptor for each non-blank name from GetProperties(true), standard
        /// properties first. Each descriptor is bound to this entity.
        /// </summary>
        public List<PropertyDescriptor> GetPropertyDescriptors()
        {
            var list = new List<PropertyDescriptor>();
            var props = GetProperties(true);
            if (props != null)
            {
                foreach (var item in props)
                {
                    if (string.IsNullOrWhiteSpace(item.Key))
                    {
                        continue;
                    }

                    list.Add(new ConnectorPropertyDescriptor(this, item.Key));
                }
            }

            return list;
        }

        public PropertyDescriptor GetPropertyDescriptor(string propertyName)
        {
            return new ConnectorPropertyDescriptor(this, propertyName);
        }

        /// <summary>
        /// Reads and writes through the owning entity's indexer and ignores the component argument,
        /// so it always acts on the entity it was created for.
        /// </summary>
        private class ConnectorPropertyDescriptor : PropertyDescriptor
        {
            private readonly ConnectorBaseEntity _entity;
            private readonly string _name;

            public ConnectorPropertyDescriptor(ConnectorBaseEntity entity, string name)
                : base(name, null)
            {
                _entity = entity;
                _name = name;
            }


            /// <summary>
            /// Taken from the current value on every call, not from the declared type. A null value
            /// reports object, and a custom field reports the type of whatever was last stored.
            /// </summary>
            public override Type PropertyType => _entity[_name]?.GetType() ?? typeof(object);

            public override void SetValue(object component, object value)
            {
                _entity[_name] = value;
            }

            public override object GetValue(object component)
            {
                return _entity[_name];
            }

            public override bool IsReadOnly => false;

            public override Type ComponentType => null;

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }

            public override string Category => string.Empty;

            public override string Description => string.Empty;
        }
    }   
}
