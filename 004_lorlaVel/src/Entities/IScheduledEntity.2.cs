/*
 * Scheduling data for an entity: Schedule and Timezone are read-only, and the other timing
 * properties are settable and nullable.
 */
using System;

namespace lorlaVel.Entities;

public interface IScheduledEntity
{
    ScheduleType Schedule { get; }

    TimeSpan? ScheduledTime { get; set; }

    int? ScheduledDay { get; set; }

    DateTime? ScheduleEndDate { get; set; }

    TimeSpan? AllowedScheduleStartTime { get; set; }

    TimeSpan? AllowedScheduleEndTime { get; set; }

    DateTime? NextScheduledRunTime { get; set; }

    string Timezone { get; }
}
