/*
 * Builds GraphQL variables for an entity from an instance or a context.
 */
using QUAVAZO.DataDictionary;

namespace QUAVAZO.DSL.DataAdapters.GraphQLAdapter;

public interface IGraphQlIdentityAccessor
{
    object? GetVariables(IEntityDefinition entity, object instanceOrContext);
}
