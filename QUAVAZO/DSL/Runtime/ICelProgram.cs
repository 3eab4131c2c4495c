/*
 * Evaluates a program against named variables and returns a result that may be null.
 */
using System.Collections.Generic;

namespace QUAVAZO.DSL.Runtime;

public interface ICelProgram
{
    object? Evaluate(IDictionary<string, object?> variables);
}
