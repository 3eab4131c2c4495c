/*
 * Defines a typed parameter with its usage, source, selection limits, allowed and default values,
 * and an optional group, along with the enum that records where a parameter's value comes from.
 */
using lorlaVel.Entities;
using QUAVAZO.DataDictionary;

namespace QUAVAZO.Common;

public enum ParameterSource
{
    Unspecified,
    User,
    Compute,
    Default,
    Generate
}

public class QUAVAZOParameter : IFieldTypeReference
{
    public string Code { get; set; } = null!;
    public string? Label { get; set; }
    public string? HelpText { get; set; }
    public FieldType Type { get; set; }
    public string? Target { get; set; }
    public string? Field { get; set; }
    public FieldFormat? Format { get; set; }
    public FieldUsage Usage { get; set; } = FieldUsage.Input;
    public bool Required { get; set; } = false;
    public bool MultiSelect { get; set; } = false;
    public ParameterSource Source { get; set; } = ParameterSource.Unspecified;
    public int? MaxSelections { get; set; }
    public SingleOrList? Values { get; set; }
    public SingleOrList? Default { get; set; }
    public AgentInstructions? AgentInstructions { get; set; }
    public string? Group { get; set; }

    /// <summary>
    /// True when MaxSelections is unset, -1 or above 1. For example, 3 or null gives true, while 1
    /// or 0 gives false. The MultiSelect flag is not read here.
    /// </summary>
    public bool IsMultiSelect => MaxSelections is null or -1 or > 1;
}
