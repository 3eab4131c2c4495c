using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

namespace QUAVAZO.DSL.Runtime.Functions;

/// <summary>
/// Preprocesses expressions to support concise entity comparison syntax.
/// Converts "EntityName == 'value'" to "EntityName.Code == 'value'"
/// Also handles "EntityName != 'value'" and "EntityName in ['a', 'b']"
/// </summary>
public class ExpressionPreprocessor
{
    private readonly HashSet<string> _entityNames;
    private readonly string _defaultProperty;

    /// <summary>
    /// Initialize the preprocessor with known entity names.
    /// </summary>
    /// <param name="entityNames">Collection of entity names to support (e.g., "Channel", "ProductType")</param>
    /// <param name="defaultProperty">Default property for comparison (default: "Code")</param>
    public ExpressionPreprocessor(IEnumerable<string> entityNames, string defaultProperty = "Code")
    {
        _entityNames = new HashSet<string>(entityNames, StringComparer.OrdinalIgnoreCase);
        _defaultProperty = defaultProperty;
    }

    /// <summary>
    /// Transform an expression to add the default property accessor to entity names
    /// when used in comparison operations.
    /// </summary>
    public string Transform(string expression)
    {
        if (string.IsNullOrWhiteSpace(expression))
            return expression;

        // Build regex pattern to match entity names in comparison contexts
        // Matches: "EntityName" followed by comparison operators
        // Does NOT match: "EntityName.Property" or "prefixEntityName"
        
        var result = expression;

        // Each entity gets two rewrites, for the forward and the reversed comparison. Matching
        // ignores case, but the replacement writes the registered spelling of the name.
        foreach (var entityName in _entityNames)
        {
            // Pattern: (?<![.\w])EntityName(?!\s*\.)(\s*)(==|!=|in\b)
            // - (?<![.\w]) - Negative lookbehind: not preceded by dot or word char
            // - EntityName - The entity name
            // - (?!\s*\.) - Negative lookahead: not followed by dot access
            // - (\s*) - Optional whitespace (captured for preservation)
            // - (==|!=|in\b) - Comparison operator
            var pattern = $@"(?<![.\w]){Regex.Escape(entityName)}(?!\s*\.)(\s*)(==|!=|in\b)";
            
            // "Channel == 'WEB'" becomes "Channel.Code == 'WEB'". The captured spacing and
            // operator are put back unchanged.
            result = Regex.Replace(
                result,
                pattern,
                $"{entityName}.{_defaultProperty}$1$2",
                RegexOptions.IgnoreCase
            );

            // Also handle the reverse: "'value' == EntityName"
            // Pattern: (==|!=)(\s*)(?<![.\w])EntityName(?!\s*\.)(?!\w)
            var reversePattern = $@"(==|!=)(\s*)(?<![.\w]){Regex.Escape(entityName)}(?!\s*\.)(?!\w)";
            
            // "'WEB' != Channel" becomes "'WEB' != Channel.Code". The trailing (?!\w) stops a
            // longer name such as "ChannelType" from matching.
            result = Regex.Replace(
                result,
                reversePattern,
                $"$1$2{entityName}.{_defaultProperty}",
                RegexOptions.IgnoreCase
            );
        }

        // Handle collection function shortcuts:
        // CONTAINS(EntityCollection, value) -> CONTAINS(EntityCollection, value, 'PropertyName')
        result = TransformCollectionFunctions(result);

        return result;
    }

    /// <summary>
    /// Transform collection function calls to add entity name shortcuts.
    /// </summary>
    private string TransformCollectionFunctions(string expression)
    {
        // Pattern: CONTAINS(EntityCollection, value) -> CONTAINS(EntityCollection, value, 'PropertyName')
        // This handles two-argument collection functions like Contains, ContainsAny, ContainsAll.
        var pattern = @"(CONTAINS|ContainsAny|ContainsAll)\s*\(\s*([^,]+)\s*,\s*([^,\(\)]+)\s*\)";
        // Only calls with exactly two simple arguments match. Commas or parentheses inside the
        // arguments prevent a match, so such calls stay unchanged.
        return Regex.Replace(
            expression,
            pattern,
            match =>
            {
                var funcName = match.Groups[1].Value;
                var collectionExpr = match.Groups[2].Value.Trim();
                var secondArg = match.Groups[3].Value.Trim();

                // Check if the collection expression refers to a known entity name
                foreach (var entityName in _entityNames)
                {
                    // Accepts the bare name, any path ending in ".LastSegment" of the name, or the
                    // name with every "." replaced by "?.".
                    if (string.Equals(collectionExpr, entityName, StringComparison.OrdinalIgnoreCase) ||
                        collectionExpr.EndsWith($".{entityName.Split('.').Last()}", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(collectionExpr, entityName.Replace(".", "?."), StringComparison.OrdinalIgnoreCase))
                    {
                        // Add the property name as third argument
                        return $"{funcName}({collectionExpr}, {secondArg}, '{_defaultProperty}')";
                    }
                }

                return match.Value;
            },
            RegexOptions.IgnoreCase
        );
    }

    /// <summary>
    /// Register additional entity names at runtime.
    /// </summary>
    public void AddEntity(string entityName)
    {
        // Added names apply to later Transform calls. The set is not synchronized.
        _entityNames.Add(entityName);
    }

    /// <summary>
    /// Register multiple entity names at runtime.
    /// </summary>
    public void AddEntities(IEnumerable<string> entityNames)
    {
        foreach (var name in entityNames)
            _entityNames.Add(name);
    }
}
