namespace QUAVAZO.DSL.Runtime;

/// <summary>
/// An environment built by an ICelCompiler; only that compiler reads it.
/// </summary>
public interface ICelEnvironment
{
}
