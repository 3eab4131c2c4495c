namespace QUAVAZO.Elements;

/// <summary>
/// Represents an element manager.
/// </summary>
public class ElementManager : ManagerSubscription
{
}
