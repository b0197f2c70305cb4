/*
 * Holds a schedule description that the constructor fills in one step: a time zone name, a
 * schedule type, the next run time and an optional time of day, day number and allowed start and
 * end window. ScheduleEndDate is not a constructor argument and stays null unless it is set
 * afterwards.
 */
using System;

namespace lorlaVel.Entities.ModelFramework
{
  public class ScheduledEntityRequest : IScheduledEntity
  {
    public ScheduledEntityRequest(string timezone, ScheduleType schedule, DateTime? nextScheduledRunTime, TimeSpan? scheduledTime = null, int? scheduledDay = null, TimeSpan? allowedScheduleStartTime = null, TimeSpan? allowedScheduleEndTime = null)
    {
      Timezone = timezone;
      Schedule = schedule;
      NextScheduledRunTime = nextScheduledRunTime;
      ScheduledTime = scheduledTime;
      ScheduledDay = scheduledDay;
      AllowedScheduleStartTime = allowedScheduleStartTime;
      AllowedScheduleEndTime = allowedScheduleEndTime;
    }

    public ScheduleType Schedule { get; set; }
    public string Timezone { get; set; }

    public TimeSpan? ScheduledTime { get; set; }
    public int? ScheduledDay { get; set; }
    public DateTime? ScheduleEndDate { get; set; }
    public TimeSpan? AllowedScheduleStartTime { get; set; }
    public TimeSpan? AllowedScheduleEndTime { get; set; }
    public DateTime? NextScheduledRunTime { get; set; }
  }

}
