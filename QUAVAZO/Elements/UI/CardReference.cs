/*
 * An element reference adding an optional description, icon and category.
 */
namespace QUAVAZO.Elements.UI;

public class CardReference : ElementReference
{
    public string? Description { get; set; }
    public string? Icon { get; set; }
    public string? Category { get; set; }
}
