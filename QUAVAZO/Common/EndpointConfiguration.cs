/*
 * Describes where an endpoint lives, as an internal service type or an external URL, and how to
 * authenticate with it. A new configuration starts with an empty location and internal
 * authentication.
 */
using lorlaVel.Entities;
using lorlaVel.Extensions;
using QUAVAZO.DataDictionary;
using QUAVAZO.Security;


namespace QUAVAZO.Common
{
    public class EndpointLocation
    {
        public EndpointProtocol Protocol { get; set; }

        public string Url { get; set; }

        public ServiceType? ServiceType { get; set; }
        /// <summary>
        /// Internal and external are checked separately, so a location with both a service type and
        /// a URL counts as both.
        /// </summary>
        public bool IsInternal => ServiceType.HasValue;

        public bool IsExternal => Url.IsNotNullOrWhiteSpace();
    }

    public class EndpointConfiguration
    {
        public EndpointConfiguration()
        {
            Location = new EndpointLocation();
            
            Authentication = new AuthenticationConfig()
            {
                Method = AuthenticationType.Internal
            };
        }

        public EndpointLocation Location { get; set; }

        public AuthenticationConfig Authentication { get; set; }
    }
}
