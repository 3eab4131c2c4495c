/*
 * Contract for resource JSON: validating it into a ValidationResponse and saving it alongside a
 * config header, deleting it by type and code, and reading it back as a string by Guid, integer
 * id, or type and code.
 */
using Newtonsoft.Json.Schema;
using QUAVAZO.Resources;
using QUAVAZO.Validation;

namespace QUAVAZO.Common;

public interface IResourceManager
{
    JSchema GetResourceSchema();

    Task SaveResourceAsync(IVSFConfigHeader header, QUAVAZOResource resource, string jsonResource);

    Task<ValidationResponse> ValidateResourceAsync(IVSFConfigHeader header, QUAVAZOResource resource, string jsonResource);

    Task DeleteResourceAsync(string resourceType, string resourceCode);

    Task<string> GetResourceAsync(Guid resourceUid);

    Task<string> GetResourceByIdAsync(int resourceId);

    Task<string> GetResourceByCodeAsync(string resourceType, string resourceCode);
}
