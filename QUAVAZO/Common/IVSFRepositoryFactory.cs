/*
 * Fetches one element by code, either typed through a generic parameter or untyped by resource
 * type, or fetches a list of one type.
 */
using System.Collections.Generic;
using QUAVAZO.Elements;
using QUAVAZO.Resources;

namespace QUAVAZO.Common;

public interface IVSFRepositoryFactory
{
    Task<T?> GetQUAVAZOElementAsync<T>(string code) where T : class, IVSFEntity, new();
    Task<IList<T>> GetQUAVAZOElementsAsync<T>() where T : class, IVSFEntity, new();
    Task<QUAVAZOElement?> GetQUAVAZOElementAsync(string resourceType, string code);
}
