/*
 * Defines the JSON records for one change to a resource: a snapshot holding the state before and
 * after an action, who performed it and when, and a nested origin describing where the change came
 * from.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QUAVAZO.Solutions
{
    // --- ResourceStateSnapshot

    public class ResourceStateSnapshot
    {
        [JsonProperty("resourceType")]
        public string ResourceType { get; set; }

        [JsonProperty("resourceId")]
        public string ResourceId { get; set; }

        [JsonProperty("clientId")]
        public string ClientId { get; set; }

        [JsonProperty("version")]
        public int Version { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }

        /// <summary>
        /// StateBefore and StateAfter are nullable JObjects, so either side may be absent from a
        /// snapshot, and their contents stay untyped JSON.
        /// </summary>
        [JsonProperty("stateBefore")]
        public JObject? StateBefore { get; set; }

        [JsonProperty("stateAfter")]
        public JObject? StateAfter { get; set; }

        [JsonProperty("origin")]
        public ResourceOrigin Origin { get; set; }

        [JsonProperty("performedBy")]
        public string PerformedBy { get; set; }

        [JsonProperty("performedAt")]
        public DateTime PerformedAt { get; set; }

        [JsonProperty("changeNote")]
        public string? ChangeNote { get; set; }
    }

    // --- ResourceOrigin

    public class ResourceOrigin
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Every origin field except Type is nullable, so an origin may carry only some of these
        /// identifiers.
        /// </summary>
        [JsonProperty("solutionId")]
        public string? SolutionId { get; set; }

        [JsonProperty("packId")]
        public string? PackId { get; set; }

        [JsonProperty("packVersion")]
        public string? PackVersion { get; set; }

        [JsonProperty("manifestId")]
        public string? ManifestId { get; set; }

        [JsonProperty("scopeType")]
        public string? ScopeType { get; set; }
    }
}
