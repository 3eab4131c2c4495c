/*
 * Finds the adapter for an entity by its definition or its name, and resolves an entity or one of
 * its fields from a root object or an identity, returning a success flag with the value.
 */
using QUAVAZO.DataDictionary;

namespace QUAVAZO.DSL.DataAdapters;

public interface IEntityAdapterRegistry
{
    IEntityAdapter GetAdapter(IEntityDefinition entity);

    IEntityAdapter GetAdapter(string entityName);

    Task<(bool Success, object? Value)> TryResolveAsync(object root, string entityName, string fieldName);

    Task<(bool Success, object? Value)> TryResolveEntityAsync(object root, string entityName);

    Task<(bool Success, object? Value)> TryResolveEntityAsync(EntityIdentity identity);
}
