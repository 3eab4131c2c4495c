namespace QUAVAZO.Elements.Schema;

/// <summary>
/// Describes where a schema belongs and where it came from.
/// </summary>
public class QuavazoSchemaMetadata
{
    /// <summary>
    /// Logical domain grouping, e.g. "HealthCare", "Finance", "Universal".
    /// </summary>
    public string Domain { get; set; }

    public string Version { get; set; }

    public string Source { get; set; }
}
