/*
 * A titled group of report lines; Lines starts empty so lines can be added straight away.
 */
using System.Collections.Generic;

namespace lorlaVel.Connectors
{
    public class ReportSection
    {
        public ReportSection()
        {
            Lines = new List<ReportLine>();
        }

        public string Title { get; set; }
        public IList<ReportLine> Lines { get; set; }
    }
}
