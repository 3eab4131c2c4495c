namespace QUAVAZO.Common;

/// <summary>
/// Same header shape as QUAVAZOConfig but with a concrete QUAVAZOEntity definition and no custom converter
/// or element-type lookup.
/// </summary>
public class QUAVAZOConfigBase : IVSFConfigHeader
{
    // Represents the quavazoVersion key in the JSON, which dictates the framework's expected structure.
    public string quavazoVersion { get; set; } = null!;

    // Represents the type key in the JSON, which dictates the element's contract.
    public string Type { get; set; } = null!;

    // Holds the metadata information
    public Metadata Metadata { get; set; } = new();

    // Encapsulates all properties dependent on the specific element being defined.
    public QUAVAZOEntity Definition { get; set; } = null!;
}
