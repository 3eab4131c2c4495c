/*
 * Tests QUAVAZO configuration handling against YAML files in the test output's data folder.
 * ParseAll reads solution.yaml and splits it into documents. Solution folds every data-dictionary
 * document into one ResolvedSolution dictionary and groups elements by config type without
 * resolving them, so tests that need derivation call ResolveSolution themselves. The tests cover
 * parsing and summaries, header and YAML errors, JSON round trips, derivation and lookups, DSL
 * validation, parameter resolution and merging, schema generation and version parsing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QUAVAZO.Common;
using QUAVAZO.DataDictionary;
using QUAVAZO.DSL;
using QUAVAZO.DSL.Runtime;
using QUAVAZO.Elements;
using QUAVAZO.Elements.Data;
using QUAVAZO.Elements.Schema;
using QUAVAZO.Resources;
using QUAVAZO.Solutions;
using QUAVAZO.Validation;
using Xunit;

namespace QUAVAZO.Tests;

public class ConfigTests
{
    /// <summary>
    /// Data files are looked up beside the test assembly, so they must be copied to the output
    /// folder.
    /// </summary>
    private static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "data", name);

    private static List<ParsedYamlDocument> ParseAll() =>
        QUAVAZOFileManager.ParseYamlDocuments(QUAVAZOFileManager.ReadAndValidateQUAVAZOFile(DataFile("solution.yaml")));

    /// <summary>
    /// Builds a fresh, unresolved solution on each call, so a test that changes an element cannot
    /// affect another test.
    /// </summary>
    private static ResolvedSolution Solution()
    {
        var solution = new ResolvedSolution();
        var dictionary = solution.DataDictionary;
        foreach (var doc in ParseAll())
        {
            switch (doc.Config.Definition)
            {
                case QUAVAZODataDictionary part:
                    // Indexer assignment rather than Add means a key repeated in a later document
                    // replaces the earlier entry instead of throwing.
                    foreach (var e in part.EnumTypes) dictionary.EnumTypes[e.Key] = e.Value;
                    foreach (var f in part.Fields) dictionary.Fields[f.Key] = f.Value;
                    foreach (var e in part.Entities) dictionary.Entities[e.Key] = e.Value;
                    foreach (var v in part.SystemVariables) dictionary.SystemVariables[v.Key] = v.Value;
                    break;
                case QUAVAZOElement element:
                    // The list for a config type is created when its first element arrives.
                    if (!solution.Elements.TryGetValue(doc.Config.Type, out var list))
                        solution.Elements[doc.Config.Type] = list = new List<QUAVAZOElement>();
                    list.Add(element);
                    break;
            }
        }
        return solution;
    }

    [Fact]
    public void FileManager_ReadsEveryDocumentKindFollowingTheManifest()
    {
        var docs = ParseAll();
        var definitions = docs.Select(d => d.Config.Definition).ToList();

        // The indices used below follow document order in the data files: the manifest comes
        // first, and positions 8, 11 and 12 hold a data source, a resource and a schema
        // definition.
        Assert.IsType<SolutionManifest>(definitions[0]);
        Assert.Equal("1.2", ((SolutionManifest)definitions[0]).Solution.Version);
        var dictionaries = definitions.OfType<QUAVAZODataDictionary>().ToList();
        // Seven dictionary documents, each checked for the kind of entry it holds.
        Assert.Equal(7, dictionaries.Count);
        // GetLabel(3) maps value 3 of OrderStatus to its label.
        Assert.Equal("Closed", dictionaries[0].EnumTypes["OrderStatus"].GetLabel(3));
        Assert.Equal("City", dictionaries[1].ObjectTypes["Address"].Fields["city"].Code);
        Assert.Equal("Today", dictionaries[2].SystemVariables["Today"].Code);
        Assert.Equal(lorlaVel.Entities.FieldType.Decimal, dictionaries[3].Fields["Total"].Type);
        Assert.Equal("DISCOUNT", dictionaries[4].Functions["discount"].Code);
        Assert.Equal("Total", dictionaries[5].Entities["Order"].Fields["Total"].Code);
        Assert.True(dictionaries[6].ResourceTypes.ContainsKey("Report"));
        var source = Assert.IsType<DataSource>(definitions[8]);
        // Handlebar references stay verbatim in element properties; nothing is rendered at parse
        // time.
        Assert.Equal("Top {{Limit}} in {{Region}}", source["title"]);
        Assert.Equal("https://books.example/item#details", source["homePage"]);
        // The template keeps its trailing newline, as the test expects.
        Assert.Equal("<ul>{{#each books}}<li>{{title}}</li>{{/each}}</ul>\n", source["template"]);
        var resource = Assert.IsType<QUAVAZOResource>(definitions[11]);
        Assert.Equal("orderSource", resource.ElementCode);
        Assert.Equal("North", resource.Parameters.Single(p => p.Code == "Region").Value);
        Assert.Equal("report.schema.json", Assert.IsType<SchemaDefinition>(definitions[12]).SchemaFile);
        // The source label joins the document type and the element code.
        Assert.Equal("DataSource: baseSource", docs[8].SourceLabel);

        // Each manifest kind keeps its file list under its own key, manifest or schemaManifest,
        // and the two documents are split at the --- separator.
        var manifests = QUAVAZOFileManager.ParseYamlDocuments(
            "quavazoVersion: '1.0'\ntype: ResourceManifest\nmanifest:\n  files: [a.yaml]\n---\nquavazoVersion: '1.0'\ntype: SchemaManifest\nschemaManifest:\n  files: [b.yaml]");
        Assert.Equal("a.yaml", Assert.IsType<ResourceManifest>(manifests[0].Config.Definition).Files[0]);
        Assert.Equal("b.yaml", Assert.IsType<SchemaManifest>(manifests[1].Config.Definition).Files[0]);

        // Two files joined by a document separator are summarised together; the expected counts
        // depend on the contents of those files.
        var summary = QUAVAZOFileManager.GetDocumentSummary(File.ReadAllText(DataFile("elements/sources.yaml")) + "\n---\n" + File.ReadAllText(DataFile("dictionary.yaml")));
        Assert.Equal(3, summary.Elements);
        Assert.Equal(0, summary.Errors);
        Assert.Equal(1, summary.Resources);
        Assert.Equal(7, summary.DataDictionary);
        Assert.Equal(1, summary.DDEnumTypes);
        Assert.Equal(1, summary.Other);
    }

    [Fact]
    public void FileManager_ReportsHeaderAndYamlErrors()
    {
        var response = new ValidationResponse();
        // A header with only version 2.0 gives two errors in this order: an invalid value, then a
        // missing required field.
        QUAVAZOFileManager.ValidateConfigHeader(new QUAVAZOConfig { quavazoVersion = "2.0" }, response);
        Assert.Equal(new[] { ValidationErrorCode.InvalidFieldValue, ValidationErrorCode.MissingRequiredField }, response.Errors.Select(e => e.Code));

        // An unclosed flow sequence makes the YAML invalid; the message must name the given file
        // label and line and mark the failing text with ">> ".
        var error = Assert.Throws<QUAVAZOException>(() => QUAVAZOFileManager.ParseYamlDocuments("type: DataSource\nelement:\n  code: [a\n  name: b", "bad.yaml"));
        Assert.Contains("in 'bad.yaml' at line", error.Message);
        Assert.Contains(">> ", error.Message);
        Assert.Throws<FileNotFoundException>(() => QUAVAZOFileManager.ReadAndValidateQUAVAZOFile(DataFile("missing.yaml")));
        // Text that is not a mapping still yields one document, with a null Config, rather than an
        // exception.
        Assert.Null(Assert.Single(QUAVAZOFileManager.ParseYamlDocuments("just text")).Config);
    }

    [Fact]
    public void Config_WritesBackThroughJsonConvert()
    {
        foreach (var doc in ParseAll())
        {
            // Each parsed config must survive serialising and deserialising with the same
            // settings: same definition type and identical JSON again.
            var json = JsonConvert.SerializeObject(doc.Config, QUAVAZOSettings.Json);
            var read = JsonConvert.DeserializeObject<QUAVAZOConfig>(json, QUAVAZOSettings.Json);
            // The JSON is the failure message, so a broken document shows its text.
            Assert.True(read.Definition != null, json);
            Assert.Equal(doc.Config.Definition.GetType(), read.Definition.GetType());
            Assert.Equal(JsonConvert.SerializeObject(doc.Config.Definition, QUAVAZOSettings.Json), JsonConvert.SerializeObject(read.Definition, QUAVAZOSettings.Json));
        }

        // A ListView holding an element reference checks that nested parameter values come back
        // through the typed config.
        var view = new QUAVAZO.Elements.UI.ListView { Code = "books" };
        view.Editors.Add(new ElementReference { ElementCode = "bookEditor", Parameters = new List<QUAVAZOParameterValue> { new() { Code = "Shelf", Value = "A3" } } });
        var viewJson = JsonConvert.SerializeObject(new QUAVAZOConfig { quavazoVersion = "1.0", Type = "ListView", Definition = view }, QUAVAZOSettings.Json);
        var readView = (QUAVAZO.Elements.UI.ListView)JsonConvert.DeserializeObject<QUAVAZOConfig>(viewJson, QUAVAZOSettings.Json).Definition;
        var shelf = Assert.Single(readView.Editors[0].Parameters);
        Assert.Equal(("Shelf", "A3"), (shelf.Code, shelf.Value));

        // A single parameter value is read back on its own, and a null element property stays null
        // through the element converter.
        var single = JsonConvert.SerializeObject(new Holder { Default = new() { Code = "Shelf", Value = "B1" } }, QUAVAZOSettings.Json);
        var readHolder = JsonConvert.DeserializeObject<Holder>(single, QUAVAZOSettings.Json);
        Assert.Equal(("Shelf", "B1"), (readHolder.Default.Code, readHolder.Default.Value));
        Assert.Null(readHolder.Element);
    }

    /// <summary>
    /// Gives the serializer one plain parameter value property and one element property read
    /// through QUAVAZOElementJsonConverter.
    /// </summary>
    private sealed class Holder
    {
        public QUAVAZOParameterValue Default { get; set; }
        [JsonConverter(typeof(QUAVAZO.Converters.QUAVAZOElementJsonConverter))]
        public DataSource Element { get; set; }
    }

    [Fact]
    public void Solution_ResolvesDerivationFieldsAndLookups()
    {
        var solution = Solution();
        // Derived names, parameters and fields are read only after ResolveSolution has run.
        solution.ResolveSolution();

        var derived = solution.GetElementByElementCode("orderSource");
        // orderSource takes its Name from the source it derives from.
        Assert.Equal("Base source", derived.Name);
        // Parameters from the derivation chain are sorted before comparing, because their order is
        // not asserted.
        Assert.Equal(new[] { "Limit", "Region", "Since" }, derived.Parameters.Select(p => p.Code).OrderBy(c => c));
        Assert.Equal("order_total", derived.Fields["Total"].ResolvedField.Handlebar);
        Assert.Equal("DataSource", solution.GetElementTypeByElementCode("orderSource"));
        Assert.Equal("Orders", solution.GetElement<DataSource>("orderSource").Description);
        // leafSource's tags add one item to orderSource's tags.
        Assert.Equal("r m", string.Join(" ", (IEnumerable<object>)derived["tags"]));
        Assert.Equal("r m l", string.Join(" ", (IEnumerable<object>)solution.GetElementByElementCode("leafSource")["tags"]));

        // ResolveEntityEnumValues turns Status 3 into its label Closed, using the Order entity's
        // field definitions.
        var order = new Dictionary<string, object> { ["Status"] = 3, ["Total"] = 5 };
        solution.DataDictionary.ResolveEntityEnumValues(order, solution.DataDictionary.Entities["Order"].Fields);
        Assert.Equal("Closed", order["Status"]);
        Assert.NotNull(solution.DataDictionary.GetEntityDefinition("Order"));
        // An unknown field code gives null rather than an exception.
        Assert.Null(solution.DataDictionary.GetFieldDefinition("Missing"));
    }

    [Fact]
    public void Solution_RejectsCircularAndMissingDerivation()
    {
        var solution = Solution();
        // Making baseSource derive from orderSource closes a loop, and the message traces it from
        // baseSource back to itself.
        solution.GetElementByElementCode("baseSource").DerivesFrom = "orderSource";
        Assert.Equal("Circular element derivation detected: baseSource -> orderSource -> baseSource", Assert.Throws<QUAVAZOException>(solution.ResolveSolution).Message);

        solution = Solution();
        // A base code that does not exist is named in the error message.
        solution.GetElementByElementCode("orderSource").DerivesFrom = "nowhere";
        Assert.Contains("'nowhere' not found", Assert.Throws<QUAVAZOException>(solution.ResolveSolution).Message);
    }

    [Fact]
    public void DslValidator_AcceptsReferencesInAnyCaseAndParameters()
    {
        var response = new ValidationResponse();
        // Entity names in either case, the today system variable and the param prefix must all
        // validate without errors.
        new DslValidator(Solution().DataDictionary).ValidateConditions(new DSLConditions
        {
            All = { "order.total > 1", "today.year > 2000", "Order.total > param.min" }
        }, "rule", response);
        Assert.Equal(0, response.ErrorCount);
    }

    [Fact]
    public async Task Parameters_ValidateResolveAndMerge()
    {
        var solution = Solution();
        solution.ResolveSolution();
        var element = solution.GetElementByElementCode("orderSource");
        var none = new ElementReference { ElementCode = "orderSource" };

        // Of the parameters, only Region is reported as missing; the others get their values
        // without the reference.
        Assert.Equal("Region", Assert.Single(ElementParameterResolver.Validate(none, element)).ParameterCode);
        // ResolveOrThrow throws where Validate only reports.
        Assert.Throws<InvalidOperationException>(() => ElementParameterResolver.ResolveOrThrow(none, element));

        // The lower-case code region still fills Region, so codes are matched regardless of case.
        var reference = new ElementReference { ElementCode = "orderSource", Parameters = new List<QUAVAZOParameterValue> { new() { Code = "region", Value = "North" } } };
        var resolved = ElementParameterResolver.Resolve(reference, element);
        Assert.True(resolved.IsValid);
        // Limit, not given by the reference, takes the value "10" as a string.
        Assert.Equal("10", resolved.Parameters.Single(p => p.Code == "Limit").Value);

        var engine = new QuavazoDslEngine(templateResolver: null, spec: null);
        var withDsl = await ElementParameterResolver.ResolveWithDslAsync(reference, element, engine, new QuavazoEvaluationContext());
        // Since is worked out by the DSL engine and comes back as the long 20.
        Assert.Equal(20L, withDsl.Parameters.Single(p => p.Code == "Since").Value);

        // The merge renders the element's title with the reference's values: "Top {{Limit}} in
        // {{Region}}" with Limit 10 and Region North gives "Top 10 in North".
        var merged = JObject.Parse(ElementParameterResolver.ApplyElementTemplateMerge(
            "{\"code\":\"topOrders\",\"elementCode\":\"orderSource\",\"parameters\":{\"Region\":\"North\"}}", solution));
        Assert.Equal("Top 10 in North", (string)merged["title"]);
        Assert.Equal("North", (string)merged["parameters"]["Region"]);
        // Parameters may also come as a list of code and value objects; the stray string "x" does
        // not stop East from being used.
        merged = JObject.Parse(ElementParameterResolver.ApplyElementTemplateMerge(
            "{\"code\":\"topOrders\",\"elementCode\":\"orderSource\",\"parameters\":[{\"code\":\"Region\",\"value\":\"East\"},\"x\"]}", solution));
        Assert.Equal("Top 10 in East", (string)merged["title"]);
    }

    [Fact]
    public void Schema_IsGeneratedForAnElementClass()
    {
        var schema = JObject.Parse(SchemaGenerator.GenerateSchema<DataSource>().ToString());
        Assert.NotNull(schema["properties"]["Code"]);
        Assert.NotNull(schema["properties"]["Parameters"]);
        // A boolean additionalProperties would fail the test; a missing value or a schema object
        // passes.
        Assert.NotEqual(JTokenType.Boolean, schema["additionalProperties"]?.Type);
    }

    [Fact]
    public void SolutionVersion_ParsesComparesAndRoundTripsRowKeys()
    {
        // A two-part version reads its patch as 0; the underscore keeps the name from clashing
        // with the short keyword.
        var short_ = SolutionVersion.Parse("1.2");
        var full = SolutionVersion.Parse("1.2.3");
        Assert.Equal(new SolutionVersion(1, 2, 0), short_);
        Assert.True(short_ < full && full > short_);
        // The zero-padded row key parses back to the same version.
        Assert.Equal(full, SolutionVersion.ParseFromRowKey(full.ToZeroPaddedRowKey()));
        Assert.Equal("1.2.4", full.IncrementPatch().ToString());
        Assert.False(SolutionVersion.TryParse("1.x", out _));
        // A single-part version and a prefixed row key are both rejected with FormatException.
        Assert.Throws<FormatException>(() => SolutionVersion.Parse("1"));
        Assert.Throws<FormatException>(() => SolutionVersion.ParseFromRowKey("version:1.2"));
    }
}
