using System;
using System.Collections.Generic;

using QUAVAZO.Data;
using QUAVAZO.DataDictionary;
using QUAVAZO.DSL;

namespace QUAVAZO.Elements
{
    /// <summary>
    /// One type serves all query kinds; which properties matter depends on QueryType.
    /// </summary>
    public class InlineQuery : IQueryDefinition, IModelQuery, ISqlQuery, IApiQuery
    {
        ///<summary>
        /// Model or Source or Api or Sql
        ///</summary>
        public QueryType QueryType { get; set; }
        /// <summary>
        /// Sources defaults to an empty list, so enumeration needs no null check unless it is set
        /// to null.
        /// </summary>
        public DSLConditions Conditions { get; set; }
        ///<summary>
        /// Source of the Inline-Query 
        ///</summary>
        public string Source { get; set; }
        ///<summary>
        /// Optional Sources of the Inline-Query combined to Source
        ///</summary>
        public IEnumerable<QuerySource> Sources { get; set; } = new List<QuerySource>();
        ///<summary>
        /// Api Endpoint to be used when QueryType is Api
        ///</summary>
        public string Endpoint { get; set; }
    }

    public static class QuerySourceExtensions
    {
        /// <summary>
        /// Returns the first source whose runtime matches; later duplicates are ignored, and null
        /// sources yields false.
        /// </summary>
        public static bool TryGetValue(this IEnumerable<QuerySource> sources, SqlRuntime key, out string value)
        {
            if (sources != null)
            {
                foreach (var item in sources)
                {
                    if (EqualityComparer<SqlRuntime>.Default.Equals(item.Runtime, key))
                    {
                        value = item.Source;

                        return true;
                    }
                }
            }

            value = null;
            return false;
        }
    }
}
