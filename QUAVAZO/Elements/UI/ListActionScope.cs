namespace QUAVAZO.Elements.UI;

/// <summary>
/// Toolbar is the default value.
/// </summary>
public enum ListActionScope
{
    Toolbar, // For non-row-specific actions
    Row // For row-specific actions
}
