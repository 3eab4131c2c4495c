using System;
using System.Collections.Generic;

namespace lorlaVel.Platform.Entities
{
    /// <summary>
    /// One event written to a service's log, as stored in the JSON log files.
    /// </summary>
    public class LogEvent
    {
        public string ServerName { get; set; }
        public string ServerRole { get; set; }
        public string EventArea { get; set; }
        public string EventType { get; set; }
        public DateTime Created { get; set; }
        public string Message { get; set; }
        public List<string> MessageDetail { get; set; } = new List<string>();
        public string ContextKey { get; set; }
        public int ClientId { get; set; }
        public Guid? ClientAccessKeyUid { get; set; }
        public Guid ConnectorUid { get; set; }
        public Guid? ApplicationSystemUid { get; set; }
        public string StoreCode { get; set; }
        public string DeviceCode { get; set; }
        public long CustomerId { get; set; }
        public string ClusterCode { get; set; }
        public string EntityTypeName { get; set; }
        /// <summary>
        /// The entity the event is about, as read from JSON.
        /// </summary>
        public object EntityValue { get; set; }
        public TimeSpan? Duration { get; set; }
        public List<string> Stack { get; set; }
    }
}
