/*
 * Where secrets are kept: Client, System or Custom.
 */
namespace QUAVAZO.Security;

public enum SecretsStoreType
{
    Client,
    System,
    Custom
}
