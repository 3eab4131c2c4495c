/*
 * Tenant installation outcome, which Newtonsoft serializes as the enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace QUAVAZO.Solutions;

[JsonConverter(typeof(StringEnumConverter))]
public enum TenantInstallationStatus
{
    Installed,
    Failed,
    RolledBack,
    Removed
}
