/*
 * Kinds of query: System, Dsl, ModelFilter, SqlQuery, Api or Custom.
 */
namespace QUAVAZO.Elements
{
    public enum QueryType
    {
        System,
        Dsl,
        ModelFilter,
        SqlQuery,
        Api,
        Custom
    }
}
