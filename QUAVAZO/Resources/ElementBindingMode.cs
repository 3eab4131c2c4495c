/*
 * Two modes for binding to an element: Linked or Detached.
 */
namespace QUAVAZO.Resources;

public enum ElementBindingMode
{
    Linked,
    Detached
}
