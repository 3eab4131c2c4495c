using System.Collections.Generic;

namespace QUAVAZO.Elements.UI;

/// <summary>
/// A list of card references; Component is an empty string, not null, when unset.
/// </summary>
public class CardList : QUAVAZOElement
{
    /// <summary>
    /// The list of card child elements.  Each child corresponds to a
    /// QUAVAZOComponent with dataCategory "Card".
    /// </summary>
    public List<CardReference> Children { get; set; }
    public string Component { get; set; } = "";
    public CardList()
    {
        Children = new List<CardReference>();
    }
}
