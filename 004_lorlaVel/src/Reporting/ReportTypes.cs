using System;

namespace lorlaVel.Reporting
{
    /// <summary>
    /// Report layout of a property: Internal columns are hidden, Order sorts the columns.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ReportColumnAttribute : Attribute
    {
        public bool Internal { get; set; }
        public int Order { get; set; }
    }

    public class ReportColumnDefinition
    {
    }

    public class ReportReference
    {
    }
}
