/*
 * Maps each LogColumns value to a function that renders one LogEvent field as display text, so a
 * caller can choose a column once and apply the returned delegate to many events.
 */
using System.Linq;
using System.Text; 

namespace LogViewer
{
    public static class ColumnExtensions
    {
        /// <summary>
        /// Returns a selector rather than a value, so the switch runs once per column and not once
        /// per event.
        /// </summary>
        public static System.Func<lorlaVel.Platform.Entities.LogEvent, string>
        GetFunction(this LogColumns column)
        {
            switch (column)
            {
                case LogColumns.Server:
                    return (l) => l.ServerName;

                case LogColumns.Area:
                    return (l) => l.EventArea.ToString();

                case LogColumns.Type:
                    return (l) => l.EventType.ToString();

                case LogColumns.Role:
                    return (l) => l.ServerRole.ToString();

                case LogColumns.Created:
                    // "G" is the current culture's general date and time pattern, so the text
                    // differs between cultures.
                    return (l) => l.Created.ToString("G");

                case LogColumns.Message:
                    return (l) => l.Message;

                case LogColumns.ContextId:
                    return (l) => l.ContextKey;

                case LogColumns.ClientId:
                    return (l) => l.ClientId.ToString();

                case LogColumns.ClientAccessKeyUid:
                    // A missing key shows as an empty string rather than null.
                    return (l) => l.ClientAccessKeyUid?.ToString() ?? "";

                case LogColumns.ConnectorUid:
                    return (l) => l.ConnectorUid.ToString();

                case LogColumns.ApplicationSystemUid:
                    return (l) => l.ApplicationSystemUid?.ToString() ?? "";

                case LogColumns.StoreCode:
                    return (l) => l.StoreCode;

                case LogColumns.DeviceCode:
                    return (l) => l.DeviceCode;

                case LogColumns.CustomerId:
                    return (l) => l.CustomerId.ToString();

                case LogColumns.ClusterCode:
                    return (l) => l.ClusterCode;

                case LogColumns.EntityType:
                    return (l) => l.EntityTypeName;

                case LogColumns.MessageDetail:
                    // Each detail entry is followed by a line break, so entries "a" and "b" give
                    // "a", newline, "b", newline, with a trailing break.
                    return (l) => l.MessageDetail
                            .Aggregate(new StringBuilder(),
                                (sb, md) => 
                                {
                                    sb.AppendLine(md);
                                    return sb;
                                })
                            .ToString()
                    ;

                case LogColumns.Entity:
                    // Unlike the Uid columns, a null entity yields null rather than an empty
                    // string.
                    return (l) => l.EntityValue?.ToString();

                case LogColumns.DurationMS:
                    // A missing duration shows "0", and the cast drops fractions, so 12.9 ms gives
                    // "12".
                    return (l) => ((long)(l.Duration?.TotalMilliseconds ?? 0)).ToString("G");

                case LogColumns.Stack:
                    // The stack is rendered as JSON text, and a null stack gives "null".
                    return (l) => Newtonsoft.Json.JsonConvert.SerializeObject(l.Stack);

                // Columns without a case render as empty text instead of throwing.
                default:
                    return x => "";
            }
        }
    }
}
