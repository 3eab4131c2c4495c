/*
 * Looks up a named parameter value and reports through the return whether it was found.
 */
namespace QUAVAZO.DSL.Context;

public interface IParameterContext
{
    bool TryGet(string name, out object? value);
}
