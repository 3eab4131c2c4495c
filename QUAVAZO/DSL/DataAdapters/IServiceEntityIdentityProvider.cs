/*
 * Reads an entity's identity from a root object in one of four forms: Guid, int id, key or code.
 */
namespace QUAVAZO.DSL.DataAdapters;

public interface IServiceEntityIdentityProvider
{
    bool TryGetUid(object root, string entityName, out Guid uid);

    bool TryGetId(object root, string entityName, out int id);

    bool TryGetKey(object root, string entityName, out string? key);

    bool TryGetCode(object root, string entityName, out string? code);
}
