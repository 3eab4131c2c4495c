using lorlaVel.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using QUAVAZO.Common;

namespace QUAVAZO.DataDictionary;

/// <summary>
/// Base class for data type definitions.
/// </summary>
public abstract class DataTypeDefinition
{
    /// <summary>
    /// Gets the kind of type definition.
    /// </summary>
    public abstract DataTypeDefinitionKind Kind { get; }

    /// <summary>
    /// Gets or sets the unique code for this type.
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// Gets or sets the type name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the type description.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Polymorphic target — the .NET source type this definition is derived from.
    /// Null = defined in the definitions file.
    /// </summary>
    public string Target { get; set; }

    /// <summary>
    /// Whether this type is bound to an external .NET type rather than defined in the definitions file.
    /// </summary>
    public bool IsExternalType => !string.IsNullOrEmpty(Target);


    /// <summary>
    /// Visibility scope.
    /// </summary>
    public ServiceType Scope { get; set; }
}

/// <summary>
/// Enum type definition with allowed values.
/// </summary>
public class EnumTypeDefinition : DataTypeDefinition
{
    /// <summary>
    /// Fixed discriminator. Every instance of this class reports Enum.
    /// </summary>
    public override DataTypeDefinitionKind Kind => DataTypeDefinitionKind.Enum;

    /// <summary>
    /// The .NET source enum for this definition.
    /// Maps to Target.
    /// </summary>
    [JsonProperty("sourceEnum")]
    public string SourceEnum { get => Target; set => Target = value; }

    /// <summary>
    /// List of allowed values for this enum (simplified form).
    /// </summary>
    public List<string> AllowedValues { get; set; }

    /// <summary>
    /// Explicit named values (richer form with descriptions).
    /// Takes precedence over AllowedValues when both are present.
    /// </summary>
    public List<EnumValueDefinition> EnumValues { get; set; }

    /// <summary>
    /// Both value lists start empty, so lookups work before any values are loaded.
    /// </summary>
    public EnumTypeDefinition()
    {
        AllowedValues = new List<string>();
        EnumValues = new List<EnumValueDefinition>();
    }

    /// <summary>
    /// Gets all allowed value names, preferring EnumValues over AllowedValues.
    /// </summary>
    public IEnumerable<string> GetAllowedValueNames()
    {
        // A non-empty EnumValues list wins. If it is null or empty, the method falls back to
        // AllowedValues, or to an empty sequence when that is null too.
        if (EnumValues?.Count > 0)
            return EnumValues.Select(v => v.Label);

        return AllowedValues ?? Enumerable.Empty<string>();
    }

    /// <summary>
    /// Gets the label for a specific enum value, or null if not found.
    /// </summary>
    public string GetLabel(int value)
    {
        // If several entries share a Value, the first one in list order supplies the label.
        // Returns null when nothing matches or EnumValues is null.
        return EnumValues?.FirstOrDefault(v => v.Value == value)?.Label;
    }

    /// <summary>
    /// Resolves a raw value (int or string label) to its label, or null if not found.
    /// </summary>
    public string ResolveLabel(object value)
    {
        // Null is the only input that yields null. Any other value returns some string.
        if (value == null) return null;
        // An unmatched int comes back as its digits. For example, 7 with no entry for 7 gives "7".
        if (value is int intVal) return GetLabel(intVal) ?? value.ToString();

        // Try parsing as int (raw numeric value resolves to its label)
        string label = value.ToString();
        // Numeric strings are treated as raw values, so "2" maps to the label for 2. Non-numeric
        // text such as "Active" is returned unchanged.
        if (int.TryParse(label, out int parsed))
            return GetLabel(parsed) ?? label;

        // Value is already a label (string name) — return it
        return label;
    }
}


/// <summary>
/// Object/struct type definition with fields.
/// </summary>
public class ObjectTypeDefinition : DataTypeDefinition
{
    /// <summary>
    /// Fixed discriminator. Every instance of this class reports Object.
    /// </summary>
    public override DataTypeDefinitionKind Kind => DataTypeDefinitionKind.Object;

    /// <summary>
    /// The .NET source type for this definition, projected by publication type maps.
    /// Maps to Target.
    /// </summary>
    [JsonProperty("sourceType")]
    public string SourceType { get => Target; set => Target = value; }

    /// <summary>
    /// Dictionary of fields keyed by field name.
    /// </summary>
    public Dictionary<string, QUAVAZOParameter> Fields { get; set; }

    /// <summary>
    /// Agent instructions for generating content within this type.
    /// </summary>
    public AgentInstructions AgentInstructions { get; set; }

    /// <summary>
    /// Fields starts empty, while AgentInstructions stays null until it is assigned.
    /// </summary>
    public ObjectTypeDefinition()
    {
        Fields = new Dictionary<string, QUAVAZOParameter>();
    }
}
