/*
 * Describes a page element reached by route, with child element references that start as an empty
 * list; Route and Component default to empty strings.
 */
using System.Collections.Generic;

namespace QUAVAZO.Elements.UI
{
    public class Page : QUAVAZOElement, IElementReferences
    {
        public string Route { get; set; } = "";

        public string Component { get; set; } = "";

        public string Icon { get; set; }

        public IList<ElementReference> Children { get; set; }

        public Page()
        {
            Children = new List<ElementReference>();
        }
    }
}
