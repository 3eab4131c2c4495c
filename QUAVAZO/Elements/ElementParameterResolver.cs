using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using QUAVAZO.Common;
using QUAVAZO.DataDictionary;
using QUAVAZO.DSL;
using QUAVAZO.DSL.Runtime;

using QUAVAZOParameters = System.Collections.Generic.ICollection<QUAVAZO.Common.QUAVAZOParameterValue>;

namespace QUAVAZO.Elements;

/// <summary>
/// Utility class for resolving parameter values for elements.
/// </summary>
public static class ElementParameterResolver
{
    /// <summary>
    /// Sentinel string value indicating "all" values for a parameter.
    /// </summary>
    public const string AllValuesDefault = "All";

    /// <summary>
    /// Determines whether the given value is the "All" sentinel default.
    /// Comparison is case-insensitive.
    /// </summary>
    /// <param name="value">The value to check.</param>
    /// <returns>True if the value is "All" (case-insensitive); false otherwise.</returns>
    public static bool IsAllValuesDefault(object value)
    {
        // Only a string equal to "All" in any letter case matches; a boxed non-string value never
        // does.
        return value is string s && string.Equals(s, AllValuesDefault, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Gets the parameter definition from the element for a given code.
    /// </summary>
    /// <param name="element">The element containing parameter definitions.</param>
    /// <param name="parameterCode">The parameter code to look up.</param>
    /// <returns>The parameter definition, or null if not found.</returns>
    public static QUAVAZOParameter GetParameterDefinition(IVSFElement element, string parameterCode)
    {
        // Returns null when the element, its parameter list or a matching code is missing, so
        // callers must handle a null result.
        return element?.Parameters?.FirstOrDefault(p => string.Equals(p.Code, parameterCode, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Validates that all required parameters are provided.
    /// </summary>
    /// <param name="reference">The element reference containing provided parameter values.</param>
    /// <param name="element">The element containing parameter definitions.</param>
    /// <returns>List of validation errors, or empty list if all required parameters are provided.</returns>
    public static IList<ParameterValidationError> Validate(ElementReference reference, IVSFElement element)
    {
        if (element == null) throw new ArgumentNullException(nameof(element));

        var errors = new List<ParameterValidationError>();
        // A null reference or null parameter list counts as nothing provided, so every required
        // parameter is reported.
        var providedParams = reference?.Parameters ?? new List<QUAVAZOParameterValue>();
        var parameterDefs = element.Parameters ?? new List<QUAVAZOParameter>();

        foreach (var paramDef in parameterDefs)
        {
            var provided = providedParams.FirstOrDefault(p => string.Equals(p.Code, paramDef.Code, StringComparison.OrdinalIgnoreCase));
            // Defaults are not considered here: a required parameter with a default still fails
            // unless a non-empty value is supplied, unlike Resolve.
            if (IsRequired(paramDef) && (provided == null || IsValueEmpty(provided.Value)))
            {
                errors.Add(new ParameterValidationError
                {
                    ParameterCode = paramDef.Code,
                    Message = $"Required parameter '{paramDef.Code}' is not provided.",
                    ErrorType = ParameterErrorType.Required
                });
            }
        }

        return errors;
    }

    /// <summary>
    /// Resolves all parameter values for an element, applying provided values and defaults.
    /// </summary>
    /// <param name="reference">The element reference containing provided parameter values.</param>
    /// <param name="element">The element containing parameter definitions.</param>
    /// <returns>Parameter resolution result with resolved values and any errors.</returns>
    public static ParameterResolutionResult Resolve(ElementReference reference, IVSFElement element)
    {
        if (element == null) throw new ArgumentNullException(nameof(element));

        var result = new ParameterResolutionResult();
        var providedParams = reference?.Parameters ?? new List<QUAVAZOParameterValue>();
        var parameterDefs = element.Parameters ?? new List<QUAVAZOParameter>();

        foreach (var paramDef in parameterDefs)
        {
            var provided = providedParams.FirstOrDefault(p => string.Equals(p.Code, paramDef.Code, StringComparison.OrdinalIgnoreCase));

            // Null and empty strings count as not provided and fall through to the default, but
            // whitespace or non-string values such as 0 or false are kept.
            if (provided != null && !IsValueEmpty(provided.Value))
            {
                // Use provided value
                result.Parameters.Add(new QUAVAZOParameterValue { Code = paramDef.Code, Value = provided.Value });
            }
            else if (HasDefault(paramDef))
            {
                // Use default value
                var defaultValue = GetDefaultValue(paramDef);
                // The default is stored as a string; an expression default is not evaluated here,
                // only in ResolveWithDslAsync.
                result.Parameters.Add(new QUAVAZOParameterValue { Code = paramDef.Code, Value = defaultValue });
            }
            else if (IsRequired(paramDef))
            {
                // Required parameter with no value
                result.Errors.Add(new ParameterValidationError
                {
                    ParameterCode = paramDef.Code,
                    Message = $"Required parameter '{paramDef.Code}' is not provided and has no default.",
                    ErrorType = ParameterErrorType.Required
                });
            }
        }

        return result;
    }

    /// <summary>
    /// Resolves parameter values and throws if validation fails.
    /// </summary>
    /// <param name="reference">The element reference containing provided parameter values.</param>
    /// <param name="element">The element containing parameter definitions.</param>
    /// <returns>Collection of resolved parameter values.</returns>
    /// <exception cref="InvalidOperationException">Thrown if validation fails.</exception>
    public static ICollection<QUAVAZOParameterValue> ResolveOrThrow(ElementReference reference, IVSFElement element)
    {
        var result = Resolve(reference, element);
        if (!result.IsValid)
        {
            // Every error is joined with "; " so the exception message lists all missing
            // parameters, not just the first.
            var errorMessages = string.Join("; ", result.Errors.Select(e => e.ToString()));
            throw new InvalidOperationException($"Parameter validation failed: {errorMessages}");
        }
        return result.Parameters;
    }

    /// <summary>
    /// Async resolution with DSL expression evaluation for default values.
    /// </summary>
    /// <param name="reference">The element reference containing provided parameter values.</param>
    /// <param name="element">The element containing parameter definitions.</param>
    /// <param name="dslEngine">The DSL engine for expression evaluation.</param>
    /// <param name="baseContext">Optional evaluation context for expressions.</param>
    /// <returns>Parameter resolution result with resolved values and any errors.</returns>
    public static async Task<ParameterResolutionResult> ResolveWithDslAsync(
        ElementReference reference,
        IVSFElement element,
        QuavazoDslEngine dslEngine,
        QuavazoEvaluationContext baseContext)
    {
        if (element == null) throw new ArgumentNullException(nameof(element));

        var result = new ParameterResolutionResult();
        var providedParams = reference?.Parameters ?? new List<QUAVAZOParameterValue>();
        var parameterDefs = element.Parameters ?? new List<QUAVAZOParameter>();

        // First pass: collect all resolved values
        var resolvedValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        // Defaults are held back until every supplied value is known, so a default expression can
        // refer to any supplied parameter whatever its declaration order.
        var pendingDefaults = new List<(QUAVAZOParameter ParamDef, string DefaultValue)>();

        foreach (var paramDef in parameterDefs)
        {
            var provided = providedParams.FirstOrDefault(p => string.Equals(p.Code, paramDef.Code, StringComparison.OrdinalIgnoreCase));

            if (provided != null && !IsValueEmpty(provided.Value))
            {
                resolvedValues[paramDef.Code] = provided.Value;
            }
            else if (HasDefault(paramDef))
            {
                pendingDefaults.Add((paramDef, GetDefaultValue(paramDef)));
            }
            else if (IsRequired(paramDef))
            {
                result.Errors.Add(new ParameterValidationError
                {
                    ParameterCode = paramDef.Code,
                    Message = $"Required parameter '{paramDef.Code}' is not provided and has no default.",
                    ErrorType = ParameterErrorType.Required
                });
            }
        }

        // Second pass: evaluate defaults that may contain expressions
        if (pendingDefaults.Count > 0)
        {
            // When a context is passed in, the parameters set below are written into that
            // caller-owned instance.
            var evalContext = baseContext ?? new QuavazoEvaluationContext();
            // Add already resolved parameters to context
            foreach (var kv in resolvedValues)
            {
                evalContext.SetParameter(kv.Key, kv.Value);
            }

            // Defaults are evaluated in declaration order, so a default can see earlier defaults
            // but not later ones.
            foreach (var (paramDef, defaultValue) in pendingDefaults)
            {
                object resolvedValue = defaultValue;
                
                // Try to evaluate the default as an expression
                if (dslEngine != null && !string.IsNullOrWhiteSpace(defaultValue))
                {
                    // Any evaluation failure, including a plain literal that does not parse as an
                    // expression, keeps the raw default string.
                    try
                    {
                        // Use Evaluate() for synchronous evaluation of simple expressions
                        resolvedValue = await Task.FromResult<object>(dslEngine.Evaluate(defaultValue, evalContext));
                    }
                    catch
                    {
                        // If evaluation fails, use the raw default value
                        resolvedValue = defaultValue;
                    }
                }

                // Result order follows the dictionary, so supplied values and defaults can come
                // out in a different order than the declarations.
                resolvedValues[paramDef.Code] = resolvedValue;
                // Make this available for subsequent default evaluations
                evalContext.SetParameter(paramDef.Code, resolvedValue);
            }
        }

        // Build result parameters
        foreach (var kv in resolvedValues)
        {
            result.Parameters.Add(new QUAVAZOParameterValue { Code = kv.Key, Value = kv.Value });
        }

        return result;
    }

    /// <summary>
    /// Gets a parameter value from resolved parameters.
    /// </summary>
    /// <param name="parameters">The resolved parameters.</param>
    /// <param name="code">The parameter code.</param>
    /// <returns>The parameter value, or null if not found.</returns>
    public static object GetParameterValue(QUAVAZOParameters parameters, string code)
    {
        return parameters?.FirstOrDefault(p => string.Equals(p.Code, code, StringComparison.OrdinalIgnoreCase))?.Value;
    }

    /// <summary>
    /// Gets a parameter value as a string from resolved parameters.
    /// </summary>
    /// <param name="parameters">The resolved parameters.</param>
    /// <param name="code">The parameter code.</param>
    /// <returns>The parameter value as a string, or null if not found.</returns>
    public static string GetParameterStringValue(QUAVAZOParameters parameters, string code)
    {
        var value = GetParameterValue(parameters, code);
        // A non-string value is converted with ToString, so numbers and booleans come back in
        // their default text form.
        return value as string ?? value?.ToString();
    }

    /// <summary>
    /// Gets a parameter value as an object with a default fallback.
    /// Useful for array/collection parameters and other types that don't have specific extension methods.
    /// </summary>
    /// <param name="parameters">The resolved parameters.</param>
    /// <param name="code">The parameter code.</param>
    /// <param name="defaultValue">Default value if not found or is null.</param>
    /// <returns>The parameter value, or defaultValue if not found/null.</returns>
    public static object GetParameterValue(QUAVAZOParameters parameters, string code, object defaultValue)
    {
        return GetParameterValue(parameters, code) ?? defaultValue;
    }

    private static bool IsValueEmpty(object value)
    {
        // Only null and the empty string count as empty; whitespace is a real value.
        if (value == null) return true;
        if (value is string s) return string.IsNullOrEmpty(s);
        return false;
    }

    /// <summary>
    /// Gets a parameter value as an integer.
    /// </summary>
    public static int? GetParameterValueAsInt(QUAVAZOParameters parameters, string code)
    {
        var value = GetParameterValue(parameters, code);
        if (value is int i) return i;
        // Non-int values are parsed from their ToString text with current-culture rules, so "12"
        // gives 12 and "12.5" gives null.
        if (value != null && int.TryParse(value.ToString(), out var parsed)) return parsed;
        return null;
    }

    /// <summary>
    /// Gets a parameter value as a decimal.
    /// </summary>
    public static decimal? GetParameterValueAsDecimal(QUAVAZOParameters parameters, string code)
    {
        var value = GetParameterValue(parameters, code);
        if (value is decimal d) return d;
        // Parsing uses the current culture, so a decimal separator in the text must match that
        // culture.
        if (value != null && decimal.TryParse(value.ToString(), out var parsed)) return parsed;
        return null;
    }

    /// <summary>
    /// Gets a parameter value as a boolean.
    /// </summary>
    public static bool? GetParameterValueAsBool(QUAVAZOParameters parameters, string code)
    {
        var value = GetParameterValue(parameters, code);
        if (value is bool b) return b;
        if (value != null && bool.TryParse(value.ToString(), out var parsed)) return parsed;
        return null;
    }

    /// <summary>
    /// Gets a parameter value as an enum, or null if the value cannot be parsed.
    /// </summary>
    /// <typeparam name="T">The enum type.</typeparam>
    /// <param name="parameters">The resolved parameters.</param>
    /// <param name="code">The parameter code.</param>
    /// <returns>The enum value, or null if not found or cannot be parsed.</returns>
    public static T? GetParameterValueAsEnum<T>(QUAVAZOParameters parameters, string code) where T : struct, Enum
    {
        var value = GetParameterValue(parameters, code);
        if (value == null) return null;
        if (value is T typed) return typed;
        
        // Try parsing as enum name (with or without namespace prefix like "FileType." or "ResourceTypeDefinition.")
        var valueStr = value.ToString();
        // Anything before the last dot is dropped, so "FileType.Pdf" is parsed as "Pdf".
        var lastDotIndex = valueStr.LastIndexOf('.');
        if (lastDotIndex >= 0)
        {
            valueStr = valueStr.Substring(lastDotIndex + 1);
        }
        
        // Enum.TryParse also accepts numeric text, so "3" succeeds even when 3 is not a named
        // member.
        if (Enum.TryParse<T>(valueStr, ignoreCase: true, out var parsed))
            return parsed;
        
        return null;
    }

    /// <summary>
    /// Gets a parameter value as an enum, or returns the default value if not found.
    /// </summary>
    /// <typeparam name="T">The enum type.</typeparam>
    /// <param name="parameters">The resolved parameters.</param>
    /// <param name="code">The parameter code.</param>
    /// <param name="defaultValue">Default value if not found or cannot be parsed.</param>
    /// <returns>The enum value, or defaultValue if not found/cannot be parsed.</returns>
    public static T GetParameterValueAsEnum<T>(QUAVAZOParameters parameters, string code, T defaultValue) where T : struct, Enum
    {
        return GetParameterValueAsEnum<T>(parameters, code) ?? defaultValue;
    }

    private static bool IsRequired(QUAVAZOParameter paramDef)
    {
        return paramDef.Required;
    }

    private static bool HasDefault(QUAVAZOParameter paramDef)
    {
        // Only the first default entry is checked, so a list whose first entry is empty counts as
        // having no default.
        return paramDef.Default?.Values != null && paramDef.Default.Values.Count > 0 
            && !string.IsNullOrEmpty(paramDef.Default.Values[0]);
    }

    private static string GetDefaultValue(QUAVAZOParameter paramDef)
    {
        if (paramDef.Default?.Values == null || paramDef.Default.Values.Count == 0)
            return null;

        // Multi-select defaults with several entries become one comma-joined string, e.g.
        // ["A","B"] gives "A,B".
        if (paramDef.IsMultiSelect && paramDef.Default.Values.Count > 1)
            return string.Join(",", paramDef.Default.Values);

        return paramDef.Default.Values[0];
    }

    // Properties that belong to the element, not the top-level resource
    private static readonly HashSet<string> TemplateExcludeProperties = 
        new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "code", "name", "description", "status", "parameters",
            "parameterGroups", "outputs", "constraints", "defaults",
            "fields", "derivesFrom", "provider", "uid", "id", "revision",
            "customFields", "customFieldList", "agentInstructions",
            "resourceEditorType"
        };

    /// <summary>
    /// Matches a value that is only one placeholder, e.g. "{{Size}}", so the parameter's own type
    /// can be kept.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex ExactPlaceholderRegex = 
        new System.Text.RegularExpressions.Regex(@"^\{\{(\w+)\}\}$", 
            System.Text.RegularExpressions.RegexOptions.Compiled);
    
    private static readonly System.Text.RegularExpressions.Regex AnyPlaceholderRegex = 
        new System.Text.RegularExpressions.Regex(@"\{\{(\w+)\}\}", 
            System.Text.RegularExpressions.RegexOptions.Compiled);
    
    /// <summary>
    /// Only a single dotted pair of word characters qualifies; "A.B.C" or values with spaces are
    /// left untouched.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex EnumReferenceRegex =
        new System.Text.RegularExpressions.Regex(@"^(\w+)\.(\w+)$", 
            System.Text.RegularExpressions.RegexOptions.Compiled);

    /// <summary>
    /// Merges an element definition with a resource's parameters and overlay values
    /// to produce a resolved JSON string. The element provides the base (defaults, fields,
    /// parameter declarations); the resource provides parameter values, its own non-element
    /// properties, and overrides.
    /// 
    /// This method uses JSON-level merging rather than C# model round-tripping to avoid
    /// type mismatches (e.g., populated list vs null on element subclasses).
    /// </summary>
    /// <param name="jsonResource">The resource JSON string (must contain "elementCode").</param>
    /// <param name="solution">The resolved solution containing the element definition.</param>
    /// <param name="jsonSettings">Optional Newtonsoft.Json serializer settings for type conversions.</param>
    /// <returns>Resolved JSON string with element + resource merged, or the original if element not found.</returns>
    public static string ApplyElementTemplateMerge(string jsonResource, ResolvedSolution solution, JsonSerializerSettings jsonSettings = null)
    {
        // Any input that cannot be merged, or any exception below, returns the original JSON
        // unchanged, so callers cannot tell a failed merge from a resource with no element.
        if (string.IsNullOrEmpty(jsonResource) || solution == null)
            return jsonResource;

        try
        {
            // 1. Parse the resource JSON
            var resourceObj = JObject.Parse(jsonResource);

            // 2. Extract element code
            var elementCode = GetPropertyCaseInsensitive(resourceObj, "elementCode")?.ToString();
            if (string.IsNullOrEmpty(elementCode))
                return jsonResource;

            // 3. Look up element definition
            var element = solution.GetElementByElementCode(elementCode);
            if (element == null) return jsonResource;

            // 4. Extract parameters from resource JSON
            var parameters = ExtractParametersFromJson(resourceObj);

            // 5. Resolve parameter values using the existing C# resolver
            var reference = new ElementReference
            {
                ElementCode = elementCode,
                Parameters = parameters
            };
            // Resolution errors are ignored here; missing required parameters simply leave their
            // placeholders unresolved.
            var resolvedResult = Resolve(reference, element);

            // 6. Serialize element with same settings that would be used for output
            var jsonSerializer = jsonSettings != null
                ? JsonSerializer.Create(jsonSettings)
                : JsonSerializer.CreateDefault();

            // The serializer settings decide property-name casing on the element side, which must
            // match the resource's casing for the overlay checks to line up.
            var elementObj = JObject.FromObject(element, jsonSerializer);

            // 7. Merge: element provides base, resource overlays
            var resolvedObj = ApplyElementTemplate(elementObj, resolvedResult.Parameters, resourceObj);

            // 8. Resolve enum references (e.g., DataType.Integer → 1)
            if (solution.DataDictionary != null)
                ResolveEnumReferences(resolvedObj, solution.DataDictionary);

            // Output is always re-serialized indented, even when nothing from the element was
            // added.
            return resolvedObj.ToString(Newtonsoft.Json.Formatting.Indented);
        }
        catch
        {
            return jsonResource;
        }
    }

    /// <summary>Gets a property from a JObject, trying PascalCase then camelCase.</summary>
    private static JToken GetPropertyCaseInsensitive(JObject obj, string propertyName)
    {
        var result = obj[propertyName];
        if (result != null) return result;

        // Try PascalCase: "code" → "Code"
        var pascalName = char.ToUpperInvariant(propertyName[0]) + propertyName.Substring(1);
        result = obj[pascalName];
        if (result != null) return result;

        // Try camelCase: "Code" → "code"
        var camelName = char.ToLowerInvariant(propertyName[0]) + propertyName.Substring(1);
        result = obj[camelName];
        return result;
    }

    /// <summary>
    /// Extracts parameter values from the resource JSON, handling both dict and list formats.
    /// </summary>
    private static ICollection<QUAVAZOParameterValue> ExtractParametersFromJson(JObject resourceObj)
    {
        var result = new List<QUAVAZOParameterValue>();
        var paramsToken = GetPropertyCaseInsensitive(resourceObj, "parameters");
        // Any other token type, such as a string, yields no parameters.
        if (paramsToken == null) return result;

        // Dict format: { "key": "value", ... }
        if (paramsToken is JObject paramsDict)
        {
            foreach (var prop in paramsDict.Properties())
            {
                result.Add(new QUAVAZOParameterValue
                {
                    Code = prop.Name,
                    Value = prop.Value.Type == JTokenType.Null ? null : prop.Value.ToObject<object>()
                });
            }
        }
        // List format: [ { "code": "key", "value": "value" }, ... ]
        else if (paramsToken is JArray paramsList)
        {
            // Non-object array items are skipped.
            foreach (var item in paramsList.OfType<JObject>())
            {
                var code = GetPropertyCaseInsensitive(item, "code")?.ToString();
                var valueToken = GetPropertyCaseInsensitive(item, "value");

                // Items without a code are dropped; an item with a code but no value gets a null
                // value.
                if (code != null)
                {
                    result.Add(new QUAVAZOParameterValue
                    {
                        Code = code,
                        Value = valueToken?.Type == JTokenType.Null ? null : valueToken?.ToObject<object>()
                    });
                }
            }
        }

        return result;
    }

    // --- JSON-level merge helpers ---

    /// <summary>
    /// Merges element and resource JSON:
    ///   1. Start with the resource as base (resource values win)
    ///   2. Fill in element properties the resource lacks, skipping element-only properties
    ///   3. Resolve {{paramCode}} placeholders in element values using resolved parameter values
    ///   4. Add resolved parameters not consumed by placeholders as camelCase properties the resource lacks
    /// </summary>
    public static JObject ApplyElementTemplate(
        JObject elementJson,
        ICollection<QUAVAZOParameterValue> resolvedParameters,
        JObject resourceJson)
    {
        if (elementJson == null) throw new System.ArgumentNullException(nameof(elementJson));
        if (resourceJson == null) throw new System.ArgumentNullException(nameof(resourceJson));

        // 1. Clone resource as base
        var resolved = resourceJson.DeepClone() as JObject;

        // 2. Build parameter value lookup
        var paramLookup = BuildParameterLookup(resolvedParameters);

        // 3. Track which parameter codes are consumed by placeholders
        var consumedParams = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // 4. Merge element values as fallback with placeholder resolution
        foreach (var prop in elementJson.Properties())
        {
            // Exclusion is case-insensitive, so "Code" and "code" are both skipped.
            if (TemplateExcludeProperties.Contains(prop.Name))
                continue;

            // Resource already has this property — no merge
            if (resolved[prop.Name] != null)
                continue;

            // Element provides it — resolve placeholders inline
            var resolvedValue = ResolveElementValue(prop.Value, paramLookup, consumedParams);
            // An exact placeholder with no value yields a JSON null token, not C# null, so the
            // property is still written as null.
            if (resolvedValue != null)
                resolved[prop.Name] = resolvedValue;
        }

        // 5. Include extra resource parameters not consumed by element placeholders
        if (resolvedParameters != null)
        {
            foreach (var param in resolvedParameters)
            {
                // Skip if consumed by element placeholder
                if (consumedParams.Contains(param.Code))
                    continue;

                // Convert PascalCase code to camelCase
                var camelCode = ToCamelCase(param.Code);
                
                // Skip if resource already has this property
                if (resolved[camelCode] != null)
                    continue;

                // Supplied and default values are added, so a parameter can appear both in
                // "parameters" and as a top-level property.
                resolved[camelCode] = ToJToken(param.Value);
            }
        }

        return resolved;
    }

    /// <summary>
    /// Resolves a JToken that may contain {{ParamCode}} placeholders.
    /// If the entire string is a single placeholder, returns the resolved value
    /// (preserving type) or null if unresolved.
    /// If placeholders are embedded in a larger string, performs string interpolation.
    /// </summary>
    private static JToken ResolveElementValue(
        JToken value,
        Dictionary<string, object> paramLookup,
        HashSet<string> consumedParams)
    {
        if (value == null || value.Type == JTokenType.Null)
            return value;

        if (value.Type == JTokenType.String)
        {
            var strValue = value.Value<string>();
            if (string.IsNullOrEmpty(strValue))
                return value;

            // Check if the entire string is exactly one placeholder
            var exactMatch = ExactPlaceholderRegex.Match(strValue);
            if (exactMatch.Success)
            {
                var paramCode = exactMatch.Groups[1].Value;
                // Marked consumed even when no value exists, so an unresolved parameter is never
                // re-added as a top-level property.
                consumedParams.Add(paramCode);
                if (paramLookup.TryGetValue(paramCode, out var resolved))
                    return ToJToken(resolved);
                // Unresolved placeholder becomes null
                return JValue.CreateNull();
            }

            // Check for embedded placeholders
            if (AnyPlaceholderRegex.IsMatch(strValue))
            {
                var result = AnyPlaceholderRegex.Replace(strValue, match =>
                {
                    var paramCode = match.Groups[1].Value;
                    consumedParams.Add(paramCode);
                    if (paramLookup.TryGetValue(paramCode, out var resolved))
                        return resolved?.ToString() ?? "";
                    return "";
                });
                return new JValue(result);
            }

            return value;
        }

        // Arrays, objects, numbers, booleans pass through unchanged
        return value;
    }

    private static Dictionary<string, object> BuildParameterLookup(ICollection<QUAVAZOParameterValue> resolvedParameters)
    {
        var lookup = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        if (resolvedParameters == null) return lookup;
        foreach (var param in resolvedParameters)
        {
            // With duplicate codes differing only in case, the last one wins.
            if (param.Code != null)
                lookup[param.Code] = param.Value;
        }
        return lookup;
    }

    private static JToken ToJToken(object value)
    {
        if (value == null) return JValue.CreateNull();
        // Tokens are cloned so the same value placed in several properties does not share one
        // parent.
        if (value is JToken token) return token.DeepClone();
        return JToken.FromObject(value);
    }

    /// <summary>
    /// Converts a code to camelCase. If already camelCase, returns as-is.
    /// Simple implementation — handles any C# identifier.
    /// </summary>
    private static string ToCamelCase(string code)
    {
        if (string.IsNullOrEmpty(code)) return code;
        // Only the first character is lowered, e.g. "MaxRows" gives "maxRows" and "URL" gives
        // "uRL".
        if (char.IsLower(code[0])) return code; // already camelCase
        return char.ToLowerInvariant(code[0]) + code.Substring(1);
    }

    /// <summary>
    /// Walks the JSON tree and replaces string values containing "EnumTypeName.ValueName"
    /// with the integer value from the data dictionary.
    /// </summary>
    private static void ResolveEnumReferences(JObject obj, IDataDictionary dataDictionary)
    {
        // Only top-level string properties are converted; nested objects and arrays are not
        // walked.
        foreach (var prop in obj.Properties().ToList()) // ToList to allow modification during enumeration
        {
            if (prop.Value.Type != JTokenType.String)
                continue;

            var strValue = prop.Value.Value<string>();
            if (TryResolveEnumReference(strValue, dataDictionary, out var enumValue))
            {
                obj[prop.Name] = new JValue(enumValue);
            }
        }
    }

    /// <summary>
    /// Tries to resolve a string value of the form EnumType.ValueName as an enum reference.
    /// Returns true and sets result to the integer value if the enum type and value are known.
    /// </summary>
    private static bool TryResolveEnumReference(string value, IDataDictionary dataDictionary, out int result)
    {
        result = 0;

        if (string.IsNullOrEmpty(value))
            return false;

        var match = EnumReferenceRegex.Match(value);
        if (!match.Success)
            return false;

        var enumTypeName = match.Groups[1].Value;
        var valueName = match.Groups[2].Value;

        // If the left side is a known enum type, use qualified resolution
        if (dataDictionary.TryGetEnumType(enumTypeName, out var enumType))
        {
            var enumValue = enumType.EnumValues?.FirstOrDefault(v =>
                string.Equals(v.Label, valueName, StringComparison.OrdinalIgnoreCase));
            if (enumValue == null)
                return false;
            result = enumValue.Value;
            return true;
        }

        return false;
    }
}
