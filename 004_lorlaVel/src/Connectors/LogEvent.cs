/*
 * Holds one log entry: its type, message, optional stack, exception detail lines, attached entity
 * and timing, ready for the logger to queue and later send in batches.
 */
using System;
using System.Collections.Generic;

namespace lorlaVel.Connectors
{
    public class LogEvent
    {

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves Created at DateTime's default and
        /// MessageFormat at the enum's default value.
        /// </summary>
        public LogEvent(LogEventType eventType)
        {
            EventType = eventType;
            MessageDetail = new List<string>();
        }
        public LogEvent()
        {
            EventType = LogEventType.Undefined;
            MessageDetail = new List<string>();
            Created = DateTime.UtcNow;
            MessageFormat = LogMessageFormat.Text;
        }
        public LogEventType EventType { get; set; }
        public string ContextExternalId { get; set; }
        public LogMessageFormat MessageFormat;
        public string Message { get; set; }
        public string Stack { get; set; }
        public TimeSpan Duration { get; set; }
        public string EntityTypeName { get; set; }
        public object EntityValue { get; set; }
        public IList<string> MessageDetail { get; set; }
        public DateTime Created { get; set; }
    }


}
