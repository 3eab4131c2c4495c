/*
 * Contract for element JSON: supplying a schema, applying and validating raw JSON, resolving an
 * element against a solution, and resolving entities.
 */
using Newtonsoft.Json.Schema;
using QUAVAZO.Elements;

namespace QUAVAZO.Common;

public interface IElementManager
{
    JSchema GetSchema();

    Task ApplyAsync(IVSFConfigHeader header, string jsonElement);

    Task ValidateAsync(QUAVAZOConfig config, string jsonElement);

    Task<QUAVAZOElement> ResolveAsync(string elementType, QUAVAZOElement element, ResolvedSolution solution);

    Task ResolveDomainSpecificEntitiesAsync(IVSFEntity element);
}
