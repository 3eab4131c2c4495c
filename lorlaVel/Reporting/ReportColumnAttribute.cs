using System;

namespace lorlaVel.Reporting
{
    /// <summary>
    /// Describes how a property shows as a report column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ReportColumnAttribute : Attribute
    {
        public bool Internal { get; set; }
        public int Order { get; set; }
    }
}
