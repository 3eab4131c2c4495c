/*
 * Supplies CEL function declarations as a sequence of CelFuncDecl.
 */
using System.Collections.Generic;

namespace QUAVAZO.DSL.Runtime;

public interface IQuavazoFunctionProvider
{
    IEnumerable<CelFuncDecl> GetFunctions();
}
