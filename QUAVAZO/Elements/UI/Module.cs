/*
 * Describes a module element with access lists and a conditional editor. The constructor gives
 * empty CanView and CanEdit lists and a new ConditionalEditor, whose Editors list is still null.
 */
using System.Collections.Generic;

namespace QUAVAZO.Elements.UI
{
    public class Module : QUAVAZOElement
    {
        public ModuleType Type { get; set; }
        public string Version { get; set; }
        public bool Active { get; set; }
        public List<string> CanView { get; set; }
        public List<string> CanEdit { get; set; }
        public ConditionalEditor ConditionalEditor { get; set; }

        public Module()
        {
            CanView = new List<string>();
            CanEdit = new List<string>();
            ConditionalEditor = new ConditionalEditor();
        }
    }
}
