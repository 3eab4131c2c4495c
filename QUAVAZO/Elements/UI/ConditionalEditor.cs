using System.Collections.Generic;

namespace QUAVAZO.Elements.UI;

/// <summary>
/// Chooses an editor from the value of ConditionField; DefaultEditor covers unmatched values.
/// </summary>
public partial class ConditionalEditor
{
    /// <summary>
    /// True if the editor should change based on some state of an operational resource.
    /// </summary>
    public bool Conditional { get; set; }
    /// <summary>
    /// Field Code for the field to use for conditional logic to determine the editor
    /// </summary>
    public string? ConditionField { get; set; }
    /// <summary>
    /// Each condition maps a field value to an editor code.
    /// </summary>
    public List<EditorCondition> Conditions { get; set; }
    public string? DefaultEditor { get; set; }

    public ConditionalEditor()
    {
        Conditions = new List<EditorCondition>();
    }
}

/// <summary>
/// One value-to-editor mapping.
/// </summary>
public class EditorCondition
{
    public string Value { get; set; }
    public string EditorCode { get; set; }
}
