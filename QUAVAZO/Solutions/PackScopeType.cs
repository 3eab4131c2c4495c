/*
 * Pack scope, which System.Text.Json writes as a name through its string enum converter.
 */
using System.Text.Json.Serialization;

namespace QUAVAZO.Solutions;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PackScopeType
{
    Global,
    Partner,
    Client
}
