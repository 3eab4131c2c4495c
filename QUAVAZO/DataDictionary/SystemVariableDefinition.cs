using lorlaVel.Entities;

namespace QUAVAZO.DataDictionary;

/// <summary>
/// Defines a system-level variable available during automation execution.
/// System variables come from config, system state, or AI platform context.
/// </summary>
public class SystemVariableDefinition
{
    /// <summary>
    /// Gets or sets the unique code for this variable (e.g., "sourceMachine", "chatId").
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// Gets or sets the friendly name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the description of what this variable represents.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the .NET type name (e.g., "string", "int").
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    /// Gets or sets an example value.
    /// </summary>
    public string Example { get; set; }
}
