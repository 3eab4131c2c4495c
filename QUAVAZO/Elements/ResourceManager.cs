namespace QUAVAZO.Elements;

/// <summary>
/// Represents a resource manager.
/// </summary>
public class ResourceManager : ManagerSubscription
{ }
