namespace QUAVAZO.DataDictionary;

/// <summary>
/// Represents a named enum value with integer reference and display label.
/// </summary>
public class EnumValueDefinition
{
    /// <summary>
    /// Integer reference value.
    /// </summary>
    public int Value { get; set; }

    /// <summary>
    /// Display label for this value.
    /// </summary>
    public string Label { get; set; }

    /// <summary>
    /// Optional description for AI context.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Parameterless constructor used when values are created by deserialisation.
    /// </summary>
    public EnumValueDefinition() { }

    /// <summary>
    /// Convenience constructor. Description is left null.
    /// </summary>
    public EnumValueDefinition(int value, string label)
    {
        Value = value;
        Label = label;
    }
}
