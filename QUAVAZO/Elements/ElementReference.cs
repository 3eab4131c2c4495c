using QUAVAZO.Common;

using QUAVAZOParameters = System.Collections.Generic.ICollection<QUAVAZO.Common.QUAVAZOParameterValue>;

namespace QUAVAZO.Elements;

/// <summary>
/// Represents a reference to an element with all its parameter values resolved.
/// </summary>
public class ElementReference
{
    /// <summary>
    /// Gets or sets the unique identifier for this element instance.
    /// </summary>
    public string Key { get; set; }
    /// <summary>
    /// Gets or sets the display name for this element instance.
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// Gets or sets the optional label for this element instance.
    /// </summary>
    public string Label { get; set; }
    /// <summary>
    /// Gets or sets the type of the element referenced.
    /// </summary>
    public string ElementType { get; set; }
    /// <summary>
    /// Gets or sets the code referencing the element definition.
    /// </summary>
    public string ElementCode { get; set; }
    /// <summary>
    /// Gets or sets the resolved parameter values for this element instance.
    /// </summary>
    public QUAVAZOParameters Parameters { get; set; }
}
