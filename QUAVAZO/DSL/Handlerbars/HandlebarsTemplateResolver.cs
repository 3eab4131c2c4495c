using HandlebarsDotNet;
using HandlebarsDotNet.Features;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace QUAVAZO.DSL.Handlerbars;

/// <summary>
/// Compiled templates are cached by their exact text for the life of the resolver, and the cache
/// has no size limit.
/// </summary>
public sealed class HandlebarsTemplateResolver : ITemplateResolver
{
    private readonly IHandlebars _hb;

    private readonly ConcurrentDictionary<string, HandlebarsTemplate<object, object>> _cache
        = new();

    /// <summary>
    /// Matches Handlebars mustache tags that represent actual data paths.
    /// Excludes:
    ///   {{!...}}   – comments
    ///   {{#...}}   – block open  (e.g. {{#each x}})
    ///   {{/...}}   – block close (e.g. {{/each}})
    ///   {{>...}}   – partials    (e.g. {{>myPartial}})
    /// </summary>
    private static readonly Regex HandlebarPattern =
        new(@"\{\{(?!!)([^{}#/>]+?)\}\}", RegexOptions.Compiled);

    /// <summary>
    /// Constructs a resolver.
    ///
    /// <paramref name="strictBindings"/> (default true) — unresolved Handlebars
    /// bindings throw an exception.
    ///
    /// When <paramref name="passthroughUnresolved"/> is true, strictBindings is
    /// overridden to false and a missing-helper hook is registered so any
    /// unresolved single-mustache tag emits its own name wrapped in mustaches.
    /// Unresolved block tags render nothing.
    /// </summary>
    public HandlebarsTemplateResolver(
        bool strictBindings = true,
        bool noEscape = false,
        bool passthroughUnresolved = false)
    {
        // Passthrough mode collides with strict bindings by design—unresolved
        // helpers fall through to the missing-helper hook instead of raising.
        if (passthroughUnresolved) strictBindings = false;

        // When strict, unresolved bindings throw. Otherwise a missing-helper hook decides what
        // they render.
        var cfg = new HandlebarsConfiguration
        {
            ThrowOnUnresolvedBindingExpression = strictBindings,
            NoEscape = noEscape,
        };

        if (!strictBindings)
        {
            if (passthroughUnresolved)
            {
                // Emit the tag name wrapped in mustaches for any unresolved
                // single-mustache tag (e.g. {{Variables.Unknown}}).
                cfg.RegisterMissingHelperHook(
                    new HandlebarsReturnWithOptionsHelper((in HelperOptions options, in HandlebarsDotNet.Context ctx, in Arguments args) => $"{{{{{options.Name}}}}}"),
                    new HandlebarsBlockHelper((output, options, ctx, args) => { }));
            }
            else
            {
                // In non-passthrough mode, unresolved tags render as empty text.
                cfg.RegisterMissingHelperHook(
                    new HandlebarsReturnWithOptionsHelper((in HelperOptions options, in HandlebarsDotNet.Context ctx, in Arguments args) => string.Empty),
                    new HandlebarsBlockHelper((output, options, ctx, args) => { }));
            }
        }

        _hb = Handlebars.Create(cfg);
    }

    public void RegisterHelper(string name, HandlebarsHelper helper)
        => _hb.RegisterHelper(name, helper);

    public string Resolve(string template, object context)
    {
        // A null template returns an empty string, and an empty one is returned unchanged.
        if (string.IsNullOrEmpty(template)) return template ?? string.Empty;

        var compiled = _cache.GetOrAdd(
            template,
            t => (HandlebarsTemplate<object, object>)_hb.Compile(t));

        // A null context is replaced by an empty object, so the template renders against no data.
        var output = compiled(context ?? new { });

        return output?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Extracts the data paths referenced by Handlebars mustache tags in
    /// <paramref name="template"/>.
    ///
    /// For a simple tag like {{Model.Component.Name}}, returns "Model.Component.Name".
    /// For tags with arguments like {{Format Model.Component.Name 'format'}}, returns
    /// every argument path: "Model.Component.Name" (arguments that look like data
    /// references, not literal strings/numbers/booleans).
    ///
    /// Comments ({{! }}), block headers ({{#each}}, {{/each}}) and partials
    /// ({{>name}}) are excluded.
    /// </summary>
    public IReadOnlyList<string> ExtractFieldPaths(string template)
    {
        if (string.IsNullOrEmpty(template)) return Array.Empty<string>();

        var paths = new List<string>();
        // Block comments ({{!-- --}}) are removed first, so tags inside them are not matched.
        var matches = HandlebarPattern.Matches(Regex.Replace(template, @"\{\{!--.*?--\}\}", string.Empty, RegexOptions.Singleline));

        foreach (Match m in matches)
        {
            // Triple-stash tags still match because the pattern excludes inner braces. Block
            // helpers such as {{else}} and {{this}} still count as paths.
            var inner = m.Groups[1].Value.Trim();

            // inner is the full tag content, e.g. "Model.Component.Name" or
            // "Upper Model.Component.Name" (helper + argument list).
            // Split on spaces to get helper name + arguments.
            var parts = inner.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length == 1)
            {
                // Simple data reference — parts[0] is the path.
                paths.Add(parts[0]);
            }
            else if (parts.Length > 1)
            {
                // First element is the helper name; the rest are arguments.
                // Only include arguments that look like identifier paths, not
                // string literals ('Eastern') or numbers (42).
                foreach (var arg in parts.Skip(1))
                {
                    // Accepts identifier-like tokens only, so "'Eastern'" and "42" are skipped.
                    // Unquoted true and false still match.
                    if (Regex.IsMatch(arg, @"^[a-zA-Z_][a-zA-Z0-9_.]*$"))
                        paths.Add(arg);
                }
            }
        }

        // Duplicates are removed ignoring case, and the first spelling seen is the one kept.
        return paths
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }
}
