/*
 * Combines the model, SQL and API query shapes, tagged with a QueryType.
 */
using QUAVAZO.Elements;

namespace QUAVAZO.Data
{
    public interface IQueryDefinition : IModelQuery, ISqlQuery, IApiQuery
    {
        QueryType QueryType { get; set; }
    }
}
