namespace lorlaVel.Entities
{
    /// <summary>
    ///  An Application Service is a service that preforms a certain role in the system.  i.e.,  Engine or Management pane
    ///  These services are generally uploaded and loaded into a storefront.  (If the the store that the lorlaVel multiplexer can run in, then this represents a function of that system)
    /// </summary>
    public class ServiceProviderType : lorlaVelReferenceEntity
    {
        public string Name { get; set; }
    }
}
