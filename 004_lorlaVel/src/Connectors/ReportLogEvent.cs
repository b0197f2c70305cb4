/*
 * The top of a report tree: a named report with title, summary and sections of lines;
 * Logger.LogReport attaches it as an entity and uses its event type.
 */
using System.Collections.Generic;

namespace lorlaVel.Connectors
{
    public class ReportLogEvent
    {
        public ReportLogEvent()
        {
            EventType = LogEventType.Info;
            Sections = new List<ReportSection>();
        }

        public LogEventType EventType { get; set; }
        public string ReportName { get; set; }
        public string ReportTitle { get; set; }
        public string ReportSummary { get; set; }
        public IList<ReportSection> Sections { get; set; }
    }
}
