// Stand-in for a GraphQL endpoint: answers POST /graphql {"query", "variables"} on 127.0.0.1 from a
// JSON data file holding, for each root field, its records, each with an "id". The query is parsed
// with GraphQL-Parser; each root field finds its record by its id argument and answers only the
// selected fields, nested objects with their own selections.
// Usage: GraphQlService <port> <data.json>
using System.Text.Json.Nodes;
using GraphQLParser;
using GraphQLParser.AST;

var data = JsonNode.Parse(File.ReadAllText(args[1]))!;
var app = WebApplication.Create();
app.Urls.Add($"http://127.0.0.1:{args[0]}");

app.MapPost("/graphql", async (HttpRequest request) =>
{
    var body = (await JsonNode.ParseAsync(request.Body))!;
    GraphQLDocument document;
    try
    {
        document = Parser.Parse((string)body["query"]!);
    }
    catch (GraphQLParser.Exceptions.GraphQLParserException ex)
    {
        return Results.Json(new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["message"] = ex.Message }) });
    }

    var variables = body["variables"] as JsonObject;
    var operation = document.Definitions.OfType<GraphQLOperationDefinition>().First();
    var result = new JsonObject();
    foreach (var field in operation.SelectionSet.Selections.OfType<GraphQLField>())
    {
        var id = field.Arguments?.ValueFor("id") switch
        {
            GraphQLVariable variable => variables?[variable.Name.StringValue]?.ToString(),
            GraphQLStringValue text => text.Value.ToString(),
            GraphQLIntValue number => number.Value.ToString(),
            _ => null
        };
        var record = (data[field.Name.StringValue] as JsonArray)?.FirstOrDefault(r => r?["id"]?.ToString() == id);
        result[field.Alias?.Name.StringValue ?? field.Name.StringValue] = Select(record, field.SelectionSet);
    }
    return Results.Json(new JsonObject { ["data"] = result });
});

app.Run();

// Copies the selected fields of a value; a list is answered item by item.
static JsonNode? Select(JsonNode? value, GraphQLSelectionSet? selectionSet)
{
    if (value is null || selectionSet is null)
        return value?.DeepClone();
    if (value is JsonArray list)
        return new JsonArray(list.Select(item => Select(item, selectionSet)).ToArray());

    var answer = new JsonObject();
    foreach (var field in selectionSet.Selections.OfType<GraphQLField>())
        answer[field.Alias?.Name.StringValue ?? field.Name.StringValue] = Select(value[field.Name.StringValue], field.SelectionSet);
    return answer;
}
