using System;

namespace lorlaVel.SCM.Client.Logs
{
    /// <summary>
    /// A log file known to the SCM service, with the URL its JSON can be downloaded from.
    /// </summary>
    public class LogFileInfo
    {
        public Guid LogFileUid { get; set; }
        public string FileAccessUrl { get; set; }
    }
}
