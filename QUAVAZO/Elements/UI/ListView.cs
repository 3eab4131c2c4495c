/*
 * Describes a list view element with its types, route, icon, actions and editors. The constructor
 * starts the inherited Fields, Actions and Editors empty; Component defaults to an empty string,
 * while Route and Icon stay null.
 */
using System.Collections.Generic;
using QUAVAZO.DataDictionary;

namespace QUAVAZO.Elements.UI
{
    public class ListView : QUAVAZOElement
    {
        public string ResourceType { get; set; }
        public string Route { get; set; }
        public string Component { get; set; } = "";
        public string Icon { get; set; }
        public string EntityType { get; set; }
        public List<ListViewAction> Actions { get; set; }

        public List<ElementReference> Editors { get; set; }

        public ListView()
        {
            Fields = new Dictionary<string, FieldReference>();
            Actions = new List<ListViewAction>();
            Editors = new List<ElementReference>();
        }
    }
}
