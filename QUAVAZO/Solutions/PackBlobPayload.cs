/*
 * Defines the JSON shape of a pack payload, mapping each camelCase key onto a property through
 * Newtonsoft.Json attributes.
 */
using Newtonsoft.Json;

namespace QUAVAZO.Solutions
{
    // --- Pack blob payload

    public class PackBlobPayload
    {
        [JsonProperty("packId")]
        public string PackId { get; set; }

        [JsonProperty("scopeType")]
        public string ScopeType { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("gitCommit")]
        public string GitCommit { get; set; }

        /// <summary>
        /// Requires, contributions and resources start as empty instances, so a payload missing
        /// those keys still deserializes to non-null members.
        /// </summary>
        [JsonProperty("requires")]
        public PackRequirements Requires { get; set; } = new();

        [JsonProperty("contributions")]
        public Dictionary<string, SolutionContentSection> Contributions { get; set; } = new();

        [JsonProperty("resources")]
        public List<ResourceDeclaration> Resources { get; set; } = new();
    }
}
