/*
 * Keeps an engagement event's fields in step with a cached wire message from the Protos namespace
 * through a dirty flag. Every setter stores its field and marks the cache dirty, and the Proto
 * getter rebuilds the message through ProtoMapper when it is dirty or missing. The message-taking
 * constructor fills the fields from a given message and keeps that message as the clean cache. The
 * event type comes from a constructor argument or from a class name with a trailing "Event"
 * removed, and types starting with "__System" count as system events. The legacy classes wrap
 * older events as a type name plus JSON text, group such wrappers under a set number, and
 * deserialize them into a requested type.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using lorlaVel.Entities.ModelFramework;
using lorlaVel.Entities.Customers;
using lorlaVel.Commands;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using lorlaVel.Entities.Engagement.Protos;
using lorlaVel.Utilities;

namespace lorlaVel.Entities.Engagement
{
  public class EngagementEvent : ExpandableEntity, IEngagementEvent, IExternalCommand
  {
    // Internal Wire (Backwards Compatible: EngagementEvent <-> Proto) - Direct Property Access (Not Serialized)
    // Proto is marked [JsonIgnore] to prevent circular serialization issues
    private volatile global::lorlaVel.Entities.Engagement.Protos.EngagementEvent _proto;

    // Version for serialization migration
    private int _version = 1;
    /// <summary>
    /// Every setter below follows this pattern: store the field, then mark the cached message dirty
    /// so the next Proto read rebuilds it. A setter that skipped MarkProtoDirty would leave Proto
    /// returning the old values.
    /// </summary>
    public int Version { get => _version; set { _version = value; MarkProtoDirty(); } }

    private string _eventType;
    public string EventType { get => _eventType; set { _eventType = value; MarkProtoDirty(); } }
    private Guid _uid;
    public Guid Uid { get => _uid; set { _uid = value; MarkProtoDirty(); } }

    private string _externalId;
    public string ExternalId { get => _externalId; set { _externalId = value; MarkProtoDirty(); } }
    private DateTime? _created;
    public DateTime? Created { get => _created; set { _created = value; MarkProtoDirty(); } }
    private DateTime? _createdLocal;
    public DateTime? CreatedLocal { get => _createdLocal; set { _createdLocal = value; MarkProtoDirty(); } }

    private CustomerSummary _customer;
    public CustomerSummary Customer { get => _customer; set { _customer = value; MarkProtoDirty(); } }

    private Guid? _cartUid;
    public Guid? CartUid { get => _cartUid; set { _cartUid = value; MarkProtoDirty(); } }
    private Guid? _deviceUid;
    public Guid? DeviceUid { get => _deviceUid; set { _deviceUid = value; MarkProtoDirty(); } }
    private string _storeCode;
    public string StoreCode { get => _storeCode; set { _storeCode = value; MarkProtoDirty(); } }
    private string _deviceCode;
    public string DeviceCode { get => _deviceCode; set { _deviceCode = value; MarkProtoDirty(); } }
    private string _channelCode;
    public string ChannelCode { get => _channelCode; set { _channelCode = value; MarkProtoDirty(); } }
    private string _cashierCode;
    public string CashierCode { get => _cashierCode; set { _cashierCode = value; MarkProtoDirty(); } }
    private string _salesRepCode;
    public string SalesRepCode { get => _salesRepCode; set { _salesRepCode = value; MarkProtoDirty(); } }
    private bool _internalEvent;
    public bool InternalEvent { get => _internalEvent; set { _internalEvent = value; MarkProtoDirty(); } }
    private int _retryCount;
    public int RetryCount { get => _retryCount; set { _retryCount = value; MarkProtoDirty(); } }

    /// <summary>
    /// Starts at 1, so the first Proto read on an event built without a message always generates
    /// one; 0 means the cached _proto matches the fields. It is only touched through Interlocked
    /// calls, so threads read and write it as a whole value.
    /// </summary>
    private int _protoDirty = 1;

    #region Constructors

    public EngagementEvent()
    {
    }

    public EngagementEvent(string eventType)
    {
      EventType = eventType;
    }

    protected EngagementEvent(Type eventClass)
    {
      // Goes through the setter, so the flag stays dirty and the first Proto read builds the
      // message.
      EventType = GetEventTypeFromClass(eventClass);
    }

    // Migration: Convert event class type to event type string
    public static string GetEventTypeFromClass(Type eventClass)
    {
      // Strip "Event" suffix (e.g., "CustomerArrivedEvent" → "CustomerArrived")
      var typeName = eventClass.Name;
      // The suffix check is ordinal and case-sensitive, so a name ending in lowercase "event" is
      // kept whole, and a type named just Event gives an empty string.
      return typeName.EndsWith("Event", StringComparison.Ordinal)
        ? typeName.Substring(0, typeName.Length - 5)
        : typeName;
    }

    // Proto constructor for deserialization
    public EngagementEvent(global::lorlaVel.Entities.Engagement.Protos.EngagementEvent proto)
    {
      if (proto == null) throw new ArgumentNullException(nameof(proto));
      // The flag is cleared only after populating, so a later Proto read returns this same
      // supplied message, even if populating went through setters that mark it dirty.
      ProtoMapper.PopulateFromProto(proto, this);
      _proto = proto;
      System.Threading.Interlocked.Exchange(ref _protoDirty, 0);
    }

    #endregion

    #region Internal Wire - Proto Access (Backwards Compatible)

    [System.Text.Json.Serialization.JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public global::lorlaVel.Entities.Engagement.Protos.EngagementEvent Proto
    {
      get
      {
        // CompareExchange with equal values is an atomic read of the flag; the cached message is
        // returned only when the flag is clean and a message exists.
        if (System.Threading.Interlocked.CompareExchange(ref _protoDirty, 0, 0) == 0 && _proto != null)
          return _proto;

        // Regenerate proto from domain (dirty flag is set, proto is dirty or null)
        var newProto = ProtoMapper.ToProto<EngagementEvent, global::lorlaVel.Entities.Engagement.Protos.EngagementEvent>(this);
        // The new message is published before the flag is cleared, so a reader that sees the flag
        // at 0 also sees this message.
        System.Threading.Volatile.Write(ref _proto, newProto);

        // Set flag to clean (not dirty)
        System.Threading.Interlocked.Exchange(ref _protoDirty, 0);
        return newProto;
      }
    }
    #endregion

    #region System Event Detection

    /// <summary>
    /// System events are filtered from subscribers/webhooks but still logged to journals/history
    /// </summary>
    public bool IsSystemEvent() => IsSystemEvent(EventType);

    /// <summary>
    /// A null type gives false; for example "__SystemHeartbeat" gives true, while "System" lacks
    /// the double underscore and gives false.
    /// </summary>
    public static bool IsSystemEvent(string eventType) =>
      eventType?.StartsWith("__System") ?? false;

    /// <summary>
    /// Mark the proto as dirty, forcing regeneration on next Proto access
    /// </summary>
    private void MarkProtoDirty() => System.Threading.Interlocked.Exchange(ref _protoDirty, 1);
    #endregion

  }

  // Legacy backwards compatibility - Old event wrapper classes
  [NotMapped]
  public class LegacyEngagementEvent : ILegacyEngagementEvent
  {
    public LegacyEngagementEvent()
    {
    }

    // Deserialize JSON into specific event type
    public static T EventSubTypeFactory<T>(string serializedEngagementEvent) where T : ILegacyEngagementEvent
    {
      // Blank or whitespace text returns default(T), which is null for class types; otherwise
      // Newtonsoft builds an instance of T itself.
      if (!string.IsNullOrWhiteSpace(serializedEngagementEvent))
        return (T)JsonConvert.DeserializeObject(serializedEngagementEvent, typeof(T));
      return default(T);
    }
  }

  // Container class for batching multiple serialized events
  public class LegacyEngagementEventSet
  {
    public LegacyEngagementEventSet()
    {
      // The list starts empty, so callers can add events without a null check; the numbered
      // constructor chains here for the same reason.
      EngagementEvents = new System.Collections.Generic.List<SerializedEngagementEvent>();
    }

    public LegacyEngagementEventSet(int engagementEventSetNum)
        : this()
    {
      EngagementEventSetNum = engagementEventSetNum;
    }

    public int EngagementEventSetNum { get; set; }
    public System.Collections.Generic.List<SerializedEngagementEvent> EngagementEvents { get; set; }
  }

  public class SerializedEngagementEvent : ISerializedEngagementEvent
  {
    // Wrapper for serializing LegacyEngagementEvent objects to/from JSON
    public SerializedEngagementEvent()
    {
    }

    public SerializedEngagementEvent(LegacyEngagementEvent engagementEvent)
    {
      // Records the runtime class name, so a subclass instance stores its own name rather than
      // LegacyEngagementEvent.
      EventType = engagementEvent.GetType().Name;
      _engagementEvent = engagementEvent;
    }

    private LegacyEngagementEvent _engagementEvent;
    private string _serializedEvent;

    public string EventType { get; set; }

    // Serializes the wrapped event on each read when one is present
    public string SerializedEvent
    {
      get
      {
        // A wrapped event takes priority: its JSON is produced fresh on each read, so later
        // changes to it appear, and any text assigned to SerializedEvent is ignored while an event
        // is wrapped.
        if (_engagementEvent != null)
          return JsonConvert.SerializeObject(_engagementEvent);
        else
          return _serializedEvent;
      }
      set
      {
        _serializedEvent = value;
      }
    }

    // Deserialize JSON back to specific event type
    public T EventSubTypeFactory<T>() where T : IEngagementEvent
    {
      // Blank text returns default(T); otherwise the current JSON, from the wrapped event or the
      // stored text, is deserialized into T.
      if (!string.IsNullOrWhiteSpace(SerializedEvent))
        return (T)JsonConvert.DeserializeObject(SerializedEvent, typeof(T));
      return default(T);
    }
  }

  public class TextMessageContent : ITextMessageContent
  {
    public string TextContent { get; set; }
    public string TextBrand { get; set; }
    public string TextOptOut { get; set; }
  }
}
