// The namespace that FieldDefinition.2.cs names for its serialization helpers; it holds none yet.
namespace QUAVAZO.DataDictionary.Serialization
{
}
