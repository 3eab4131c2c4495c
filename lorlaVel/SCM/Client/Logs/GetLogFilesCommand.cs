using System;
using System.Collections.Generic;
using lorlaVel.Commands;

namespace lorlaVel.SCM.Client.Logs
{
    /// <summary>
    /// Asks for the log files with the given UIDs.
    /// </summary>
    public class GetLogFilesCommand : Command
    {
        public List<Guid> LogFileUids { get; set; } = new List<Guid>();
    }
}
