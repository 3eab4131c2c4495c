/*
 * Authentication schemes: none, internal, basic, connection string, API key or OAuth2.
 */
namespace QUAVAZO.Security;

public enum AuthenticationType
{
    None,
    Internal,
    Basic,
    ConnectionString,
    APIKey,
    OAuth2
}
