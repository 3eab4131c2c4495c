/*
 * Gets a field from an object, or an entity from a root object or an identity, returning a success
 * flag with the value.
 */
using QUAVAZO.DataDictionary;

namespace QUAVAZO.DSL.DataAdapters;

public interface IEntityAdapter
{
    string EntityName { get; }

    Task<(bool Success, object? Value)> TryGetAsync(object current, IFieldReference field);

    Task<(bool Success, object? Value)> TryGetEntityAsync(object root);

    Task<(bool Success, object? Value)> TryGetEntityAsync(EntityIdentity identity);
}
