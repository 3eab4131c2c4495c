/*
 * Kinds of handlebar field: scalar, reference, collection or computed.
 */
namespace QUAVAZO.DataDictionary;

public enum HandlebarFieldKind
{
    Scalar,
    Reference,
    Collection,
    Computed
}
