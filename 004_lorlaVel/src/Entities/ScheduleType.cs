/*
 * How a request is scheduled for publishing; Manual is zero, so an unset field means no automatic
 * publishing.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
    public enum ScheduleType
    {
        [OriginalName("ScheduleType_Manual")]
        Manual = 0,                 // Execute all requests and let them sit in a 'Publish' state until somebody else changes to Publish
        [OriginalName("ScheduleType_Now")]
        Now = 1,                    // Schedule the Request as Publish ASAP
        /// <summary>
        /// For example, a PublishDateTime of 10:00 with a RoundTripTimeSpan of 5 minutes publishes
        /// at 9:55.
        /// </summary>
        [OriginalName("ScheduleType_OneTime")]
        OneTime = 2,                // Schedule the Request for publish and use PublishDateTime - RoundTripTimeSpan to determine when to Publish it
        /// <summary>
        /// A FrequencyAmount of 15 gives four publishes an hour.
        /// </summary>
        [OriginalName("ScheduleType_IntervalMinutes")]
        IntervalMinutes = 3,        // Schedule the Request to Publish every N minutes, where N is FrequencyAmount
        /// <summary>
        /// Same cadence as IntervalMinutes with a FrequencyAmount of 30.
        /// </summary>
        [OriginalName("ScheduleType_Every30Minutes")]
        Every30Minutes = 4,         // Schedule the Request to Publish every 30 minutes
        [OriginalName("ScheduleType_Hourly")]
        Hourly = 5,                 // Schedule the Request to Publish an N hour basis, where N is FrequencyAmount
        /// <summary>
        /// A FrequencyAmount of 2 publishes every 2 days, and the same multiplier applies to
        /// Hourly, Weekly and Monthly.
        /// </summary>
        [OriginalName("ScheduleType_Daily")]
        Daily = 6,                  // Schedule the Request to Publish an N Day basis, where N is FrequencyAmount
        [OriginalName("ScheduleType_Weekly")]
        Weekly = 7,                 // Schedule the Request to Publish an N Week basis, where N is FrequencyAmount
        [OriginalName("ScheduleType_Monthly")]
        Monthly = 8                 // Schedule the Request to Publish an N Month basis, where N is FrequencyAmount
    }
}
