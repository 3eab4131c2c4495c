/*
 * Aggregates numbers from a collection passed as args[0], using a dot path in args[1]. Each
 * non-null item goes through FunctionHelpers.SimplePathResolve, and only values that TryToDecimal
 * converts take part. On bad arguments, Sum and Avg return decimal zero and Min and Max return
 * null. Count returns a long and counts either items or truthy values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QUAVAZO.DSL.Runtime.Functions;

/// <summary>
/// Implements aggregate functions: SUM, AVG, MIN, MAX, COUNT
/// Each function aggregates values from a collection based on a property name.
/// </summary>
public static class AggregateFunctions
{
    public static object? Sum(object?[] args)
    {
        // Fewer than two arguments, a first argument that is not enumerable, or a blank path all
        // give 0 rather than an error.
        if (args == null || args.Length < 2)
            return decimal.Zero;

        if (!(args[0] is IEnumerable items))
            return decimal.Zero;

        string propertyPath = Convert.ToString(args[1]);
        if (string.IsNullOrWhiteSpace(propertyPath))
            return decimal.Zero;

        decimal sum = 0m;
        foreach (var item in items)
        {
            if (item == null) continue;

            var val = FunctionHelpers.SimplePathResolve(item, propertyPath);
            // Null and non-convertible values are skipped, so items lacking the path simply drop
            // out of the total.
            if (val != null && FunctionHelpers.TryToDecimal(val, out var dec))
                sum += dec;
        }

        return sum;
    }

    public static object? Avg(object?[] args)
    {
        if (args == null || args.Length < 2)
            return decimal.Zero;

        if (!(args[0] is IEnumerable items))
            return decimal.Zero;

        string propertyPath = Convert.ToString(args[1]);
        if (string.IsNullOrWhiteSpace(propertyPath))
            return decimal.Zero;

        decimal sum = 0m;
        var count = 0;

        foreach (var item in items)
        {
            if (item == null) continue;

            var val = FunctionHelpers.SimplePathResolve(item, propertyPath);
            if (val != null && FunctionHelpers.TryToDecimal(val, out var dec))
            {
                sum += dec;
                count++;
            }
        }

        // The divisor counts only converted values, not all items. Values 2, "x" and 4 give 6 / 2
        // = 3. With nothing convertible, the result is 0 instead of a division by zero.
        return count > 0 ? sum / count : decimal.Zero;
    }

    public static object? Min(object?[] args)
    {
        if (args == null || args.Length < 2)
            return null;

        if (!(args[0] is IEnumerable items))
            return null;

        string propertyPath = Convert.ToString(args[1]);
        if (string.IsNullOrWhiteSpace(propertyPath))
            return null;

        decimal? min = null;

        foreach (var item in items)
        {
            if (item == null) continue;

            var val = FunctionHelpers.SimplePathResolve(item, propertyPath);
            if (val != null && FunctionHelpers.TryToDecimal(val, out var dec))
            {
                // The first convertible value seeds min because the nullable starts empty. Later
                // values replace it only when strictly smaller.
                if (!min.HasValue || dec < min.Value)
                    min = dec;
            }
        }

        // Null here means no item produced a number, which lets callers tell empty input apart
        // from a real minimum of 0.
        return min.HasValue ? (object?)min.Value : null;
    }

    public static object? Max(object?[] args)
    {
        if (args == null || args.Length < 2)
            return null;

        if (!(args[0] is IEnumerable items))
            return null;

        string propertyPath = Convert.ToString(args[1]);
        if (string.IsNullOrWhiteSpace(propertyPath))
            return null;

        decimal? max = null;

        foreach (var item in items)
        {
            if (item == null) continue;

            var val = FunctionHelpers.SimplePathResolve(item, propertyPath);
            if (val != null && FunctionHelpers.TryToDecimal(val, out var dec))
            {
                if (!max.HasValue || dec > max.Value)
                    max = dec;
            }
        }

        // Same rule as Min: null only when no item produced a number.
        return max.HasValue ? (object?)max.Value : null;
    }

    public static object? Count(object?[] args)
    {
        // Only a null or empty argument list is rejected, because the path argument is optional.
        if (args == null || args.Length == 0)
            return 0L;

        if (!(args[0] is IEnumerable items))
            return 0L;

        string? propertyPath = null;
        if (args.Length >= 2 && args[1] != null)
            propertyPath = Convert.ToString(args[1]);

        long count = 0;

        foreach (var item in items)
        {
            if (item == null) continue;

            // With no path, or a blank one, every non-null item counts. With a path, only truthy
            // values count, so flags true, false and true give 2, while 0, empty strings and
            // missing paths are not counted.
            if (string.IsNullOrWhiteSpace(propertyPath))
            {
                count++;
            }
            else
            {
                var val = FunctionHelpers.SimplePathResolve(item, propertyPath);
                if (FunctionHelpers.IsTruthy(val))
                    count++;
            }
        }

        return count;
    }
}
