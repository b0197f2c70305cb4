/*
 * Base entity that provides a Uid, timestamps, a row version exposed as a number, name-based
 * access to public properties through reflection, validation hooks and a concurrency merge. The
 * string indexer reads and writes public properties by name, and the property descriptors route
 * every get and set back through that indexer. GetBrokenRules clears a shared list and runs
 * Validate, where subclasses report failures through AddBrokenRule. BeforeInsert and BeforeUpdate
 * stamp times, throw BusinessRuleException when any rule is broken, and only then call the
 * subclass hooks. HandleConcurrencyException compares the value properties of a database copy with
 * this instance, and the JSON helpers share one settings object that omits nulls.
 */
using lorlaVel.Extensions;
using HotChocolate;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace lorlaVel.Entities.ModelFramework
{
  public abstract class ModelEntity : IEntityMaster
  {
    #region Class Members

    /// <summary>
    /// Shared by GetBrokenRules and AddBrokenRule. GetBrokenRules clears it on every call and
    /// returns this same instance, so a list obtained earlier is refilled by the next call.
    /// </summary>
    private IList<BusinessRule> _brokenRules = new List<BusinessRule>();
    #endregion

    #region Constructors

    public ModelEntity()
    {

    }

    #endregion

    #region IEntity Implementation

    public abstract int Id { get; set; }

    public Guid Uid { get; set; }

    public virtual DateTime Updated { get; set; }

    [NotMapped]
    public long? Revision
    {
      get
      {
        // Reads the first eight bytes as big-endian. For example, bytes 00 00 00 00 00 00 07 D1
        // give 2001 once NetworkToHostOrder swaps BitConverter's machine-order result. A null
        // RowVersion reads as 0.
        return RowVersion == null ? 0 : System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt64( RowVersion, 0 ) );
      }
      // Assigned values are discarded, so Revision always reflects RowVersion.
      set
      {
      }
    }

    /// <summary>
    /// [Timestamp] marks this as the row version that the data layer checks for concurrent changes
    /// on update.
    /// </summary>
    [Timestamp]
    public byte[] RowVersion { get; set; }

    public DateTime? Created { get; set; }
    public DateTime? CreatedLocal { get; set; }

    public DateTime Datestamp { get; set; }


    private Type _instanceType;
    private PropertyInfo[] _standardPropertyInfo;

    private Type InstanceType
    {
      get
      {
        // Caches the runtime type, so reflection sees the subclass's properties rather than only
        // ModelEntity's.
        if (_instanceType == null)
          _instanceType = GetType();
        return _instanceType;
      }
    }

    protected PropertyInfo[] StandardPropertyInfo
    {
      get
      {
        // Lists the public instance properties of the runtime type, cached on first use. It skips
        // CustomFields and the indexer, whose reflected name is Item. This list drives
        // GetProperties, GetValueProperties and Contains.
        if (_standardPropertyInfo == null)
          _standardPropertyInfo = InstanceType.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(f => f.Name != "CustomFields" && f.Name != "Item").ToArray();

        return _standardPropertyInfo;
      }
    }
    #endregion

    #region IContainerLookup Implementation

    /// <summary>
    /// PublicationOnly lets threads race to build the settings while all of them use the first
    /// instance published; the built settings are only read afterwards.
    /// </summary>
    static readonly Lazy<Newtonsoft.Json.JsonSerializerSettings> _lazySettings =
        new Lazy<Newtonsoft.Json.JsonSerializerSettings>( BuildSettings, System.Threading.LazyThreadSafetyMode.PublicationOnly );
    private static Newtonsoft.Json.JsonSerializerSettings Settings => _lazySettings.Value;

    [Newtonsoft.Json.JsonIgnore()]
    [NotMapped]
    public object this[string key]
    {
      get
      {
        object result = null;
        if (GetStandardProperty(key, out result))
          return result;

        // An unknown name asserts and returns null, so this getter cannot tell a missing property
        // from one holding null; TryGetProperty keeps the two apart.
        lorlaVel.Utilities.DebugGuard.Assert(false, $"Property '{key}' not part of '{this.GetType().Name}' entity type.");
        return null;
      }
      set
      {
        // SetStandardProperty returns false only when no public member of that name resolves to a
        // property.
        if (!SetStandardProperty(key, value))
          lorlaVel.Utilities.DebugGuard.Assert(false, $"Failed to save value to property '{key}' for '{this.GetType().Name}' entity type.");
      }
    }
    #endregion


    #region Standard Property Management
    public bool TryGetProperty(string key, out object value)
    {
      if (GetStandardProperty(key, out value))
        return true;
      return false;
    }


    // look for members with the specified name
    // this uses the [] syntax e.g. obj["Code"] will get the Code property value
    public virtual bool GetStandardProperty(string name, out object result)
    {
      // Lookup is by exact, case-sensitive name and only the first match is used; a public field
      // or method with that name falls through to false.
      MemberInfo[] members = InstanceType.GetMember(name, BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.Public);
      if (members != null && members.Length > 0)
      {
        switch (members[0].MemberType)
        {
          case MemberTypes.Property:
            result = ((PropertyInfo)members[0]).GetValue(this, null);
            return true;
        }
      }

      result = null;
      return false;
    }

    public bool IsValueProperty(string propertyName)
    {
      PropertyDescriptor propertyDescriptor = GetPropertyDescriptor(propertyName);
      if (propertyDescriptor == null)
      {
        throw new lorlaVelException("Property descriptor for '{0}' not found for entity type {1}", propertyName, GetType().Name);
      }

      // The descriptor's PropertyType comes from the current value, not the declaration. A
      // property holding null therefore reports object and counts as a value property.
      return IsValueProperty(propertyDescriptor);
    }

    [GraphQLIgnore()]
    protected bool IsValueProperty(PropertyDescriptor property)
    {
      // Enums are already value types; string and object are added on top. An int, Guid, DateTime,
      // string or null-valued property passes, while a list or a nested entity does not.
      if (property.PropertyType.IsEnum || property.PropertyType.IsValueType || property.PropertyType == typeof(string) || property.PropertyType == typeof(object))
        return true;

      return false;
    }

    public IEnumerable<KeyValuePair<string, object>> GetProperties()
    {
      foreach (PropertyInfo prop in StandardPropertyInfo)
        yield return new KeyValuePair<string, object>(prop.Name, prop.GetValue(this));
    }

    public IEnumerable<KeyValuePair<string, object>> GetValueProperties()
    {
      // Each check builds a descriptor that reads the property again through the indexer to learn
      // its runtime type.
      foreach (PropertyInfo prop in StandardPropertyInfo)
        if (IsValueProperty(prop.Name))
          yield return new KeyValuePair<string, object>(prop.Name, prop.GetValue(this));
    }

    /// <summary>
    /// Checks if property is part of the standard model entity definition
    /// </summary>
    /// <param name="propertyName"></param>
    /// <returns>False if it's a query and/or custom field; otherwise true</returns>
    public bool Contains(string propertyName)
    {
      foreach (PropertyInfo prop in StandardPropertyInfo)
      {
        // Names are compared ordinally and case-sensitively against the cached list.
        if (prop.Name == propertyName)
          return true;
      }
      return false;
    }


    // look for members with the specified name and set them
    // this uses the [] syntax e.g. obj["Code"]="abc" will set the Code property to abc
    protected bool SetStandardProperty(string name, object value)
    {
      MemberInfo[] members = InstanceType.GetMember(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);
      if (members != null && members.Length > 0)
      {
        switch (members[0].MemberType)
        {
          case MemberTypes.Property:
            var member = members[0] as PropertyInfo;
            // PropertyInfo.SetValue needs a value that is assignable to the property type;
            // otherwise reflection throws ArgumentException.
            if (member?.CanWrite == true)
              member.SetValue(this, value, null);
            return true;
        }
      }

      return false;
    }
    #endregion

    #region IContainerPropertyDescriptors Implementation

    [GraphQLIgnore()]
    public List<PropertyDescriptor> GetPropertyDescriptors()
    {
      List<PropertyDescriptor> pd = new List<PropertyDescriptor>();
      IEnumerable<KeyValuePair<string, object>> properties = GetProperties();
      if (properties != null)
      {
        foreach (KeyValuePair<string, object> pair in properties)
        {
          if (!string.IsNullOrWhiteSpace(pair.Key))
            pd.Add(new ModelPropertyDescriptor(this, pair.Key));
        }
      }

      return pd;
    }

    [GraphQLIgnore()]
    public PropertyDescriptor GetPropertyDescriptor(string propertyName)
    {
      return new ModelPropertyDescriptor(this, propertyName);
    }

    private class ModelPropertyDescriptor : PropertyDescriptor
    {
      private readonly ModelEntity _entity;
      private readonly string _name;

      public ModelPropertyDescriptor(ModelEntity entity, string name)
        : base(name, null)
      {
        _entity = entity;
        _name = name;
      }

      /// <summary>
      /// Falls back to object when the value is null, so the reported type can change as the value
      /// changes.
      /// </summary>
      public override Type PropertyType => _entity[_name]?.GetType() ?? typeof(object);

      public override void SetValue(object component, object value)
      {
        // The component argument is ignored; each descriptor acts only on the entity it was
        // created for.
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
      { }

      public override bool ShouldSerializeValue(object component)
      {
        return true;
      }

      public override string Category => string.Empty;

      public override string Description => string.Empty;
    }
    #endregion

    #region IDataRuleValidation Implementation

    /// <summary>
    /// Overrides can add built-in checks before calling OnValidate, as ModelReferenceEntity does
    /// for Code; OnValidate holds the type-specific rules that report through AddBrokenRule.
    /// </summary>
    protected virtual void Validate()
    {
      OnValidate();
    }

    protected virtual void OnValidate()
    {

    }
    protected virtual void OnBeforeInsert()
    {
    }
    protected virtual void OnBeforeUpdate()
    {
    }

    protected virtual void OnBeforeDelete()
    {
    }
    #endregion

    #region IEntity Implementation

    public void BeforeInsert()
    {
      // Uid and the timestamps are filled before validation, so rules see them already set, and
      // OnBeforeInsert runs only when no rule is broken.
      if (Uid == Guid.Empty)
        Uid = Guid.NewGuid();

      // A Created of null or DateTime.MinValue counts as unset; a value the caller supplied is
      // kept.
      if (Created == null || Created == DateTime.MinValue)
        Created = DateTime.UtcNow;

      // Updated and Datestamp each read the clock separately, so they can differ by a few ticks.
      Updated = DateTime.UtcNow;
      Datestamp = DateTime.UtcNow;

      IList<BusinessRule> brokenRules = GetBrokenRules();
      if (brokenRules.Count > 0)
        throw new BusinessRuleException(brokenRules);

      OnBeforeInsert();
    }

    public void BeforeUpdate(bool fDoNotChangeUpdatedDate = false)
    {
      // Passing true keeps the existing Updated value; Datestamp is set only if it still holds
      // DateTime.MinValue.
      if (!fDoNotChangeUpdatedDate)
        Updated = DateTime.UtcNow;

      if (Datestamp == DateTime.MinValue)
        Datestamp = DateTime.UtcNow;

      IList<BusinessRule> brokenRules = GetBrokenRules();
      if (brokenRules.Count > 0)
        throw new BusinessRuleException(brokenRules);

      OnBeforeUpdate();
    }

    public void BeforeDelete()
    {
      // Deletion skips validation and only runs the subclass hook.
      OnBeforeDelete();
    }

    public virtual bool HandleConcurrencyException(IEntityMaster databaseEntity, IEntityMaster originalEntity, out ICollection<string> fieldsChanged)
    {

      bool isSame = true;
      fieldsChanged = new List<string>();

      
      // A database copy that is not a ModelEntity returns false, while types whose name contains
      // Revision return true without any comparison.
      if (!(databaseEntity is ModelEntity))
        return false;

      if (GetType().Name.Contains("Revision"))
        return true;

      foreach (KeyValuePair<string, object> prop in (databaseEntity as ModelEntity).GetValueProperties())
      {
        // Null database values are skipped. A null local value is filled from the database copy
        // but stays null in currentModelValue, so it is never reported as changed.
        if (prop.Value == null)
          continue;

        object currentModelValue = this[prop.Key];
        if (currentModelValue == null)
          this[prop.Key] = prop.Value;


        // Version columns, Updated* fields and names ending in Cnt or ActivityLog are left out of
        // the comparison, though a local null in them has already been filled above.
        if (prop.Key == "Revision" || prop.Key == "RowVersion")
          continue;

        if (prop.Key.StartsWith("Updated"))
          continue;

        if (prop.Key.EndsWith("Cnt"))
          continue;

        if (prop.Key.EndsWith("ActivityLog"))
          continue;

        // Creation fields and Datestamp always take the database value, so the stored creation
        // time wins over the local one.
        if (prop.Key.StartsWith("Created") || prop.Key == "Datestamp")
          this[prop.Key] = prop.Value;

        else if (prop.Value is IComparable && currentModelValue is IComparable)
        {

          try
          {
            // A difference adds the name: for example, a local Status of 2 against a database
            // value of 3 adds Status and makes the result false.
            int comparison = (currentModelValue as IComparable).CompareTo(prop.Value as IComparable);
            if (comparison != 0)
            {
              fieldsChanged.Add(prop.Key);
              isSame = false;
              continue;
            }
          }
          catch
          {
            // CompareTo throws when the two types differ. Values of the same type then fall back
            // to comparing ToString output, and values of differing types count as changed.
            if (prop.Value.GetType() == currentModelValue.GetType())
            {
              if (prop.Value.ToString() != currentModelValue.ToString())
              {
                fieldsChanged.Add(prop.Key);
                isSame = false;
                continue;
              }
            }
            else
            {
              fieldsChanged.Add(prop.Key);
              isSame = false;
            }
          }
        }
        else
        {
          // Values that are not both IComparable are left uncompared and never reported.
          continue;
        }
      }

      // True means no compared field differs; fieldsChanged lists the names that did.
      return isSame;
    }
    #endregion

    #region rule management

    public IList<BusinessRule> GetBrokenRules()
    {
      // Clearing first means each call reports only the failures of the current state.
      _brokenRules.Clear();
      Validate();
      return _brokenRules;
    }

    public void AddBrokenRule(BusinessRule businessRule)
    {
      _brokenRules.Add(businessRule);
    }
    #endregion


    #region Json Management

    private static Newtonsoft.Json.JsonSerializerSettings BuildSettings()
    {
      // Nulls are omitted when writing, and null JSON values leave the target property untouched
      // when reading.
      return new Newtonsoft.Json.JsonSerializerSettings
      {
        NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
      };
    }

    protected string SerializeJson<TProfile>(TProfile profile) where TProfile : class
    {
      // A null input gives a null result rather than the JSON text null.
      if (profile == null)
        return null;

      return Newtonsoft.Json.JsonConvert.SerializeObject(profile, Settings);
    }

    protected TProfile DeserializeJson<TProfile>(string json) where TProfile : class
    {
      // Input that the IsNullOrWhiteSpace extension reports as blank returns null without
      // deserializing.
      if (json.IsNullOrWhiteSpace())
        return null;

      return Newtonsoft.Json.JsonConvert.DeserializeObject<TProfile>(json, Settings);
    }
    #endregion

  }
}
