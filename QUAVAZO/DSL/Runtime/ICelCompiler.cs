/*
 * The CEL pipeline: build an environment from a spec, compile an expression in it, then create a
 * program.
 */
namespace QUAVAZO.DSL.Runtime;

public interface ICelCompiler
{
    ICelEnvironment BuildEnvironment(CelEnvSpec spec);

    ICelCheckedExpr Compile(ICelEnvironment env, string celExpression);

    ICelProgram Program(ICelEnvironment env, ICelCheckedExpr checkedExpr);
}
