// Stand-in for the secrets service: answers GET /v1/secrets/{storeType}/{code} from a JSON data
// file on 127.0.0.1, for requests that carry the access key in the AccessKey header.
// Usage: SecretsService <port> <data.json>, the file being
//   { "accessKey": "...", "secrets": { "<storeType>": { "<code>": { ...secret... } } } }
using System.Text.Json.Nodes;

var data = JsonNode.Parse(File.ReadAllText(args[1]))!;
var app = WebApplication.Create();
app.Urls.Add($"http://127.0.0.1:{args[0]}");

app.MapGet("/v1/secrets/{storeType}/{code}", (HttpRequest request, string storeType, string code) =>
{
    if (request.Headers["AccessKey"] != (string?)data["accessKey"])
        return Results.Unauthorized();

    var secret = data["secrets"]?[storeType]?[code];
    return secret is null ? Results.NotFound() : Results.Content(secret.ToJsonString(), "application/json");
});

app.Run();
