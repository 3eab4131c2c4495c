namespace QUAVAZO.DataDictionary;

/// <summary>
/// Property is the default value; Computed has no path example.
/// </summary>
public enum FieldSource
{
    Property, // e.g., Order.customer.name
    DictionaryKey, // e.g., Order.items["SKU-123"] - for keyed collections
    Collection, // e.g., Order.items[] - returns array of values
    Entity, // e.g., Order.customer -> Customer entity
    Computed
}
