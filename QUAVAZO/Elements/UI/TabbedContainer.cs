/*
 * Groups child element references for an entity type; Children starts empty, but Component has no
 * default and stays null unless set.
 */
using System.Collections.Generic;

namespace QUAVAZO.Elements.UI
{
    public class TabbedContainer : QUAVAZOElement, IElementReferences
    {
        public string EntityType { get; set; }
        public string Component { get; set; }
        public IList<ElementReference> Children { get; set; }

        public TabbedContainer()
        {
            Children = new List<ElementReference>();
        }
    }
}
