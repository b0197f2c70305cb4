/*
 * Gives entities one name-keyed property bag that combines their public instance properties, read
 * and written by reflection, with custom fields held in an ExpandoObject. The indexer and
 * TryGetProperty look a name up among the declared properties first and fall back to the custom
 * field dictionary, so a custom field never shadows a declared property of the same name.
 * GetProperties lists declared properties and then custom fields. LoadValueProperties walks that
 * list on another entity, uses ConnectorPropertyDescriptor to learn each value's runtime type, and
 * copies scalar values in through the indexer. The reflection results and the dictionary view are
 * cached per instance.
 */
namespace lorlaVel.Entities
{
    using lorlaVel.Entities.Converters;
    using Newtonsoft.Json;
    using lorlaVel.Reporting;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Dynamic;
    using System.Linq;
    using System.Reflection;

    public class ConnectorBaseEntity : ICloneable
    {
        /// <summary>
        /// Cached dictionary view of CustomFields; CustomProperties refreshes it whenever
        /// CustomFields has been replaced with another object.
        /// </summary>
        private IDictionary<string, object> _customProperties;
        private Type _instanceType;
        private PropertyInfo[] _standardPropertyInfo;

        [ReportColumn(Internal = true, Order = 5000)]
        [System.Text.Json.Serialization.JsonConverter(typeof(ExpandoObjectConverter))]
        public object CustomFields { get; set; }

        public ConnectorBaseEntity()
        {
            CustomFields = new ExpandoObject();
        }

        /// <summary>
        /// The ReferenceEquals check makes the cache follow any assignment to CustomFields, such as
        /// a deserializer setting a new object into it.
        /// </summary>
        protected IDictionary<string, object> CustomProperties
        {
            get {
                if (_customProperties == null || !ReferenceEquals(_customProperties, CustomFields)) {
                    _customProperties = CustomFields as IDictionary<string, object>;
                }

                return _customProperties;
            }
        }

        public void RemoveCustomField(string fieldName)
        {
            CustomProperties.Remove(fieldName);
        }

        public void RemoveAllCustomFields()
        {
            // A fresh object, rather than clearing in place, leaves untouched any clone made by
            // Clone that still shares the old ExpandoObject.
            CustomFields = new ExpandoObject();
            _customProperties = null;
        }

        private Type InstanceType
        {
            get {
                // Uses the runtime type, so a subclass's own public properties count as standard
                // properties.
                if (_instanceType == null)
                    _instanceType = this.GetType();

                return _instanceType;
            }
        }

        protected PropertyInfo[] StandardPropertyInfo
        {
            get {
                // Excludes CustomFields and "Item", the name the C# indexer gets as a property, so
                // neither the bag nor the indexer is listed as a field; the result is computed
                // once per instance.
                if(_standardPropertyInfo == null)
                    _standardPropertyInfo = InstanceType.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(f => f.Name != nameof(CustomFields) && f.Name != "Item").ToArray();
                
                return _standardPropertyInfo;
            }
        }

        [System.Text.Json.Serialization.JsonIgnore]
        [JsonIgnore]
        public object this[string key]
        {
            get {
                object result = null;
                // Names match declared properties case-sensitively; a name that is not a property
                // falls through to the custom fields, where a missing key makes the ExpandoObject
                // dictionary throw KeyNotFoundException.
                if (GetStandardProperty(key, out result))
                    return result;

                return CustomProperties[key];
            }
            set {
                // Writes the declared property when one exists, otherwise adds or overwrites a
                // custom field under that key.
                if (!SetStandardProperty(key, value))
                    CustomProperties[key] = value;
            }
        }

        public bool TryGetProperty(string key, out object value)
        {
            if (GetStandardProperty(key, out value))
                return true;

            // Returns false with value null when the name is neither a declared property nor a
            // custom field.
            return CustomProperties.TryGetValue(key, out value);
        }

        public IEnumerable<KeyValuePair<string, object>> GetProperties(bool includeStandardProperties = false)
        {
            // Lazy iterator: values are read only when enumerated, declared properties first, then
            // custom fields in the dictionary's key order.
            if (includeStandardProperties)
            {
                foreach (var prop in StandardPropertyInfo)
                    yield return new KeyValuePair<string, object>(prop.Name, prop.GetValue(this));
            }

            foreach (string key in CustomProperties.Keys)
                yield return new KeyValuePair<string, object>(key, CustomProperties[key]);
        }

        public bool Contains(KeyValuePair<string, object> item, bool includeStandardProperties = false)
        {
            // Only the key is checked and item.Value is ignored; declared properties are searched
            // only when includeStandardProperties is true.
            bool result = CustomProperties.ContainsKey(item.Key);
            if (result)
                return true;

            if (includeStandardProperties)
            {
                foreach (var i in StandardPropertyInfo)
                {
                    if (i.Name == item.Key)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copy all properties of type Value or string from the source to this object
        /// </summary>
        /// <param name="source"></param>
        public void LoadValueProperties(ConnectorBaseEntity source)
        {
            var properties = source.GetProperties(true);

            foreach (var property in properties)
            {
                if (string.IsNullOrWhiteSpace(property.Key))
                    continue;

                if (property.Key == "ExternalIds")
                    continue;

                // Skips names that are read-only properties on this entity, since writing them
                // through the indexer would make PropertyInfo.SetValue throw.
                if (StandardPropertyInfo.Any(p => p.Name == property.Key && !p.CanWrite))
                    continue;

                var propertyDescriptor = source.GetPropertyDescriptor(property.Key);

                if (propertyDescriptor == null)
                {
                    throw new lorlaVelException("Property descriptor for '{0}' not found for entity type {1}", property.Key, GetType().Name);
                }

                // The check uses the runtime type of the source value, so a null value reports
                // object; it is copied unless declared as a reference type other than string or
                // object. Any other reference type is skipped.
                var declaredType = property.Value == null ? source.StandardPropertyInfo.FirstOrDefault(p => p.Name == property.Key)?.PropertyType : null;
                // Worked example: Quantity = 3 reports Int32 and is copied; a non-null
                // List<string> value reports List<string> and is skipped; a null string property
                // reports object, finds declaredType string and is copied as null.
                if (propertyDescriptor.PropertyType.IsEnum || propertyDescriptor.PropertyType.IsValueType)
                    this[property.Key] = property.Value;
                else if (propertyDescriptor.PropertyType == typeof(string))
                    this[property.Key] = property.Value;
                else if (propertyDescriptor.PropertyType == typeof(object) && (declaredType == null || declaredType.IsValueType || declaredType == typeof(string) || declaredType == typeof(object)))
                    this[property.Key] = property.Value;
            }
        }

        protected bool GetStandardProperty(string name, out object result)
        {
            var members = InstanceType.GetMember(name, BindingFlags.GetProperty | BindingFlags.Public 
                | BindingFlags.Instance);

            if (members != null && members.Length > 0)
            {
                // Only the first matching member is used; if it is a public method or field rather
                // than a property, the name is handled as a custom field instead.
                var memberInfo = members[0];
                if(memberInfo.MemberType == MemberTypes.Property)
                {
                    result = ((PropertyInfo)memberInfo).GetValue(this, null);
                    return true;
                }
            }

            result = null;
            return false;
        }

        protected bool SetStandardProperty(string name, object value)
        {
            var members = InstanceType.GetMember(name, BindingFlags.Instance 
                | BindingFlags.Public | BindingFlags.SetProperty);

            if (members != null && members.Length > 0)
            {
                var memberInfo = members[0];
                // A read-only property makes SetValue throw here rather than fall back to a custom
                // field.
                if (memberInfo.MemberType == MemberTypes.Property)
                {
                    ((PropertyInfo)memberInfo).SetValue(this, value, null);
                    return true;
                }
            }

            return false;
        }

        public object Clone()
        {
            // Shallow copy: the clone shares the same CustomFields object and cached dictionary,
            // so custom field changes on either show on both, and reference-type declared
            // properties share their objects too.
            return this.MemberwiseClone();
        }

        public List<PropertyDescriptor> GetPropertyDescriptors()
        {
            List<PropertyDescriptor> result = new List<PropertyDescriptor>();

            var properties = GetProperties(true);

            if (properties != null)
            {
                foreach (var property in properties)
                {

                    // Keys that are blank or whitespace get no descriptor.
                    if (!string.IsNullOrWhiteSpace(property.Key))
                        result.Add(
                            new ConnectorPropertyDescriptor(this, property.Key));
                }
            }

            return result;
        }

        public PropertyDescriptor GetPropertyDescriptor(string propertyName)
        {
            return new ConnectorPropertyDescriptor(this, propertyName);
        }

        /// <summary>
        /// Exposes one name of one specific entity as a PropertyDescriptor; the component argument
        /// to GetValue and SetValue is ignored and every access goes through that entity's indexer.
        /// </summary>
        class ConnectorPropertyDescriptor : PropertyDescriptor
        {
            private readonly ConnectorBaseEntity _entity;
            private readonly string _name;

            public ConnectorPropertyDescriptor(ConnectorBaseEntity entity, string name)
                : base(name, null)
            {
                this._entity = entity;
                this._name = name;
            }

            /// <summary>
            /// Computed on each call from the current value's runtime type, so it changes as the
            /// value changes; a null value reports object, which LoadValueProperties relies on.
            /// </summary>
            public override Type PropertyType =>
                _entity[_name]?.GetType() ?? typeof(object);

            public override void SetValue(object component, object value)
            {
                _entity[_name] = value;
            }

            public override object GetValue(object component)
            {
                return _entity[_name];
            }

            /// <summary>
            /// Reported as writable even for read-only declared properties; SetValue on one of
            /// those throws from reflection.
            /// </summary>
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
