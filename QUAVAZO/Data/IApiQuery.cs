/*
 * Exposes an optional endpoint string for a query aimed at an API.
 */
namespace QUAVAZO.Data;

public interface IApiQuery
{
    public string? Endpoint { get; set; }
}
