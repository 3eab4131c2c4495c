using QUAVAZO.DataDictionary;

namespace QUAVAZO.DSL.DataAdapters;

/// <summary>
/// Each lookup returns a found flag and a value, so a missing value differs from a null one.
/// </summary>
public interface IEntityAdapter
{
    string EntityName { get; }

    Task<(bool, object?)> TryGetAsync(object current, IFieldReference field);

    Task<(bool, object?)> TryGetEntityAsync(object root);

    Task<(bool, object?)> TryGetEntityAsync(EntityIdentity identity);
}
