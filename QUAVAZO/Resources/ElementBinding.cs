/*
 * Records the bound element's code and version, the binding mode (Linked unless set) and an
 * optional bind time.
 */
using System;

namespace QUAVAZO.Resources
{
    public class ElementBinding
    {
        public string ElementCode { get; set; }
        public string ElementVersion { get; set; }
        public ElementBindingMode BindingMode { get; set; } = ElementBindingMode.Linked;
        public DateTimeOffset? BoundAt { get; set; }
    }
}
