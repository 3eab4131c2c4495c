namespace QUAVAZO.Common;

/// <summary>
/// Shared by QUAVAZOConfig and QUAVAZOConfigBase so header fields are handled the same way for both.
/// </summary>
public interface IVSFConfigHeader
{
    string quavazoVersion { get; set; }
    string Type { get; set; }
    Metadata Metadata { get; set; }
}
