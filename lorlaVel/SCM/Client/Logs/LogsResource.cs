using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using lorlaVel.Connectors;

namespace lorlaVel.SCM.Client.Logs
{
    /// <summary>
    /// The log files of the SCM service.
    /// </summary>
    public class LogsResource
    {
        private readonly RestClient _client;

        public LogsResource(RestClient client)
        {
            _client = client;
        }

        /// <summary>
        /// The files the service knows among the asked UIDs, each with its access URL.
        /// </summary>
        public async Task<List<LogFileInfo>> GetLogFilesByUidsAsync(GetLogFilesCommand command)
        {
            var request = new RestRequest("v1/logs/files?uids=" + string.Join(",", command.LogFileUids.Select(uid => uid.ToString())));
            return await _client.GetAsync<List<LogFileInfo>>(request, null, null).ConfigureAwait(false) ?? new List<LogFileInfo>();
        }
    }
}
