/*
 * Maps an entity definition and its field references to a GraphQL root field, field names and
 * optional nested selections.
 */
using QUAVAZO.DataDictionary;

namespace QUAVAZO.DSL.DataAdapters.GraphQLAdapter;

public interface IGraphQlSelectionProvider
{
    string GetRootField(IEntityDefinition entity);

    string GetFieldName(IEntityDefinition entity, IFieldReference field);

    string? GetNestedSelection(IEntityDefinition entity, IFieldReference field);
}
