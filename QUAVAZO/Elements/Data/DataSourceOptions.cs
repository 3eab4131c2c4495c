/*
 * Optional per-data-source timeout and retry settings; retries default to 3 attempts with a
 * 5-second backoff.
 */
namespace QUAVAZO.Elements.Data;

public class DataSourceOptions
{
    public int? TimeoutSeconds { get; set; }
    public RetryPolicy? RetryPolicy { get; set; }
}

public class RetryPolicy
{
    public int MaxAttempts { get; set; } = 3;
    public int BackoffSeconds { get; set; } = 5;
}
