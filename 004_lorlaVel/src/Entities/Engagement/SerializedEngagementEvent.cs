/*
 * Pairs an event type name with the event's JSON, in one of two modes. It either wraps a live
 * LegacyEngagementEvent that Newtonsoft serializes on each read, or holds text assigned during
 * deserialization. EventSubTypeFactory reads through SerializedEvent, so it works in both modes.
 */
using Newtonsoft.Json;

namespace lorlaVel.Entities.Engagement
{
    /// <summary>
    /// Represents serialized EngagementEvent.
    /// </summary>
    public class SerializedEngagementEvent : ISerializedEngagementEvent
    {
        /// <summary>
        /// When set, this object takes precedence over _serializedEvent in every read of
        /// SerializedEvent.
        /// </summary>
        private LegacyEngagementEvent _engagementEvent;
        private string _serializedEvent;

        /// <summary>
        /// Ctor for deserialization.
        /// </summary>
        public SerializedEngagementEvent()
        {
        }

        /// <summary>
        /// Ctor to create with populated EngagementEvent member.
        /// </summary>
        /// <param name="engagementEvent"></param>
        public SerializedEngagementEvent( LegacyEngagementEvent engagementEvent )
        {
            // Records the runtime type name, so a subclass instance stores the subclass name; a
            // null argument throws NullReferenceException here.
            EventType = engagementEvent.GetType().Name;

            _engagementEvent = engagementEvent;
        }

        /// <summary>
        /// Gets or sets the EventType.
        /// </summary>
        /// <value>The EventType.</value>
        public string EventType { get; set; }

        /// <summary>
        /// Gets or sets the SerializedEvent.
        /// </summary>
        /// <value>The SerializedEvent.</value>
        public string SerializedEvent
        {
            get
            {
                // Re-serializes on each get, so the output follows later changes to the wrapped
                // object. While an object is wrapped, text assigned through the setter is stored
                // but never returned.
                return _engagementEvent != null
                    ? JsonConvert.SerializeObject( _engagementEvent )
                    : _serializedEvent
                    ;
            }
            set
            {
                _serializedEvent = value;
            }
        }

        /// <summary>
        /// Constructs target EngagementEvent if T inherits from EngagementEvent,
        /// and SerializedEvent has Json-serialized instance of EngagementEvent.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T EventSubTypeFactory<T>() where T : IEngagementEvent
        {
            // Empty or whitespace JSON gives default(T). Otherwise the result is a freshly
            // deserialized copy, never the wrapped object itself.
            return !string.IsNullOrWhiteSpace( SerializedEvent )
                ? (T)JsonConvert.DeserializeObject( SerializedEvent, typeof( T ) )
                : default( T );
        }
    }
}
