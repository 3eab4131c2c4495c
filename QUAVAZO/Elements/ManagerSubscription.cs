using QUAVAZO.Common;

namespace QUAVAZO.Elements;

/// <summary>
/// Base class for element and resource managers that subscribe to event notifications.
/// </summary>
public abstract class ManagerSubscription : QUAVAZOElement
{

    /// <summary>
    /// Gets or sets the resource types this manager handles (filter).
    /// </summary>
    public SingleOrList ResourceTypes { get; set; }

    /// <summary>
    /// Gets or sets the element codes this manager handles (filter).
    /// </summary>
    public SingleOrList ElementCodes { get; set; }

    /// <summary>
    /// Gets or sets the entity types this manager handles (filter).
    /// </summary>
    public SingleOrList EntityTypes { get; set; }

    /// <summary>
    /// Gets or sets the apply endpoint configuration for submitting changes.
    /// </summary>
    public EndpointConfiguration ApplyEndpoint { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ManagerSubscription"/> class.
    /// </summary>
    public ManagerSubscription()
    {
        // ElementCodes is not initialized here and stays null unless set, unlike the other
        // filters.
        ResourceTypes = new SingleOrList();
        EntityTypes = new SingleOrList();
        // The apply endpoint always exists, so callers can read its settings without a null check.
        ApplyEndpoint = new EndpointConfiguration();
    }
}
