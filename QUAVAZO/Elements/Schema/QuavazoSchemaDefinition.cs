using Newtonsoft.Json.Schema;

namespace QUAVAZO.Elements.Schema;

/// <summary>
/// A schema together with the framework version, category and element type it targets.
/// </summary>
public class QuavazoSchemaDefinition
{
    /// <summary>
    /// The VisualSF framework version this schema targets.
    /// e.g. "1.0"
    /// </summary>
    public string QuavazoVersion { get; set; }

    /// <summary>
    /// Broad category of the solution element.
    /// Universal: "Data" | "View" | "Agent"
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    /// The specific element type within the category.
    /// Universal examples: "SqlDataSource" | "Layout" | "HandlebarsHtml5View" | "TextAgent"
    /// Client-specific examples: "LLMAgent" | "ACSAgent"
    /// </summary>
    public string ElementType { get; set; }

    /// <summary>
    /// Domain, version and source information for the schema.
    /// </summary>
    public QuavazoSchemaMetadata Metadata { get; set; }

    public JSchema Schema { get; set; }
}
