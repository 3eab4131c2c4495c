/*
 * Authentication settings: the base class holds the method and a secrets-store reference, and the
 * API-key and OAuth2 subclasses add a header name or a token URL with scopes, plus the secret name
 * holding the key.
 */
using System.Collections.Generic;

namespace QUAVAZO.Security
{
    public class AuthenticationConfig
    {
        public AuthenticationType Method { get; set; }
        public SecretsStoreReference SecretsStore { get; set; }
    }

    public class ApiKeyAuthConfig : AuthenticationConfig
    {
        public string HeaderName { get; set; }
        public string AuthKeySecretName { get; set; }
    }

    public class OAuth2AuthConfig : AuthenticationConfig
    {
        public string TokenUrl { get; set; }
        public string AuthKeySecretName { get; set; }
        public List<string> Scopes { get; set; } = new List<string>();
    }
}
