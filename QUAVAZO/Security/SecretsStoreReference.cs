/*
 * Identifies a secret by store type, custom store URL and secret name.
 */
namespace QUAVAZO.Security
{
    public class SecretsStoreReference
    {
        public SecretsStoreType StoreType { get; set; }
        public string CustomStoreUrl { get; set; }
    	public string SecretName { get; set; }
    }
}
