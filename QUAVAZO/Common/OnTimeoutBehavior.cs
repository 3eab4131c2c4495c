using System.Text.Json.Serialization;

namespace QUAVAZO.Common;

/// <summary>
/// Only the System.Text.Json converter is attached, so Newtonsoft writes names only when
/// QUAVAZOSettings is used.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum OnTimeoutBehavior
{
    Fail,
    Continue,
    Retry
}
