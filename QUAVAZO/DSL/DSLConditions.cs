using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QUAVAZO.DSL.Handlerbars;

namespace QUAVAZO.DSL
{
    /// <summary>
    /// Unified DSL Conditions class used across all rules.
    /// This is the single source of truth for DSL condition structure.
    /// </summary>
    public class DSLConditions
    {
        /// <summary>
        /// All conditions must be true
        /// </summary>
        public List<string> All { get; set; } = new List<string>();

        /// <summary>
        /// At least one condition must be true
        /// </summary>
        public List<string> Any { get; set; } = new List<string>();

        /// <summary>
        /// No conditions must be true
        /// </summary>
        public List<string> None { get; set; } = new List<string>();
    }

    /// <summary>
    /// Extension methods for DSL conditions
    /// </summary>
    public static class DSLExtensions
    {
        /// <summary>
        /// Check if any conditions are defined
        /// </summary>
        public static bool ContainsFilters(this DSLConditions? conditions)
        {
            if (conditions == null) return false;
            // Null lists count as empty, so a scope with only null or empty lists has no filters
            // and always passes.
            return (conditions.All?.Any() == true) ||
                   (conditions.Any?.Any() == true) ||
                   (conditions.None?.Any() == true);
        }
    }

    /// <summary>
    /// Pre-computed scan of an offer's DSL expressions: identifier references
    /// (e.g. "member.tiers.all") and Handlebar paths (e.g. "account.balance").
    /// </summary>
    public sealed class ConditionFieldScan
    {
        public ISet<string> Identifiers { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public ISet<string> HandlebarPaths { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Helper class to scan DSL condition strings for field name references.
    /// </summary>
    public static class DSLConditionsFieldScanner
    {
        /// <summary>
        /// Pattern for extracting identifiers (including dotted paths).
        /// Excludes CEL/Handlebars keywords.
        /// </summary>
        private static readonly Regex IdentifierPattern = new Regex(
            @"\b(?!(?:true|false|null|in|as|break|const|continue|else|for|function|if|import|let|loop|package|namespace|return|var|void|while)\b)([a-zA-Z_][a-zA-Z0-9_]*(?:\.[a-zA-Z_][a-zA-Z0-9_]*)*)\b",
            RegexOptions.Compiled);

        /// <summary>
        /// Keywords and built-in functions to exclude from identifier extraction.
        /// </summary>
        private static readonly HashSet<string> BuiltInFunctions = new(StringComparer.OrdinalIgnoreCase)
        {
            // CEL built-ins and macros that should not be treated as entity names.
            // List macros (all, exists, etc.)
            "size", "contains", "startsWith", "endsWith", "matches",
            "int", "uint", "double", "string", "bool", "bytes", "type",
            "dyn", "has", "all", "exists", "exists_one", "map", "filter",
            "timestamp", "duration"
        };

        /// <summary>
        /// Lazy creates one shared resolver on first use and reuses it for every Extract call that
        /// does not pass its own resolver.
        /// </summary>
        private static readonly Lazy<ITemplateResolver> DefaultResolver = new(
            () => new HandlebarsTemplateResolver());

        /// <summary>
        /// Extracts field names referenced in the DSL conditions using default resolver.
        /// </summary>
        /// <param name="conditions">The DSL conditions to analyze</param>
        /// <returns>A structured ConditionFieldScan with identifiers and handlebar paths</returns>
        public static ConditionFieldScan Extract(DSLConditions? conditions)
            => Extract(conditions, DefaultResolver.Value);

        /// <summary>
        /// Extracts field names referenced in the DSL conditions.
        /// Extracts both plain identifiers (for DSL evaluation) and handlebar paths (for Handlebars resolution).
        /// </summary>
        /// <param name="conditions">The DSL conditions to analyze</param>
        /// <param name="templateResolver">Template resolver for extracting handlebar paths</param>
        /// <returns>A structured ConditionFieldScan with identifiers and handlebar paths</returns>
        public static ConditionFieldScan Extract(DSLConditions? conditions, ITemplateResolver templateResolver)
        {
            if (templateResolver == null)
                throw new ArgumentNullException(nameof(templateResolver));

            var result = new ConditionFieldScan();
            if (conditions == null) return result;

            ScanLines(conditions.All, result, templateResolver);
            ScanLines(conditions.Any, result, templateResolver);
            ScanLines(conditions.None, result, templateResolver);

            return result;
        }

        private static void ScanLines(IEnumerable<string>? lines, ConditionFieldScan result, ITemplateResolver templateResolver)
        {
            if (lines == null) return;

            foreach (var line in lines)
            {
                // Blank lines are skipped so the resolver never sees them.
                if (string.IsNullOrWhiteSpace(line)) continue;

                // Extract handlebar paths for Handlebars resolution (e.g., {{Account.balance}})
                foreach (var path in templateResolver.ExtractFieldPaths(line))
                {
                    result.HandlebarPaths.Add(path);
                }

                // Extract identifiers from the expression (for DSL evaluation)
                ExtractIdentifiers(line, result);
            }
        }

        /// <summary>
        /// Extracts identifiers from an expression using pre-compiled regex.
        /// </summary>
        private static void ExtractIdentifiers(string expression, ConditionFieldScan result)
        {
            var matches = IdentifierPattern.Matches(expression);

            foreach (Match match in matches)
            {
                var identifier = match.Groups[1].Value;

                // Skip if it's a built-in function or keyword
                var baseName = identifier.Split('.')[0];
                if (BuiltInFunctions.Contains(baseName))
                    continue;

                // Skip if it looks like a numeric literal
                if (double.TryParse(identifier, out _))
                    continue;

                // Identifiers inside string literals are also matched, for example the word in
                // "gold", so the set may hold names that are not real fields.
                result.Identifiers.Add(identifier);
            }
        }
    }
}
