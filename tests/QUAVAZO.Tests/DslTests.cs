/*
 * Exercises the QUAVAZO expression engine end to end. One shared QuavazoDslEngine evaluates
 * expressions, condition sets and Handlebars templates against a QuavazoEvaluationContext that
 * each test builds afresh, mostly through AccountContext. Data reaches the engine through entities
 * set on the context, parameters, a data dictionary that adds field aliases, and entity adapters
 * that load entities on demand. Later tests cover validating expressions without running them,
 * scanning condition sets for the names they use, and scope checks that combine a date range,
 * weekly time windows and conditions.
 */
using lorlaVel.Entities;
using QUAVAZO.DataDictionary;
using QUAVAZO.DSL;
using QUAVAZO.DSL.Context;
using QUAVAZO.DSL.DataAdapters;
using QUAVAZO.DSL.Handlerbars;
using QUAVAZO.DSL.Runtime;
using QUAVAZO.DSL.Scope;
using QUAVAZO.Validation;
using Xunit;

namespace QUAVAZO.Tests;

public class DslTests
{
    /// <summary>
    /// Shared by all tests in the class; whatever a test varies goes into the context passed with
    /// each call.
    /// </summary>
    private static readonly QuavazoDslEngine Engine = new(templateResolver: new HandlebarsTemplateResolver(), spec: null);

    /// <summary>
    /// Returns a new context on each call, so a test that adds entities to it cannot affect other
    /// tests. The order totals give SUM 15.0, COUNT 2, AVG 7.5, MIN 4.5 and MAX 10.5, and minimum
    /// is the long 12.
    /// </summary>
    private static QuavazoEvaluationContext AccountContext() => new QuavazoEvaluationContext()
        .SetEntity("account", new Dictionary<string, object>
        {
            ["Tier"] = "Gold",
            ["Tags"] = new List<object> { "vip", "new" },
            ["Orders"] = new List<object>
            {
                new Dictionary<string, object> { ["Total"] = 10.5 },
                new Dictionary<string, object> { ["Total"] = 4.5 }
            }
        })
        .SetParameter("minimum", 12L)
        .SetParameter("tier", "Gold");

    /// <summary>
    /// Every case must evaluate to true. Taken together they expect function names, entity and
    /// member names, and the property argument of aggregates to match regardless of case, as with
    /// SUM and sum or 'Total' and 'total'.
    /// </summary>
    [Theory]
    [InlineData("SUM(account.orders, 'Total') == 15.0")]
    [InlineData("sum(account.Orders, 'total') > 14.0 && count(account.orders) == 2")]
    [InlineData("AVG(account.orders, 'Total') == 7.5 && MIN(account.orders, 'Total') == 4.5 && MAX(account.orders, 'Total') == 10.5")]
    [InlineData("ANY(account.tags) && ContainsAny(account.tags, ['VIP', 'old']) && !ContainsAll(account.tags, ['vip', 'old']) && Contains(account.tags, 'new')")]
    [InlineData("DAYS_SINCE(CURRENT_DATE_OFFSET('days', -3)) == 3 && DAYS_UNTIL(current_date_offset(12)) > 360 && DAYS_SINCE(GetStartDateFromPeriod('weekly', 2)) == 14")]
    [InlineData("account.tier == param.tier && SUM(account.orders, 'Total') > param.minimum && tier == 'GOLD'")]
    public void Evaluate_CustomFunctionsAndParameters(string expression)
    {
        // ContainsAny passes because 'VIP' matches 'vip' ignoring case, while ContainsAll fails on
        // 'old'. The date case expects an offset of -3 days to give DAYS_SINCE 3, and 'weekly'
        // with 2 to start 14 days back. The last case expects the bare name tier to read the
        // parameter, and 15.0 to exceed param.minimum 12.
        Assert.True(Engine.EvaluateBool(expression, AccountContext()));
    }

    [Fact]
    public void Evaluate_ReadsDictionariesOfAnyValueType()
    {
        // Entities given as Dictionary<string, string>, either alone or nested in a
        // Dictionary<string, object>, must be readable, with keys and string values matched
        // regardless of case.
        var context = new QuavazoEvaluationContext()
            .SetEntity("s", new Dictionary<string, string> { ["city"] = "Oslo" })
            .SetEntity("shop", new Dictionary<string, object> { ["Address"] = new Dictionary<string, string> { ["City"] = "Oslo" } });

        Assert.True(Engine.EvaluateBool("s.CITY == 'oslo' && shop.address.city == 'oslo'", context));

        // Plain objects work too. The path runs through a List property with an index, and the
        // child's Parent link back to the root gives the graph a cycle, yet the evaluation is
        // still expected to succeed.
        var parent = new Node { Name = "root" };
        parent.Children.Add(new Node { Name = "leaf", Parent = parent });
        Assert.True(Engine.EvaluateBool("node.children[0].name == 'leaf'", context.SetEntity("node", parent)));
    }

    /// <summary>
    /// Minimal object graph for the path test; Parent is only set here and is never read by the
    /// test.
    /// </summary>
    private sealed class Node
    {
        public string Name { get; set; }
        public Node Parent { get; set; }
        public List<Node> Children { get; } = new();
    }

    [Fact]
    public void Evaluate_ReportsErrorsByFamily()
    {
        // Each kind of failure surfaces differently: TryEvaluate returns null for the incomplete
        // path 'account.', Evaluate throws ArgumentNullException for whitespace-only input,
        // EvaluateBool returns false for the non-boolean 1 + 1, and the period 'month' yields a
        // value.
        var context = AccountContext();
        Assert.Null(Engine.TryEvaluate("account.", context));
        Assert.Throws<ArgumentNullException>(() => Engine.Evaluate(" ", context));
        Assert.False(Engine.EvaluateBool("1 + 1", context));
        Assert.NotNull(Engine.Evaluate("GetStartDateFromPeriod('month', 1)", context));
    }

    [Fact]
    public async Task Conditions_AllAnyNone_WithAndWithoutReport()
    {
        // Against AccountContext the tier check passes ignoring case, but COUNT is 2, so the
        // second All entry fails. param.minimum 12 < 20 satisfies Any, and no None entry holds.
        var conditions = new DSLConditions
        {
            All = { "account.tier == 'gold'", "COUNT(account.orders) > 5" },
            Any = { "account.tier == 'silver'", "param.minimum < 20" },
            None = { "account.tier == 'bronze'" }
        };

        // The whole set is false because one All entry fails. The report names only that entry,
        // and FailedAny stays empty because one Any entry passed.
        Assert.False(await Engine.EvaluateDslConditionsAsync(conditions, AccountContext()));
        var report = await Engine.EvaluateDslConditionsWithReportAsync(conditions, AccountContext());
        Assert.False(report.Passed);
        Assert.Equal(new[] { "COUNT(account.orders) > 5" }, report.FailedAll);
        Assert.Empty(report.FailedAny);

        // Removing the COUNT check leaves the All, Any and None parts all satisfied, so both calls
        // pass.
        conditions.All.RemoveAt(1);
        Assert.True(await Engine.EvaluateDslConditionsAsync(conditions, AccountContext()));
        Assert.True((await Engine.EvaluateDslConditionsWithReportAsync(conditions, AccountContext())).Passed);

        // Now the only Any entry is the silver check, which is false, so a non-empty Any list with
        // no passing entry fails the set.
        conditions.Any.RemoveAt(1);
        Assert.False(await Engine.EvaluateDslConditionsAsync(conditions, AccountContext()));

        // Null Any and None lists are accepted and impose nothing.
        var onlyAll = new DSLConditions { All = { "account.tier == 'gold'" }, Any = null, None = null };
        Assert.True((await Engine.EvaluateDslConditionsWithReportAsync(onlyAll, AccountContext())).Passed);
    }

    [Fact]
    public void DefaultProperty_IsAddedToSimpleCollectionCallsOnly()
    {
        // channels holds dictionaries rather than strings. Listing it through
        // ConfigureDefaultPropertyEntities lets Contains(channels, 'WEB') match the 'WEB' stored
        // in the item's Code field.
        var context = AccountContext()
            .SetEntity("channels", new List<object> { new Dictionary<string, object> { ["Code"] = "WEB" } })
            .ConfigureDefaultPropertyEntities(new[] { "channels" });

        Assert.True(Engine.EvaluateBool("Contains(channels, 'WEB')", context));
        // When the second argument is a call such as string(7) rather than a plain literal,
        // Transform returns the expression unchanged.
        Assert.Equal("Contains(channels, string(7))", context.DefaultPropertyPreprocessor.Transform("Contains(channels, string(7))"));
    }

    /// <summary>
    /// account gets two fields, the decimal bal and the integer Count, whose Handlebar aliases are
    /// account_balance and visit_count. ResolveFields runs on the account's map once both
    /// references are in it.
    /// </summary>
    private static QUAVAZODataDictionary Dictionary()
    {
        var dictionary = new QUAVAZODataDictionary();
        dictionary.Fields["bal"] = new FieldDefinition("bal", FieldType.Decimal) { Handlebar = "account_balance" };
        var account = new EntityDefinition { Code = "account" };
        account.Fields["bal"] = new FieldReference { Code = "bal" };
        dictionary.Fields["Count"] = new FieldDefinition("Count", FieldType.Integer) { Handlebar = "visit_count" };
        account.Fields["Count"] = new FieldReference { Code = "Count" };
        dictionary.Entities["account"] = account;
        dictionary.ResolveFields(account.Fields);
        return dictionary;
    }

    [Fact]
    public async Task Handlebars_ResolveWithDataDictionaryAliases()
    {
        // The third SetEntity argument names the dictionary entity whose fields apply, here
        // account, so the alias account_balance reads the bal value 42.
        var context = new QuavazoEvaluationContext(new ServiceEntityAdapterRegistry(), dataDictionary: Dictionary())
            .SetEntity("account", new Dictionary<string, object> { ["bal"] = 42 }, "account")
            .SetParameter("Name", "Ann");

        Assert.Equal("Ann has 42", await Engine.ResolveHandlebarsAsync("{{param.Name}} has {{account.account_balance}}", context));
        // A value that is one whole template keeps the raw value, the int 42 rather than "42".
        // Strings inside arrays are templated, and the array comes back as object[]. The bare
        // {{Name}} reads the parameter.
        var resolved = (IDictionary<string, object>)await Engine.ResolveHandlebarsInObjectAsync(
            new Dictionary<string, object> { ["balance"] = "{{account.bal}}", ["text"] = new[] { "Hi {{Name}}" } }, context);
        Assert.Equal(42, resolved["balance"]);
        Assert.Equal(new object[] { "Hi Ann" }, resolved["text"]);
    }

    [Fact]
    public async Task Handlebars_AliasedDictionaryEntriesComeBeforeItsProperties()
    {
        // member is stored under its own name but typed as account, so the account aliases work on
        // it.
        var context = new QuavazoEvaluationContext(new ServiceEntityAdapterRegistry(), dataDictionary: Dictionary())
            .SetEntity("member", new Dictionary<string, object> { ["Count"] = 7, ["Name"] = "Ann" }, "account");

        // #each yields the stored keys Count and Name in insertion order, then the alias
        // visit_count. No account_balance entry appears because member holds no bal.
        Assert.Equal("7 7: Count=7 Name=Ann visit_count=7 ",
            await Engine.ResolveHandlebarsAsync("{{member.Count}} {{member.visit_count}}: {{#each member}}{{@key}}={{this}} {{/each}}", context));
    }

    [Fact]
    public void Validation_OfExpressionsAndConditions()
    {
        // The test expects Handlebars inside an expression, and an unknown property 'x' in SUM, to
        // pass ValidateExpression, while a trailing operator throws.
        Engine.ValidateExpression("{{account.bal}} > 3 && SUM(account.orders, 'x') > 1");
        Assert.ThrowsAny<Exception>(() => Engine.ValidateExpression("account.bal >"));

        // Plain dotted names and paths inside {{ }} are reported in separate collections.
        var scan = DSLConditionsFieldScanner.Extract(new DSLConditions { All = { "account.bal > {{order.total}}" } });
        Assert.Contains("account.bal", scan.Identifiers);
        Assert.Contains("order.total", scan.HandlebarPaths);

        var response = new ValidationResponse();
        // account.bal is known to Dictionary() and adds no error. account.missing is an unknown
        // field, customer is not an entity of Dictionary(), and '1 +' is a syntax error whose path
        // joins the prefix "rule" with all[3].
        new DslValidator(Dictionary()).ValidateConditions(new DSLConditions
        {
            All = { "account.bal > 1", "account.missing > 1", "customer.age > 3", "1 +" }
        }, "rule", response);
        Assert.Equal(3, response.ErrorCount);
        Assert.Equal(ValidationErrorCode.InvalidDslReference, response.Errors[0].Code);
        Assert.Contains("customer", response.Errors[1].Message);
        Assert.Equal(ValidationErrorCode.InvalidDslSyntax, response.Errors[2].Code);
        Assert.Equal("rule.conditions.all[3]", response.Errors[2].Path);
    }

    /// <summary>
    /// Counts entity loads, and the identity overload forwards to the object overload so both kinds
    /// of load are counted. It reports success for any non-null root with Age 30, and TryGetAsync
    /// never finds a field.
    /// </summary>
    private sealed class CustomerAdapter : IEntityAdapter
    {
        public int Calls;
        public string EntityName => "customer";
        public Task<(bool Success, object? Value)> TryGetAsync(object current, IFieldReference field) => Task.FromResult<(bool, object?)>((false, null));
        public Task<(bool Success, object? Value)> TryGetEntityAsync(object root)
        {
            Calls++;
            return Task.FromResult<(bool, object?)>((root != null, new Dictionary<string, object> { ["Age"] = 30L }));
        }
        public Task<(bool Success, object? Value)> TryGetEntityAsync(EntityIdentity identity) => TryGetEntityAsync((object)identity.Value);
    }

    [Fact]
    public void AdapterRegistry_FindsTheAdapterOfADefinitionByCode()
    {
        // GetAdapter receives the definition rather than a name and must return the very instance
        // registered. Register returns the registry, which lets calls chain.
        var shop = new EntityDefinition { Code = "shop", Name = "Retail shop" };
        var adapter = new QUAVAZO.DSL.DataAdapters.GraphQLAdapter.GraphQlEntityAdapter(new QUAVAZO.DSL.DataAdapters.GraphQLAdapter.SampleSelectionProvider(), shop);

        Assert.Same(adapter, new ServiceEntityAdapterRegistry().Register(adapter).GetAdapter(shop));
    }

    [Fact]
    public async Task LazyLoading_CallsAdapterAndParameterContext()
    {
        var adapter = new CustomerAdapter();
        // The customer identity with id 7 lets the adapter load that entity, and limit comes from
        // the ParameterContext.
        var context = new QuavazoEvaluationContext(new ServiceEntityAdapterRegistry().Register(adapter),
            new[] { EntityIdentity.ById("customer", 7) },
            new ParameterContext(new Dictionary<string, object> { ["limit"] = 18L }));

        // The result lists the paths nothing could supply, in request order: order has neither
        // adapter nor identity, and absent matches no entity and no parameter.
        var missing = await context.EnsurePathsAsync(new[] { "customer.age", "limit", "order.total", "absent" });

        Assert.Equal(new[] { "order.total", "absent" }, missing);
        // Calls stays 1 through two later evaluations, so the loaded customer is reused rather
        // than fetched again, and 30 > 18 makes both evaluations true.
        Assert.Equal(1, adapter.Calls);
        Assert.True(Engine.EvaluateBool("customer.age > limit", context));
        Assert.True(await Engine.EvaluateDslConditionsAsync(new DSLConditions { All = { "customer.age > 3" } }, context));
        Assert.Equal(1, adapter.Calls);

        // Without an identity the same adapter cannot load customer. AddIdentity returns the
        // context, so the second check chains onto it.
        var later = new QuavazoEvaluationContext(new ServiceEntityAdapterRegistry().Register(adapter));
        Assert.False(await later.EnsureEntityAsync("customer"));
        Assert.True(await later.AddIdentity(EntityIdentity.ById("customer", 7)).EnsureEntityAsync("customer"));
    }

    [Fact]
    public async Task Scope_DateRangeTimeWindowAndConditions()
    {
        // The range spans one calendar year, the window allows Mondays from 9:00 to 17:00, and the
        // condition holds for AccountContext.
        var scope = new RuleScope
        {
            DateRange = new DateRange { Start = "2026-01-01", End = "2026-12-31" },
            TimeWindows = { new TimeWindow { Days = new List<DayOfWeek> { DayOfWeek.Monday }, StartTime = TimeSpan.FromHours(9), EndTime = TimeSpan.FromHours(17) } },
            Conditions = new DSLConditions { All = { "account.tier == 'gold'" } }
        };
        var evaluator = new ScopeEvaluator(Engine, AccountContext());

        // In order, the cases are: a Monday inside the range at 10:00 passes; the same day at
        // 18:00 is past the window; the next day is a Tuesday; a Monday after the range ends
        // fails; and a failing condition rejects an otherwise matching time.
        Assert.True(await evaluator.IsInScopeAsync(scope, new DateTime(2026, 12, 14, 10, 0, 0)));
        Assert.False(await evaluator.IsInScopeAsync(scope, new DateTime(2026, 12, 14, 18, 0, 0)));
        Assert.False(await evaluator.IsInScopeAsync(scope, new DateTime(2026, 12, 15, 10, 0, 0)));
        Assert.False(await evaluator.IsInScopeAsync(scope, new DateTime(2027, 1, 4, 10, 0, 0)));
        scope.Conditions.All[0] = "account.tier == 'silver'";
        Assert.False(await evaluator.IsInScopeAsync(scope, new DateTime(2026, 12, 14, 10, 0, 0)));
    }
}
