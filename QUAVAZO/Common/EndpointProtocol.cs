/*
 * Lists three endpoint protocols: REST, GraphQL or Platform.
 */
namespace QUAVAZO.Common;

public enum EndpointProtocol
{
    REST,
    GraphQL,
    Platform
}
