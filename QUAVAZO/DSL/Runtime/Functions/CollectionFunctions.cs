/*
 * Answers membership questions over DSL collections and returns boxed booleans. ResolveItemValue
 * reduces each item to a comparable value: the given member path, else a dictionary's Code entry,
 * else the item itself. ContainsAny and ContainsAll compare those values as strings without case.
 * Contains wraps its single value and delegates to ContainsAll. Any stops at the first truthy
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QUAVAZO.DSL.Runtime.Functions;

public static class CollectionFunctions
{
    private const string DefaultMemberProperty = "Code";

    /// <summary>
    /// An explicit path wins even when it resolves to null. Without one, dictionaries yield their
    /// Code entry if present. Anything else, including dictionaries without that key, is returned
    /// whole, so a list of plain strings compares by the strings themselves.
    /// </summary>
    private static object? ResolveItemValue(object item, string? memberPath)
    {
        if (!string.IsNullOrWhiteSpace(memberPath))
        {
            return FunctionHelpers.SimplePathResolve(item, memberPath!);
        }

        if (item is IDictionary<string, object?> dict)
        {
            if (dict.TryGetValue(DefaultMemberProperty, out var codeVal))
            {
                return codeVal;
            }
        }
        else if (item is IDictionary nonGenericDict)
        {
            if (nonGenericDict.Contains(DefaultMemberProperty))
            {
                return nonGenericDict[DefaultMemberProperty];
            }
        }

        return item;
    }

    public static object? Any(object?[] args)
    {
        if (args == null || args.Length == 0) return false;

        // A string is tested for emptiness here; otherwise the IEnumerable branch below would walk
        // its characters.
        if (args[0] is string str)
        {
            return !string.IsNullOrEmpty(str);
        }

        if (!(args[0] is IEnumerable items)) return false;
        
        string? propertyPath = null;
        if (args.Length >= 2 && args[1] != null)
        {
            propertyPath = Convert.ToString(args[1]);
        }

        foreach (var item in items)
        {
            string? itemPath = propertyPath;
            // A blank path or "it" means the item itself. An "it." prefix is stripped, so
            // "it.Active" and "Active" both resolve Active on each item.
            if (!string.IsNullOrWhiteSpace(propertyPath) && 
                !string.Equals(propertyPath, "it", StringComparison.OrdinalIgnoreCase))
            {
                itemPath = propertyPath!.StartsWith("it.", StringComparison.OrdinalIgnoreCase) 
                    ? propertyPath.Substring(3) 
                    : propertyPath;
            }
            else
            {
                itemPath = null;
            }

            var val = ResolveItemValue(item, itemPath);
            // Returns at the first truthy value, so an empty collection gives false.
            if (FunctionHelpers.IsTruthy(val)) return true;
        }

        return false;
    }

    public static object? ContainsAny(object?[] args)
    {
        if (args == null || args.Length < 2) return false;

        if (!(args[0] is IEnumerable collection)) return false;
        if (!(args[1] is IEnumerable items)) return false;

        string? propertyPath = null;
        if (args.Length >= 3 && args[2] != null)
            propertyPath = Convert.ToString(args[2]);

        // Needles become strings in a case-insensitive set, with null needles dropped.
        var inputValues = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var item in items)
        {
            if (item != null)
                inputValues.Add(Convert.ToString(item) ?? "");
        }

        // With no usable needles nothing can match, so the collection is not scanned.
        if (inputValues.Count == 0) return false;

        foreach (var item in collection)
        {
            if (item == null) continue;

            var itemValue = ResolveItemValue(item, propertyPath);

            var s = Convert.ToString(itemValue);
            // Values are compared by their string form, so a number 5 in the collection matches a
            // needle "5".
            if (s != null && inputValues.Contains(s))
                return true;
        }

        return false;
    }

    public static object? ContainsAll(object?[] args)
    {
        if (args == null || args.Length < 2) return false;

        if (!(args[0] is IEnumerable collection)) return false;
        if (!(args[1] is IEnumerable items)) return false;

        string? propertyPath = null;
        if (args.Length >= 3 && args[2] != null)
            propertyPath = Convert.ToString(args[2]);

        // Each collection value is removed from the set of required values, and the method
        // succeeds once the set is empty. Needles A and b against codes B, a, c empty the set
        // after the second item.
        var missing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var item in items)
        {
            if (item != null)
                missing.Add(Convert.ToString(item) ?? "");
        }

        // An empty needle list counts as satisfied, the opposite of ContainsAny.
        if (missing.Count == 0) return true;

        foreach (var item in collection)
        {
            if (item == null) continue;

            var itemValue = ResolveItemValue(item, propertyPath);

            var s = Convert.ToString(itemValue);
            if (s != null) missing.Remove(s);
            if (missing.Count == 0) return true;
        }

        return false;
    }

    public static object? Contains(object?[] args)
    {
        if (args == null || args.Length < 2) return false;
        
        // Contains(collection, value) works like ContainsAll with a single value
        var argsForAny = new object?[] { args[0], new[] { args[1] }, args.Length >= 3 ? args[2] : null };
        // The value is wrapped in a one-element array, and the optional member path is passed
        // through as the third argument.
        return ContainsAll(argsForAny);
    }
}
