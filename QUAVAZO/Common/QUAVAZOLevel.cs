/*
 * Enumerates four scopes: Global, Vertical, Client and Schemas.
 */
namespace QUAVAZO.Common;

public enum QUAVAZOLevel
{
    Global,
    Vertical,
    Client,
    Schemas
}
