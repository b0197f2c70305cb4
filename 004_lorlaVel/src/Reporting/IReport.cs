/*
 * Defines what every report exposes: its column definitions and its reference.
 */
using System.Collections.Generic;

namespace lorlaVel.Reporting {
    public interface IReport
    {
        IEnumerable<ReportColumnDefinition> GetColumns();
        ReportReference GetReportReference();
    }
}
