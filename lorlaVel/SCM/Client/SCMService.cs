using System.Net.Http;
using lorlaVel.Connectors;
using lorlaVel.SCM.Client.Logs;

namespace lorlaVel.SCM.Client
{
    /// <summary>
    /// The client of the SCM (service control manager) service at the given URL.
    /// </summary>
    public class SCMService
    {
        public SCMService(HttpClient httpClient, string serviceUrl)
        {
            LogsResource = new LogsResource(new RestClient(httpClient, serviceUrl));
        }

        public LogsResource LogsResource { get; }
    }
}
