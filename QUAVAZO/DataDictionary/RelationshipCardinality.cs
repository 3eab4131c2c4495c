/*
 * Four relationship cardinalities, from OneToOne through ManyToMany.
 */
namespace QUAVAZO.DataDictionary;

public enum RelationshipCardinality
{
    OneToOne,
    OneToMany,
    ManyToOne,
    ManyToMany
}
