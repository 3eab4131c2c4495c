/*
 * Plain query shapes: ApiQuery names an endpoint, QuerySource pairs source text with a SQL runtime
 * that defaults to SQL Server, and ModelQuery holds conditions, grouping fields and sort fields,
 * each sort ascending unless set.
 */
using System.Collections.Generic;
using QUAVAZO.DSL;

namespace QUAVAZO.Data
{
    public class ApiQuery : IApiQuery
    {
        public string Endpoint { get; set; }
    }

    public class QuerySource
    {
        public string Source { get; set; }
        public SqlRuntime Runtime { get; set; } = SqlRuntime.SqlServer;
    }

    public class ModelQuery : IModelQuery
    {
        public DSLConditions Conditions { get; set; }
        public List<string> GroupBy { get; set; } = new List<string>();
        public List<SortField> OrderBy { get; set; } = new List<SortField>();
    }

    public class SortField
    {
        public string Field { get; set; }
        public SortDirection Direction { get; set; } = SortDirection.Ascending;
    }
}
