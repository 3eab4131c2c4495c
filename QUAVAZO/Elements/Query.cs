using System.Collections.Generic;

using QUAVAZO.Common;
using QUAVAZO.Data;
using QUAVAZO.DSL;

namespace QUAVAZO.Elements;


public class SqlQueryDefinition
{
    public SqlEngine Engine { get; set; }
    public string Source { get; set; }
}


/// <summary>
/// Query element — declares a data query with DSL filter conditions, a query type,
/// and the source reference that indicates where the data originates.
/// </summary>
public class Query : QUAVAZOElement, IQueryDefinition, IModelQuery, ISqlQuery, IApiQuery
{
    /// <summary>
    /// The query type — determines which source field is used and how the query is executed.
    /// </summary>
    public QueryType QueryType { get; set; }

    /// <summary>
    /// Reference to a DataSource element by ElementCode.
    /// </summary>
    public string DataSource { get; set; }

    /// <summary>
    /// DSL filter conditions applied to the query.
    /// </summary>
    public DSLConditions Conditions { get; set; }

    /// <inheritdoc />
    public string Source { get; set; }

    /// <summary>
    /// Starts empty so a query without per-runtime sources falls back to Source.
    /// </summary>
    public IEnumerable<QuerySource> Sources { get; set; } = new List<QuerySource>();

    public string Endpoint { get; set; }

    public string GetSqlQuerySource(SqlRuntime runtime)
    {
        // Looks up a source for this runtime; if Sources is null or has no entry for it, the
        // single Source string is returned, which may itself be null.
        if (Sources?.TryGetValue(runtime, out var source) == true)
        {
            return source;
        }

        return Source;
    }
}
