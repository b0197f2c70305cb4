/*
 * Schedule settings for a recurring entity: type, time and day, end date, an allowed start–end
 * window, next run time and timezone. Schedule and Timezone are read-only here.
 */
using System;

namespace lorlaVel.Entities;

public interface IScheduledEntity
{
    ScheduleType Schedule { get; }
    TimeSpan? ScheduledTime { get; set; }
    int? ScheduledDay{ get; set; }
    DateTime? ScheduleEndDate { get; set; }
    TimeSpan? AllowedScheduleStartTime { get; set; }
    TimeSpan? AllowedScheduleEndTime { get; set; }
    DateTime? NextScheduledRunTime { get; set; }
    string Timezone { get; }

}
