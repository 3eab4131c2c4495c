using System.Collections.Generic;
using QUAVAZO.Common;
using QUAVAZO.Data;

namespace QUAVAZO.Elements.Data;

/// <summary>
/// A data source element with its query type, runtime, connection, executor and options.
/// </summary>
public class DataSource : QUAVAZOElement, IDataSource
{
    /// <summary>
    /// DataSource related discussion in section 2.2
    /// Client applications use this to understand what kind of data the DataSource will return.
    ///  "ExternalQuery", "InternalQuery", "ComplexQuery", "RemoteProcedure", "LocalProcedure", "GlobalProcedure" are prime examples of notable query types.
    /// </summary>
    public QueryType Type { get; set; }
    /// <summary>
    /// The runtime model to use for SQL data sources.  This is only applicable for SQL data sources, other data source types can ignore this property.  
    /// If not specified, the default is "Query" for SQL data sources.  At this time, "Query" and "StoredProcedure" are the only supported runtime models.
    /// </summary>
    public SqlRuntime? Runtime { get; set; } // For SQL Data Sources. Query or StoredProcedure
    /// <summary>
    /// Null means no connection is set on this element.
    /// </summary>
    public DataSourceConnection? Connection { get; set; }
    public DataSourceExecutor? Executor { get; set; }
    public IList<string>? WhitelistedQueries { get; set; } // For stored procedures
    public DataSourceOptions? Options { get; set; }
    
    public DataSource()
    {
        // Starts as an empty list, which a setter can replace with null.
        WhitelistedQueries = new List<string>();
    }
}
