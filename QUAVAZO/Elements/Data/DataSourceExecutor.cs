using QUAVAZO.Common;

namespace QUAVAZO.Elements.Data;

/// <summary>
/// Names an ADAF service and version that run the query.
/// </summary>
public class DataSourceExecutor
{
    /// <summary>
    /// The name of the ADAF service to use to execute the query.
    /// This is used for data source types that GenericAdafDataService is not capable of executing, such as stored procedures or composite queries.
    /// </summary>
    public string? Service { get; set; }
    public string? Version { get; set; }
}
