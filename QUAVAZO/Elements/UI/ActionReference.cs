using QUAVAZO.Common;

namespace QUAVAZO.Elements.UI;

/// <summary>
/// A call site for an action, with an optional timeout and failure behavior.
/// </summary>
public class ActionReference : ConditionalElementReference
{
    public string Code { get; set; }

    /// <summary>
    /// Maximum execution time for this action as an ISO 8601 duration string
    /// (e.g. "PT1S", "PT30S", "PT2M"). When set, overrides the agent's
    /// <c>defaultTimeout</c> at this call site. Absence means no client-side timeout.
    /// The client multiplies the parsed ISO 8601 value by 1000 to get milliseconds.
    /// </summary>
    public string? Timeout { get; set; }

    /// <summary>
    /// Failure behavior when the action times out or returns success=false.
    /// Mirrors <see cref="AgentOutputDefinition"/>. Absence means <c>continue</c>.
    /// </summary>
    public OnFailureBehavior? OnFailure { get; set; }
}
