/*
 * The kind of a data type definition: Unspecified, Enum or Object.
 */
namespace QUAVAZO.DataDictionary;

public enum DataTypeDefinitionKind
{
    Unspecified,
    Enum,
    Object
}
