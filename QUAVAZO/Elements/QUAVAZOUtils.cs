/*
 * Computes a UTC start time a given number of periods before now, matching the period name
 * case-insensitively; unknown names count days.
 */
namespace QUAVAZO.Elements;

public static class QUAVAZOUtils
{
    public static DateTime GetStartDateFromPeriod(string period, int numPeriods)
    {
        // Weekly with 2 gives now minus 14 days; quarterly with 2 gives now minus 6 months.
        return period.ToLowerInvariant() switch
        {
            "hourly" => DateTime.UtcNow.AddHours(-numPeriods),
            "daily" => DateTime.UtcNow.AddDays(-numPeriods),
            "weekly" => DateTime.UtcNow.AddDays(-7 * numPeriods),
            "monthly" => DateTime.UtcNow.AddMonths(-numPeriods),
            "quarterly" => DateTime.UtcNow.AddMonths(-3 * numPeriods),
            "yearly" => DateTime.UtcNow.AddYears(-numPeriods),
            _ => DateTime.UtcNow.AddDays(-numPeriods) // Default to daily
        };
    }
}
