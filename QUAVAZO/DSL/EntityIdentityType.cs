/*
 * Four ways to identify an entity: Uid, Id, Key or Code.
 */
namespace QUAVAZO.DSL;

public enum EntityIdentityType
{
    Uid,
    Id,
    Key,
    Code
}
