using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QUAVAZO.Solutions
{
    // --- Resource manifest blob payload

    /// <summary>
    /// Blob payload for resource manifests.
    /// Contains a flat dictionary of resource code → resource content.
    /// </summary>
    public class ResourceManifestBlobPayload
    {
        /// <summary>
        /// The JSON keys are fixed here and do not depend on serializer naming settings.
        /// </summary>
        [JsonProperty("manifestCode")]
        public string ManifestCode { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("gitCommit")]
        public string GitCommit { get; set; }

        /// <summary>
        /// Resource contents are kept as raw JObject, so their shape is not checked during
        /// deserialization.
        /// </summary>
        [JsonProperty("resources")]
        public Dictionary<string, JObject> Resources { get; set; } = new();
    }
}
