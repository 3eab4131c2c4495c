namespace QUAVAZO.DataDictionary;

/// <summary>
/// Input is the default value, and QUAVAZOParameter uses it as its default.
/// </summary>
public enum FieldUsage
{
    Input,
    Display,
    Output,
    Hidden,
    Metadata,
}
