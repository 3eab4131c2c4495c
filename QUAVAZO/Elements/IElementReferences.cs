/*
 * Exposes an element's child references as a settable list.
 */
using System.Collections.Generic;
using QUAVAZO.Common;

namespace QUAVAZO.Elements;

public interface IElementReferences
{
    IList<ElementReference> Children { get; set; }
}
