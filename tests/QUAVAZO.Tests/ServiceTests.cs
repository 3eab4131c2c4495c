/*
 * Integration tests that start local services through StandIn, each fed a JSON data file, and call
 * them with the real clients. They cover reading authentication secrets and telling their type,
 * the JSON converter that picks an authentication config class from its method field, and fetching
 * an entity's fields over GraphQL. The fetched data is then read both by the DSL engine and by a
 * GraphQlEntityAdapter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QUAVAZO.DataDictionary;
using QUAVAZO.DSL.DataAdapters.GraphQLAdapter;
using QUAVAZO.Security;
using Tests;
using Xunit;

namespace QUAVAZO.Tests;

public class ServiceTests
{
    [Fact]
    public async Task Secrets_AreFetchedFromTheSecretsService()
    {
        // The using declaration disposes the service when the test ends, which kills its process.
        using var service = new StandIn("SecretsService", "secrets.json");
        using var http = new HttpClient();
        var client = new QUAVAZOSecretsClient(http, service.Url, "test-key");

        var warehouse = await client.GetAuthenticationSecretAsync(SecretsStoreType.Client, "warehouse");
        Assert.Equal("Server=db;Database=shop", warehouse.ConnectionString);
        Assert.Equal(AuthenticationType.ConnectionString, warehouse.GetAuthenticationType());
        // The authentication type is told per secret: the warehouse secret holds a connection
        // string and the mailer secret an API key.
        Assert.Equal(AuthenticationType.APIKey, (await client.GetAuthenticationSecretAsync(SecretsStoreType.Client, "mailer")).GetAuthenticationType());
        // An unknown name, and a known name requested from the System store, both give null rather
        // than an exception.
        Assert.Null(await client.GetAuthenticationSecretAsync(SecretsStoreType.Client, "unknown"));
        Assert.Null(await client.GetAuthenticationSecretAsync(SecretsStoreType.System, "warehouse"));

        // A client whose key the service rejects gets HttpRequestException, and malformed JSON
        // passed to LoadFromJson becomes a QUAVAZOException.
        var wrongKey = new QUAVAZOSecretsClient(http, service.Url, "other-key");
        await Assert.ThrowsAsync<HttpRequestException>(() => wrongKey.GetAuthenticationSecretAsync(SecretsStoreType.Client, "warehouse"));
        Assert.Throws<QUAVAZOException>(() => AuthenticationSecret.LoadFromJson("{ not json"));
    }

    [Fact]
    public void AuthenticationConfig_ReadsAndWritesJsonByMethod()
    {
        // The lowercase method value 'apikey' still selects ApiKeyAuthConfig, and the nested
        // secretsStore is read into the config.
        var connection = JsonConvert.DeserializeObject<QUAVAZO.Elements.Data.DataSourceConnection>(
            "{\"authentication\":{\"method\":\"apikey\",\"headerName\":\"X-Key\",\"secretsStore\":{\"storeType\":\"Client\",\"secretName\":\"mailer\"}}}",
            QUAVAZO.Common.QUAVAZOSettings.Json);
        var apiKey = Assert.IsType<ApiKeyAuthConfig>(connection.Authentication);
        Assert.Equal("X-Key", apiKey.HeaderName);
        Assert.Equal("mailer", apiKey.SecretsStore.SecretName);

        // Writing with the same settings emits the method as 'APIKey'. Writing the config through
        // the converter alone gives the PascalCase name HeaderName.
        var json = JObject.Parse(JsonConvert.SerializeObject(connection, QUAVAZO.Common.QUAVAZOSettings.Json));
        Assert.Equal("APIKey", (string)json["authentication"]["method"]);
        var registered = JObject.Parse(JsonConvert.SerializeObject(apiKey, new QUAVAZO.Converters.AuthenticationConfigConverter()));
        Assert.Equal("X-Key", (string)registered["HeaderName"]);
        // Without a method no class can be chosen, so reading throws; an explicit null leaves
        // Authentication null.
        Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<QUAVAZO.Elements.Data.DataSourceConnection>(
            "{\"authentication\":{\"headerName\":\"X\"}}", QUAVAZO.Common.QUAVAZOSettings.Json));
        Assert.Null(JsonConvert.DeserializeObject<QUAVAZO.Elements.Data.DataSourceConnection>("{\"authentication\":null}", QUAVAZO.Common.QUAVAZOSettings.Json).Authentication);
    }

    [Fact]
    public async Task GraphQl_FetchesAnEntityAndItsFields()
    {
        using var service = new StandIn("GraphQlService", "graphql.json");
        using var client = new SimpleGraphQlClient(service.Url + "/graphql");
        // FetchAsync later receives the definition, the fields to fetch and the identity
        // variables.
        var prefetcher = new GraphQlPrefetcher(client, new SampleSelectionProvider(), new SampleIdentityAccessor());
        var dictionary = new QUAVAZODataDictionary();
        dictionary.Fields["name"] = new FieldDefinition("name", lorlaVel.Entities.FieldType.String);
        dictionary.Fields["email"] = new FieldDefinition("email", lorlaVel.Entities.FieldType.String);
        // account is an entity-typed field, so its value comes back as a nested object, which the
        // test expects to hold only id.
        dictionary.Fields["account"] = new FieldDefinition("account", lorlaVel.Entities.FieldType.Entity, new EntityDefinition { Code = "account" });
        var customer = new EntityDefinition { Code = "customer", Name = "Customer" };
        customer.Fields["name"] = new FieldReference { Code = "name" };
        customer.Fields["email"] = new FieldReference { Code = "email" };
        customer.Fields["account"] = new FieldReference { Code = "account" };
        dictionary.ResolveFields(customer.Fields);

        // For id 7 the result is a JObject with exactly the three fields. For id "99", passed as a
        // dictionary, nothing is found and the result is null.
        var fetched = await prefetcher.FetchAsync(customer, customer.Fields.Values, new JObject { ["id"] = 7 });

        Assert.Equal(JObject.Parse("{\"name\":\"Ann\",\"email\":\"ann@example.com\",\"account\":{\"id\":\"a1\"}}"), fetched, JToken.EqualityComparer);
        Assert.Null(await prefetcher.FetchAsync(customer, customer.Fields.Values, new Dictionary<string, object> { ["id"] = "99" }));

        var engine = new QUAVAZO.DSL.Runtime.QuavazoDslEngine(templateResolver: null, spec: null);
        // The fetched JObject serves directly as an entity. It is read ignoring case, including
        // the nested account.id.
        Assert.True(engine.EvaluateBool("customer.NAME == 'ann' && customer.account.id == 'a1'", new QUAVAZO.DSL.QuavazoEvaluationContext().SetEntity("customer", fetched)));

        var adapter = new GraphQlEntityAdapter(new SampleSelectionProvider(), customer);
        // TryGetEntityAsync finds the entity under the key customer of the root object.
        // TryGetAsync then reads fields from it and reports Success false for a field the entity
        // lacks.
        var (found, entity) = await adapter.TryGetEntityAsync(new JObject { ["customer"] = fetched });
        Assert.True(found);
        var (hasEmail, email) = await adapter.TryGetAsync(entity, customer.Fields["email"]);
        Assert.True(hasEmail);
        Assert.Equal("ann@example.com", (string)(JToken)email);
        Assert.False((await adapter.TryGetAsync(entity, new FieldReference { Code = "phone" })).Success);
    }
}
