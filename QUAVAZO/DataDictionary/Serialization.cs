// The namespace that FieldDefinition.cs names for its serialization helpers; it holds none yet.
namespace QUAVAZO.DataDictionary.Serialization
{
}
