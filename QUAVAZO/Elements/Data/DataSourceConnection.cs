using QUAVAZO.Security;

namespace QUAVAZO.Elements.Data;

/// <summary>
/// Where and how to connect; Port and Database apply to SQL, BaseUrl to web services.
/// </summary>
public class DataSourceConnection
{
    /// <summary>
    /// The server or service to use for data retrieval or storage.
    /// </summary>
    public string Server { get; set; }
    /// <summary>
    /// The port to use for SQL connections.
    /// </summary>
    public int? Port { get; set; }
    /// <summary>
    /// The database or schema to use for SQL connections.
    /// </summary>
    public string? Database { get; set; }
    /// <summary>
    /// The base URL for API or web service queries.
    /// </summary>
    public string? BaseUrl { get; set; }
    /// <summary>
    /// Authentication settings; null means none is given here.
    /// </summary>
    public AuthenticationConfig? Authentication { get; set; }
}
