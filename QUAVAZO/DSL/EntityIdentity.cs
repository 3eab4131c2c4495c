/*
 * Immutable identity that pairs an entity name with one of four kinds of key value. It is built
 * only through the ByUid, ById, ByKey and ByCode factories, and its value equality lets instances
 * serve as dictionary or set keys.
 */
using System;

namespace QUAVAZO.DSL;

/// <summary>
/// Represents a typed, immutable identity for an entity instance.
/// </summary>
public sealed class EntityIdentity : IEquatable<EntityIdentity>
{
    public string EntityName { get; }
    public EntityIdentityType IdentityType { get; }
    public object Value { get; }

    private EntityIdentity(string entityName, EntityIdentityType identityType, object value)
    {
        EntityName = entityName ?? throw new ArgumentNullException(nameof(entityName));
        IdentityType = identityType;
        Value = value ?? throw new ArgumentNullException(nameof(value));
    }

    public static EntityIdentity ByUid(string entityName, Guid uid) =>
        new(entityName, EntityIdentityType.Uid, uid);

    public static EntityIdentity ById(string entityName, int id) =>
        new(entityName, EntityIdentityType.Id, id);

    public static EntityIdentity ByKey(string entityName, string key) =>
        new(entityName, EntityIdentityType.Key, key);

    public static EntityIdentity ByCode(string entityName, string code) =>
        new(entityName, EntityIdentityType.Code, code);

    /// <summary>
    /// Entity names match ignoring case, but Value uses its own Equals, so string keys and codes
    /// stay case-sensitive: "Order:Key=a" equals "order:Key=a" but not "Order:Key=A".
    /// </summary>
    public bool Equals(EntityIdentity other)
    {
        if (other == null) return false;
        return string.Equals(EntityName, other.EntityName, StringComparison.OrdinalIgnoreCase)
            && IdentityType == other.IdentityType
            && Equals(Value, other.Value);
    }

    public override bool Equals(object obj) => Equals(obj as EntityIdentity);

    /// <summary>
    /// Hashes the name with the same ignore-case comparer that Equals uses, so identities that
    /// compare equal always produce the same hash.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            int hash = StringComparer.OrdinalIgnoreCase.GetHashCode(EntityName ?? "");
            hash = hash * 397 ^ IdentityType.GetHashCode();
            hash = hash * 397 ^ (Value?.GetHashCode() ?? 0);
            return hash;
        }
    }

    public override string ToString() => $"{EntityName}:{IdentityType}={Value}";
}
