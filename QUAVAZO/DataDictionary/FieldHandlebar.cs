namespace QUAVAZO.DataDictionary;

/// <summary>
/// Represents the handlebar template for a specific entity field.
/// </summary>
public class FieldHandlebar
{
    /// <summary>
    /// Gets or sets the code of the field this handlebar applies to.
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// Gets or sets the handlebar template for this field.
    /// Example: "Title -> Name"
    /// </summary>
    public string Handlebar { get; set; }

    /// <summary>
    /// Gets how the field is accessed within entity line formatting.
    /// </summary>
    public HandlebarFieldKind FieldKind { get; set; }

}

/// <summary>
/// Represents all handlebar templates for an entity and its fields.
/// </summary>
public class EntityHandlebar
{
    /// <summary>
    /// Gets or sets the entity type code.
    /// </summary>
    public string EntityCode { get; set; }

    /// <summary>
    /// Gets or sets the entity-level handlebar template from the data dictionary.
    /// </summary>
    public string Handlebar { get; set; }

    /// <summary>
    /// Gets or sets the list of field handlebar templates.
    /// Each field has a handlebar that shows how it should be displayed.
    /// </summary>
    public IList<FieldHandlebar> FieldHandlebars { get; set; }

    /// <summary>
    /// Starts with an empty template list so callers can append to it directly.
    /// </summary>
    public EntityHandlebar()
    {
        FieldHandlebars = new List<FieldHandlebar>();
    }
}
