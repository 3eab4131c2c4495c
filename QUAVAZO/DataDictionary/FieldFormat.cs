/*
 * Format hints for field values, ranging from durations and emails to SQL, GraphQL and JSON.
 */
namespace QUAVAZO.DataDictionary;

public enum FieldFormat
{
    Unspecified,
    IsoDuration,
    Email,
    Uri,
    Cron,
    TimeZone,
    CurrencyCode,
    CountryCode,
    Regex,
    DslExpression,
    Sql,
    GraphQl,
    Json
}
