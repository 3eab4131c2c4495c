using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace QUAVAZO.Solutions
{
    /// <summary>
    /// Represents a solution blob containing all materialized configuration
    /// for a solution or pack scope. This is the atomic unit distributed across
    /// sel-roots (fully materialized) and sel-leafs (selectively materialized).
    /// One blob per solution, or one blob per pack (pack blob contains extends
    /// pointers to constituents).
    /// </summary>
    public class SolutionBlobPayload
    {
        /// <summary>
        /// Blob identity; sel-roots and sel-leafs receive one blob per solution or pack, so this
        /// value names the whole unit.
        /// </summary>
        [JsonProperty("solutionId")]
        public string SolutionId { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Optional parent solution identifier; left null when the blob has no parent.
        /// </summary>
        [JsonProperty("parentSolutionId")]
        public string ParentSolutionId { get; set; }

        [JsonProperty("publisherId")]
        public string PublisherId { get; set; }

        /// <summary>
        /// Version is held as a plain string; no ordering or range check is applied in this model.
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("gitCommit")]
        public string GitCommit { get; set; }

        /// <summary>
        /// Defaults to Active, so a blob whose JSON omits "status" deserializes as Active rather
        /// than as the enum's zero value.
        /// </summary>
        [JsonProperty("status")]
        public SolutionStatus Status { get; set; } = SolutionStatus.Active;

        /// <summary>
        /// Solution IDs that this solution depends on, as declared in solutionDependencies.
        /// </summary>
        [JsonProperty("dependencies")]
        public List<string> Dependencies { get; set; } = new List<string>();

        /// <summary>
        /// Element and data sections keyed by element code.
        /// Views, Workflows, Sequences etc stored in the element section.
        /// Enumerations, Constants, UserTypes stored in the dataDictionary section.
        /// </summary>
        [JsonProperty("sections")]
        public Dictionary<string, SolutionContentSection> Sections { get; set; } = new Dictionary<string, SolutionContentSection>();

        /// <summary>
        /// Resource declarations for the bootstrapper to read and enforce.
        /// </summary>
        [JsonProperty("resources")]
        public List<ResourceDeclaration> Resources { get; set; } = new List<ResourceDeclaration>();

        /// <summary>
        /// Install commands captured at compile/publish time for bootstrap replay.
        /// Each entry is a serialized command JObject with $type for runtime deserialisation.
        /// </summary>
        [JsonProperty("installCommands")]
        public List<JObject> InstallCommands { get; set; } = new List<JObject>();

        /// <summary>
        /// Upgrade commands organised by source version.
        /// </summary>
        [JsonProperty("upgradeCommands")]
        public List<UpgradeCommandMapping> UpgradeCommands { get; set; } = new List<UpgradeCommandMapping>();

        /// <summary>
        /// Rollback commands captured at compile/publish time.
        /// </summary>
        [JsonProperty("rollbackCommands")]
        public List<JObject> RollbackCommands { get; set; } = new List<JObject>();

        /// <summary>
        /// Remove commands captured at compile/publish time.
        /// </summary>
        [JsonProperty("removeCommands")]
        public List<JObject> RemoveCommands { get; set; } = new List<JObject>();

        /// <summary>
        /// Validate commands captured at compile/publish time.
        /// </summary>
        [JsonProperty("validateCommands")]
        public List<JObject> ValidateCommands { get; set; } = new List<JObject>();
    }

    /// <summary>
    /// Upgrade command mapping from a source version to target version.
    /// </summary>
    public class UpgradeCommandMapping
    {
        /// <summary>
        /// Source version this mapping applies from; matched against an installed version as a
        /// string when picking upgrade commands.
        /// </summary>
        [JsonProperty("from")]
        public string From { get; set; }

        /// <summary>
        /// Each command is kept as a raw JObject carrying $type, so the concrete command class is
        /// resolved only when the blob is replayed.
        /// </summary>
        [JsonProperty("commands")]
        public List<JObject> Commands { get; set; } = new List<JObject>();
    }

    /// <summary>
    /// Represents a content section in a solution blob, either elements or dataDictionary.
    /// </summary>
    public class SolutionContentSection
    {
        /// <summary>
        /// Keyed by element code; holds views, workflows, sequences and similar elements.
        /// </summary>
        [JsonProperty("elements")]
        public Dictionary<string, JObject> Elements { get; set; } = new Dictionary<string, JObject>();

        /// <summary>
        /// Keyed by code; holds enumerations, constants and user types.
        /// </summary>
        [JsonProperty("dataDictionary")]
        public Dictionary<string, JObject> DataDictionary { get; set; } = new Dictionary<string, JObject>();
    }

    /// <summary>
    /// Represents a resource declaration in the solution blob.
    /// </summary>
    public class ResourceDeclaration
    {
        [JsonProperty("resourceType")]
        public string ResourceType { get; set; }

        [JsonProperty("resourceId")]
        public string ResourceId { get; set; }

        [JsonProperty("targetSolution")]
        public string TargetSolution { get; set; }

        /// <summary>
        /// Free-form per-resource settings; the shape depends on ResourceType and is not validated
        /// here.
        /// </summary>
        [JsonProperty("config")]
        public JObject Config { get; set; }
    }

    /// <summary>
    /// Represents a named solution definition from the registry.
    /// </summary>
    public class SolutionDefinition
    {
        /// <summary>
        /// Registry definitions carry no JsonProperty attributes, so serialized names follow the
        /// serializer settings in use.
        /// </summary>
        public string SolutionId { get; set; }
        public string Version { get; set; }
        public List<string> Dependencies { get; set; } = new List<string>();
        /// <summary>
        /// Optional dependencies are kept apart from Dependencies so a missing optional solution
        /// need not block resolution.
        /// </summary>
        public List<string> OptionalDependencies { get; set; } = new List<string>();
    }

    /// <summary>
    /// Represents a pack definition that maps to a curated SolutionPackBlobPayload.
    /// </summary>
    public class SolutionPackDefinition
    {
        [JsonProperty("packId")]
        public string PackId { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("publisherId")]
        public string PublisherId { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Optional scope identifier used by generalized distro/development packs.
        /// When ScopeType equals Distro, this should be the distroId.
        /// </summary>
        public PackScopeType ScopeType { get; set; }

        /// <summary>
        /// Only meaningful together with ScopeType; for a Distro scope this holds the distroId.
        /// </summary>
        public string ScopeId { get; set; }

        [JsonProperty("status")]
        public SolutionStatus Status { get; set; } = SolutionStatus.Active;

        /// <summary>
        /// Version-range requirements on constituent solutions.
        /// </summary>
        public PackRequirements Requires { get; set; } = new PackRequirements();

        /// <summary>
        /// The concrete solution IDs that compose this pack.
        /// </summary>
        [JsonProperty("constituentSolutions")]
        public List<PackConstituentSolution> ConstituentSolutions { get; set; } = new List<PackConstituentSolution>();
    }

    /// <summary>
    /// Represents a constituent solution within a pack.
    /// </summary>
    public class PackConstituentSolution
    {
        [JsonProperty("solutionId")]
        public string SolutionId { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// Represents pack requirements for version-range validation.
    /// </summary>
    public class PackRequirements
    {
        /// <summary>
        /// Each entry is a version-range requirement string on a constituent solution, checked
        /// against pack versions.
        /// </summary>
        public List<string> Solutions { get; set; } = new List<string>();
    }
}
