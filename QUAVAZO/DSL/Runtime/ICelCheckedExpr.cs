namespace QUAVAZO.DSL.Runtime;

/// <summary>
/// An expression compiled by an ICelCompiler; only that compiler reads it.
/// </summary>
public interface ICelCheckedExpr
{
}
