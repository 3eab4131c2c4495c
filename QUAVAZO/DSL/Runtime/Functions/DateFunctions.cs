using System;
using System.Globalization;
using System.Xml;

namespace QUAVAZO.DSL.Runtime.Functions;

/// <summary>
/// Implements relative-time and ISO 8601 duration helper functions.
/// </summary>
public static class DateFunctions
{
    /// <summary>
    /// Computes a UTC date relative to the current time.
    /// Supported signatures:
    ///   CURRENT_DATE_OFFSET(months : number)
    ///   CURRENT_DATE_OFFSET(unit : string, value : number)
    ///
    /// The <c>unit</c> argument uses DSL-style unit names such as
    /// <c>DAY</c>/<c>DAYS</c>, <c>MONTH</c>/<c>MONTHS</c>, <c>YEAR</c>/<c>YEARS</c>.
    /// </summary>
    public static object? CurrentDateOffset(object?[]? args)
    {
        // Null args throw, whereas DAYS_SINCE and DAYS_UNTIL return null.
        if (args == null) throw new ArgumentNullException(nameof(args));

        var now = DateTimeOffset.UtcNow;

        if (args.Length == 1)
        {
            // The single-argument form counts months. ToInt throws on null and on values that
            // don't fit in an int.
            var months = FunctionHelpers.ToInt(args[0]);
            return now.AddMonths(months);
        }
        else if (args.Length == 2)
        {
            // A null unit falls back to months. Unit matching ignores case and surrounding spaces.
            var unit = Convert.ToString(args[0]) ?? "MONTHS";
            var value = FunctionHelpers.ToInt(args[1]);

            var norm = unit.Trim().ToUpperInvariant();
            DateTimeOffset result = norm switch
            {
                "DAY" or "DAYS" => now.AddDays(value),
                "MONTH" or "MONTHS" => now.AddMonths(value),
                "YEAR" or "YEARS" => now.AddYears(value),
                _ => throw new InvalidOperationException($"Unknown CURRENT_DATE_OFFSET unit: {unit}")
            };

            return result;
        }

        throw new InvalidOperationException("CURRENT_DATE_OFFSET expects 1 or 2 arguments.");
    }

    /// <summary>
    /// DAYS_SINCE(dateTime) – whole days between the supplied date/time and now (UTC).
    /// Returns null if the input cannot be converted.
    /// </summary>
    public static object? DaysSince(object?[]? args)
    {
        if (args == null || args.Length == 0 || args[0] == null) return null;

        var dt = ToDateTime(args[0]);
        if (dt == null) return null;

        var now = DateTime.UtcNow;
        var span = now - dt.Value;
        // The cast truncates toward zero: 36 hours ago gives 1, and 12 hours in the future gives
        // 0.
        return (long)span.TotalDays;
    }

    /// <summary>
    /// DAYS_UNTIL(dateTime) – whole days between now (UTC) and the supplied date/time.
    /// Positive when the date is in the future, negative when in the past.
    /// Returns null if the input cannot be converted.
    /// </summary>
    public static object? DaysUntil(object?[]? args)
    {
        if (args == null || args.Length == 0 || args[0] == null) return null;

        var dt = ToDateTime(args[0]);
        if (dt == null) return null;

        var now = DateTime.UtcNow;
        var span = dt.Value - now;
        return (long)span.TotalDays;
    }

    /// <summary>
    /// GET_START_DATE_FROM_PERIOD(period, numPeriods) – starting UTC date for a season/period.
    /// Supports 'hourly', 'daily', 'weekly', 'monthly', 'quarterly', 'yearly'.
    /// </summary>
    public static object? GetStartDateFromPeriod(object?[]? args)
    {
        if (args == null || args.Length < 2)
            throw new InvalidOperationException("GetStartDateFromPeriod expects 2 arguments: period and numPeriods.");

        // Period matching ignores case. An unknown period string is treated as daily.
        var period = Convert.ToString(args[0]) ?? "daily";
        var numPeriods = FunctionHelpers.ToInt(args[1]);

        var now = DateTime.UtcNow;
        DateTime start;

        switch (period.ToLowerInvariant())
        {
            case "hourly":
                start = now.AddHours(-numPeriods);
                break;
            case "daily":
                start = now.AddDays(-numPeriods);
                break;
            case "weekly":
                // Weeks are counted as 7 days. Quarters are counted as 3 months, so 2 quarters go
                // back 6 months.
                start = now.AddDays(-7 * numPeriods);
                break;
            case "monthly":
                start = now.AddMonths(-numPeriods);
                break;
            case "quarterly":
                start = now.AddMonths(-3 * numPeriods);
                break;
            case "yearly":
                start = now.AddYears(-numPeriods);
                break;
            default:
                start = now.AddDays(-numPeriods);
                break;
        }

        return start;
    }

    private static DateTime? ToDateTime(object? val)
    {
        if (val == null) return null;

        if (val is DateTime dt) return dt;
        if (val is DateTimeOffset dto) return dto.UtcDateTime;

        // String parsing uses the current culture. A string without a zone is taken as UTC, and
        // one with an offset is converted to UTC, to compare with UTC now.
        if (val is string str && DateTime.TryParse(str, CultureInfo.CurrentCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var parsed))
            return parsed;

        return null;
    }

    /// <summary>
    /// Parses an ISO 8601 duration string (e.g. "P3D", "PT12H", "P1M2DT3H4M5S")
    /// into a TimeSpan. Returns null if the string cannot be parsed.
    /// </summary>
    public static TimeSpan? ParseIso8601Duration(string? iso8601Duration)
    {
        if (string.IsNullOrWhiteSpace(iso8601Duration))
            return null;

        try
        {
            // XmlConvert supports day and time parts and years or months. "PT12H" becomes 12
            // hours.
            return XmlConvert.ToTimeSpan(iso8601Duration);
        }
        catch
        {
            // XmlConvert.ToTimeSpan throws on anything it doesn't like – caller
            // is expected to handle null as "not parseable".
            return null;
        }
    }

    /// <summary>
    /// Returns true if the supplied timestamp plus the given ISO 8601 duration
    /// is in the past.
    /// </summary>
    public static bool IsExpired(DateTime? timestamp, string? iso8601Duration)
    {
        // A missing timestamp or an unparseable duration means the item never expires.
        if (timestamp == null) return false;

        var duration = ParseIso8601Duration(iso8601Duration);
        if (duration == null) return false;

        var expiry = timestamp.Value.Add(duration.Value);
        // Compares against UtcNow, so the timestamp should be in UTC.
        return DateTime.UtcNow > expiry;
    }

    /// <summary>
    /// Convenience overload that accepts DateTimeOffset?.
    /// </summary>
    public static bool IsExpired(DateTimeOffset? timestamp, string? iso8601Duration)
    {
        if (timestamp == null) return false;
        return IsExpired(timestamp.Value.UtcDateTime, iso8601Duration);
    }
}
