/*
 * An element bound to an entity type, with a component code and a field map that the constructor
 * starts empty.
 */
using System.Collections.Generic;
using QUAVAZO.Common;
using QUAVAZO.DataDictionary;
using QUAVAZO.Security;

namespace QUAVAZO.Elements.UI;

public class EntityEditor : QUAVAZOElement, IEntityFieldReference
{
    public string EntityType { get; set; }
    public string Component { get; set; }
    
    public EntityEditor()
    {
        Fields = new Dictionary<string, FieldReference>();
    }
}
