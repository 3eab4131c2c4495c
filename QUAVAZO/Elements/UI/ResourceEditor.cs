/*
 * Describes an editor for one resource type, listing editable elements by string; ResourceType and
 * Component default to empty strings and the list starts empty.
 */
using System.Collections.Generic;
using QUAVAZO.DataDictionary;

namespace QUAVAZO.Elements.UI
{
    public class ResourceEditor : QUAVAZOElement
    {
        public string ResourceType { get; set; } = "";
        public string Component { get; set; } = "";
        public string Label { get; set; }
        public string HelpText { get; set; }
        public List<string> EditableElements { get; set; }

        public ResourceEditor()
        {
            EditableElements = new List<string>();
        }
    }
}
