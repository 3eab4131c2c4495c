/*
 * Holds optional DSL conditions for a query against a model.
 */
using QUAVAZO.DSL;

namespace QUAVAZO.Data;

public interface IModelQuery
{
    DSLConditions? Conditions { get; set; }
}
