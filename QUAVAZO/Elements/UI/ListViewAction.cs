/*
 * Element reference with an optional icon and scope, defaulting to Toolbar.
 */
using QUAVAZO.Common;

namespace QUAVAZO.Elements.UI;

public class ListViewAction : ElementReference
{
    public string? Icon { get; set; }
    public ListActionScope Scope { get; set; } = ListActionScope.Toolbar;
}
