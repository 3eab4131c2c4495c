using QUAVAZO.DSL.Runtime.Functions;

/// <summary>
/// Static QUAVAZO built-in function dispatcher. Pure utilities (CollectionFunctions,
/// DateFunctions, AggregateFunctions) live in <see cref="QUAVAZO.DSL.Runtime.Functions"/>.
/// </summary>
public static class QUAVAZOBuiltinFunctions
{
    /// <summary>
    /// Invokes a built-in function by name.
    /// </summary>
    public static object Invoke(string name, object[] args)
    {
        // Null, empty and whitespace-only names fail here, before the switch, so Trim and
        // ToUpperInvariant never see null.
        if (string.IsNullOrWhiteSpace(name))
            throw new System.InvalidOperationException("Function name cannot be empty.");

        // Matching is case-insensitive and ignores surrounding whitespace, so " sum " and "Sum"
        // both reach AggregateFunctions.Sum.
        switch (name.Trim().ToUpperInvariant())
        {
            // Date functions
            case "CURRENT_DATE_OFFSET": return DateFunctions.CurrentDateOffset(args);
            case "DAYS_SINCE":          return DateFunctions.DaysSince(args);
            case "DAYS_UNTIL":          return DateFunctions.DaysUntil(args);
            case "GETSTARTDATEFROMPERIOD": return DateFunctions.GetStartDateFromPeriod(args);

            // Collection functions
            case "ANY":         return CollectionFunctions.Any(args);
            // Each name is an exact case label, so "CONTAINS" never captures "CONTAINSANY" or
            // "CONTAINSALL" whatever the order.
            case "CONTAINSANY": return CollectionFunctions.ContainsAny(args);
            case "CONTAINSALL": return CollectionFunctions.ContainsAll(args);
            case "CONTAINS":    return CollectionFunctions.Contains(args);

            // Aggregate functions
            case "SUM":   return AggregateFunctions.Sum(args);
            case "AVG":   return AggregateFunctions.Avg(args);
            case "MIN":   return AggregateFunctions.Min(args);
            case "MAX":   return AggregateFunctions.Max(args);
            case "COUNT": return AggregateFunctions.Count(args);

            default:
                // The message shows the name as passed in, untrimmed and in its original case.
                throw new System.InvalidOperationException($"Unknown function: {name}");
        }
    }

    /// <summary>
    /// Special invoker for ANY(collection[, memberPath]). Receives the IEnumerable
    /// and an optional member path and delegates to CollectionFunctions.Any.
    /// </summary>
    public static object InvokeAny(System.Collections.IEnumerable col, string memberPathOrNull) =>
        CollectionFunctions.Any(new object[] { col, memberPathOrNull! });
}
