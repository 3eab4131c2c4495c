/*
 * Builds a navigation tree: each NavItem nests further items in Items, starting with an empty list
 * and an empty label, and Navigation holds the top-level items with an empty Component by default.
 */
using System.Collections.Generic;

namespace QUAVAZO.Elements.UI
{
    public class NavItem
    {
        public string Icon { get; set; }
        public string Label { get; set; } = "";
        public string Route { get; set; }
        public string ElementCode { get; set; }
        public List<NavItem> Items { get; set; }

        public NavItem()
        {
            Items = new List<NavItem>();
        }
    }

    public class Navigation : QUAVAZOElement
    {
        public string Component { get; set; } = "";
        public List<NavItem> Items { get; set; }

        public Navigation()
        {
            Items = new List<NavItem>();
        }
    }
}
