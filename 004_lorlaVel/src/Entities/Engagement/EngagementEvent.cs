/*
 * Models one engagement event (its type, version, identifiers, creation times, customer, cart,
 * device, store, channel and staff codes, and retry count) and converts it to and from its
 * protocol-buffer message. The event type is either given as a string or inferred from a class
 * name with a trailing "Event" removed, and any type beginning "__System" counts as a system
 * event. ProtoMapper builds the proto form, which is cached in a volatile field guarded by an int
 * flag that is changed only through Interlocked: 1 means rebuild and 0 means reuse. The hydrating
 * constructor seeds that cache with its source message.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using lorlaVel.Commands;
using lorlaVel.Entities.Customers;
using lorlaVel.Utilities;
using EngagementEventProto = lorlaVel.Entities.Engagement.Protos.EngagementEvent;

namespace lorlaVel.Entities.Engagement
{
    /// <summary>
    /// Represents an Engagement Event; An event to chronicle what has happened
    /// during one instance of client/server interaction. This class maps to and from
    /// the EngagementEvent table in the lorlaVel database.
    /// </summary>
    public class EngagementEvent : ExpandableEntity, IEngagementEvent, IExternalCommand
    {
        #region Private Fields

        /// <summary>
        /// Cached proto representation.
        /// Volatile for thread safety during lazy evaluation.
        /// </summary>
        private volatile EngagementEventProto _proto;

        /// <summary>
        /// Flag indicating the cached proto is stale and needs rebuilding.
        /// </summary>
        private int _protoDirty = 1; // Start dirty so first access builds cache

        private string _eventType;
        private int _version = 1;
        private Guid _uid;
        private string _externalId;
        private DateTime? _created;
        private DateTime? _createdLocal;
        private CustomerSummary _customer;
        private Guid? _cartUid;
        private Guid? _deviceUid;
        private string _storeCode;
        private string _deviceCode;
        private string _channelCode;
        private string _cashierCode;
        private string _salesRepCode;
        private string _submittedVia;
        private bool _internalEvent;
        private int _retryCount;

        #endregion

        /// <summary>
        /// Perfect for deserialization.
        /// </summary>
        public EngagementEvent()
        {
        }

        /// <summary>
        /// Basic constructor for when engagement event is known at design time.
        /// </summary>
        /// <param name="eventType"></param>
        public EngagementEvent( string eventType )
        {
            // Stores the type string as given, with no suffix trimming or checking, unlike the
            // Type-based constructor.
            EventType = eventType;
        }

        /// <summary>
        /// Inferred constructor based upon referenced event.
        /// </summary>
        protected EngagementEvent( Type eventClass )
        {
            // Subclasses pass their own type so that EventType follows the class name;
            // GetEventTypeFromClass does the trimming.
            EventType = GetEventTypeFromClass( eventClass );
        }

        /// <summary>
        /// Tries to infer engagement event type based on calling type.
        /// </summary>
        /// <param name="eventClass">Type representing instance of class implementing ILoyalEvent.</param>
        /// <returns></returns>
        public static string GetEventTypeFromClass( Type eventClass )
        {
            // Uses the short Name, without namespace, and a null eventClass throws
            // NullReferenceException here. A generic type's Name ends in its arity suffix, such as
            // "ListEvent`1", so it is never trimmed.
            var eventType = eventClass.Name;

            // Trims exactly five characters when the name ends in "Event" under ordinal,
            // case-sensitive matching. For example, "CheckoutEvent" (13 chars) becomes "Checkout"
            // (8), while "CheckoutEVENT" and "EventCheckout" stay unchanged.
            return eventType.EndsWith( "Event", StringComparison.Ordinal ) ? eventType.Substring( 0, eventType.Length - 5 ) : eventType;
        }

        /// <summary>
        /// Ensures, when EngagementEvent JSON is parsed, by EventType, it can treated as the correct class type.
        /// Can use .GetType().Name to compare against EventType.
        /// </summary>
        public string EventType { get => _eventType; set { _eventType = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the event version.
        /// </summary>
        public int Version { get => _version; set { _version = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the Uid.
        /// </summary>
        /// <value>The Uid.</value>
        public Guid Uid { get => _uid; set { _uid = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the ExternalId.
        /// </summary>
        /// <value>The ExternalId.</value>
        public string ExternalId { get => _externalId; set { _externalId = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the Created.
        /// </summary>
        /// <value>The Created.</value>
        public DateTime? Created { get => _created; set { _created = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the created local date/time.
        /// </summary>
        /// <value>The created local date/time.</value>
        public DateTime? CreatedLocal { get => _createdLocal; set { _createdLocal = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the Customer.
        /// </summary>
        /// <value>The Customer.</value>
        public CustomerSummary Customer { get => _customer; set { _customer = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the CartUid.
        /// </summary>
        /// <value>The CartUid.</value>
        public Guid? CartUid { get => _cartUid; set { _cartUid = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the DeviceUid.
        /// </summary>
        /// <value>The DeviceUid.</value>
        public Guid? DeviceUid { get => _deviceUid; set { _deviceUid = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the StoreCode.
        /// </summary>
        /// <value>The StoreCode.</value>
        public string StoreCode { get => _storeCode; set { _storeCode = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the DeviceCode.
        /// </summary>
        /// <value>The DeviceCode.</value>
        public string DeviceCode { get => _deviceCode; set { _deviceCode = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the ChannelCode.
        /// </summary>
        /// <value>The ChannelCode.</value>
        public string ChannelCode { get => _channelCode; set { _channelCode = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the CashierCode.
        /// </summary>
        /// <value>The CashierCode.</value>
        public string CashierCode { get => _cashierCode; set { _cashierCode = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets the SalesRepCode.
        /// </summary>
        /// <value>The SalesRepCode.</value>
        public string SalesRepCode { get => _salesRepCode; set { _salesRepCode = value; MarkProtoDirty(); } }

        /// <summary>
        /// Gets or sets how the engagement event was submitted.
        /// </summary>
        /// <value>How the engagement event was submitted.</value>
        public string SubmittedVia { get => _submittedVia; set { _submittedVia = value; MarkProtoDirty(); } }

        /// <summary>
        /// Marks this event as an internal, control flow event.
        /// </summary>
        public bool InternalEvent { get => _internalEvent; set { _internalEvent = value; MarkProtoDirty(); } }

        /// <summary>
        /// Number of times this event has been retried after a handler failure.
        /// </summary>
        public int RetryCount { get => _retryCount; set { _retryCount = value; MarkProtoDirty(); } }

        /// <summary>
        /// Is this a system event?
        /// </summary>
        /// <returns></returns>
        public bool IsSystemEvent()
        {
            // Delegates to the static overload so that instance and string checks always agree.
            return IsSystemEvent( EventType );
        }

        /// <summary>
        /// Is this a system event?
        /// </summary>
        /// <returns></returns>
        public static bool IsSystemEvent( string eventType )
        {
            // A null type gives false through the null-conditional, and the prefix match is
            // case-sensitive, so "__SystemTick" counts as a system event and "__systemTick" does
            // not.
            return eventType?.StartsWith( "__System" ) == true;
        }

        #region Constructors

        /// <summary>
        /// Hydrates an EngagementEvent from a proto instance.
        /// </summary>
        /// <param name="proto">The proto instance to hydrate from</param>
        public EngagementEvent( EngagementEventProto proto )
        {
            // Rejects null before any mapping so the instance is never left half-populated.
            if (proto == null)
                throw new ArgumentNullException(nameof(proto));

            // Map all standard properties from the proto
            ProtoMapper.PopulateFromProto<EngagementEventProto, EngagementEvent>(proto, this);

            // Cache the proto since we already have it
            _proto = proto;
            // The cached message is the caller's own instance, so Proto returns that same object,
            // including any later changes made to it, until the flag is set to 1 again.
            System.Threading.Interlocked.Exchange(ref _protoDirty, 0); // Mark as clean
        }

        /// <summary>
        /// Gets the cached proto representation of this EngagementEvent.
        /// The cache is rebuilt when it has been marked dirty.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public EngagementEventProto Proto
        {
            // CompareExchange(0, 0) is an atomic read that changes nothing. The cache is reused
            // only when the flag is 0 and a message exists. The flag returns to 1 only through
            // MarkProtoDirty, so until then Proto keeps returning the same message. Two threads
            // that both find it stale may each build one, and the last write stays cached.
            get
            {
                // Return cached instance if still valid
                if (System.Threading.Interlocked.CompareExchange(ref _protoDirty, 0, 0) == 0 && _proto != null)
                    return _proto;

                // Build new proto
                var newProto = ProtoMapper.ToProto<EngagementEvent, EngagementEventProto>(this);

                // Cache it (volatile write for thread safety)
                System.Threading.Volatile.Write(ref _proto, newProto);
                // The flag is cleared only after the new message is written, so a reader that then
                // sees 0 also finds a non-null cache.
                System.Threading.Interlocked.Exchange(ref _protoDirty, 0);

                // Returns the locally built message rather than rereading the field, so a
                // concurrent rebuild can't hand this caller another thread's instance.
                return newProto;
            }
        }

        /// <summary>
        /// Marks the cached proto as dirty, triggering a rebuild on next access.
        /// </summary>
        private void MarkProtoDirty()
        {
            // This atomic write makes the next Proto read rebuild from the current property
            // values.
            System.Threading.Interlocked.Exchange(ref _protoDirty, 1);
        }

        #endregion
    }
}
