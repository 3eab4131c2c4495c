using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace QUAVAZO.DSL.Runtime.Functions;

/// <summary>
/// Small helpers shared by the DSL function implementations.
/// </summary>
public static class FunctionHelpers
{
    /// <summary>
    /// Resolves simple dot-separated property paths against objects, dictionaries or properties.
    /// This intentionally does a minimal reflection-based resolution (case-insensitive) and returns
    /// null when the property cannot be found. It is not an expression evaluator.
    /// </summary>
    public static object? SimplePathResolve(object root, string path)
    {
        // Each segment looks up a generic dictionary, then a non-generic dictionary, then a public
        // property, then a public field. Property and field names ignore case, but dictionary keys
        // are matched exactly.
        if (root == null || string.IsNullOrWhiteSpace(path)) return null;

        var parts = path.Split('.');
        object? current = root;

        foreach (var part in parts)
        {
            // A null value partway along the path ends the lookup with null instead of throwing.
            if (current == null) return null;

            if (current is IDictionary<string, object?> dict)
            {
                if (!dict.TryGetValue(part, out var val))
                    return null;
                current = val;
                continue;
            }

            if (current is IDictionary nonGenericDict)
            {
                if (!nonGenericDict.Contains(part)) return null;
                current = nonGenericDict[part];
                continue;
            }

            var type = current.GetType();
            var prop = type.GetProperty(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (prop != null)
            {
                current = prop.GetValue(current);
                continue;
            }

            var field = type.GetField(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (field != null)
            {
                current = field.GetValue(current);
                continue;
            }

            return null;
        }

        return current;
    }

    public static bool IsTruthy(object? val)
    {
        if (val == null) return false;
        if (val is bool b) return b;
        if (IsNumeric(val))
        {
            // A numeric value is truthy when nonzero. A value that cannot convert to decimal is a
            // NaN, which counts as false, or a float beyond the decimal range, which is nonzero.
            try { return Convert.ToDecimal(val) != 0; } catch { return !double.IsNaN(Convert.ToDouble(val)); }
        }
        if (val is string s) return !string.IsNullOrEmpty(s);
        if (val is IEnumerable en)
        {
            // An enumerable is truthy if it yields at least one element. Strings are handled
            // before this check.
            foreach (var _ in en) return true;
            return false;
        }
        return true;
    }

    public static bool IsNumeric(object? v)
    {
        return v is byte || v is sbyte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong || v is float || v is double || v is decimal;
    }

    public static bool TryToDecimal(object? val, out decimal result)
    {
        result = 0m;
        if (val == null) return false;

        try
        {
            if (val is decimal d) { result = d; return true; }
            // Converting a double or float outside decimal's range throws OverflowException, which
            // the catch turns into false.
            if (val is double db) { result = (decimal)db; return true; }
            if (val is float f) { result = (decimal)f; return true; }
            if (val is int i) { result = i; return true; }
            if (val is long l) { result = l; return true; }
            if (val is short sh) { result = sh; return true; }
            if (val is byte b) { result = b; return true; }

            // Other types, including numeric strings, go through Convert, which uses the current
            // culture.
            result = Convert.ToDecimal(val);
            return true;
        }
        catch
        {
            return false;
        }
    }

    public static int ToInt(object? v)
    {
        if (v == null) throw new InvalidOperationException("Value cannot be null.");
        // The checked cast throws OverflowException for longs outside the int range.
        if (v is long l) return checked((int)l);
        if (v is int i) return i;
        if (v is short sh) return sh;
        if (v is byte b) return b;
        // The decimal cast truncates: 2.9 gives 2.
        if (v is decimal dec) return (int)dec;
        return Convert.ToInt32(v);
    }
}
