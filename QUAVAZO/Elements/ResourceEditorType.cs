namespace QUAVAZO.Elements;

/// <summary>
/// The top-level UX widget of a resource editor.
/// </summary>
public enum ResourceEditorType
{
    Standard,
    Conditional
}
