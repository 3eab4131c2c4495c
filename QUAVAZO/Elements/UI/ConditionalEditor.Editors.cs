/*
 * Adds a condition string and editor references; Editors is never initialised here, so it starts
 * null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using QUAVAZO.DataDictionary;

namespace QUAVAZO.Elements.UI
{
    public partial class ConditionalEditor
    {
        public string Condition { get; set; }
        public List<ElementReference> Editors { get; set; }
    }
}
