using Newtonsoft.Json;
using QUAVAZO.Converters;
using QUAVAZO.Elements;

namespace QUAVAZO.Common;

/// <summary>
/// Type.Name lookups below are case-insensitive, so a "type" value of "myelement" and one of
/// "MyElement" resolve to the same element class.
/// </summary>
[JsonConverter(typeof(QUAVAZOConfigJsonConverter))]
public class QUAVAZOConfig : IVSFConfigHeader
{
    // Represents the quavazoVersion key in the JSON, which dictates the framework's expected structure.
    public string quavazoVersion { get; set; } = null!;

    // Represents the type key in the JSON, which dictates the element's contract.
    public string Type { get; set; } = null!;

    // Holds the metadata information
    public Metadata Metadata { get; set; } = new();

    // Encapsulates all properties dependent on the specific element being defined.
    public IVSFEntity Definition { get; set; } = null!;

    /// <summary>
    /// Built once, when the type is first used, so only assemblies already loaded by then are
    /// scanned. Two element classes with the same name, ignoring case, make ToDictionary throw and
    /// the type fail to initialise.
    /// </summary>
    private static readonly Dictionary<string, Type> _elementTypes = AppDomain.CurrentDomain
        .GetAssemblies()
        .Where(a => !a.IsDynamic)
        .SelectMany(a =>
        {
            // An assembly whose types cannot all be loaded adds no element types rather than
            // aborting the scan.
            try { return a.GetTypes(); }
            catch { return Array.Empty<Type>(); }
        })
        .Where(t => t is { IsClass: true, IsAbstract: false } && typeof(QUAVAZOElement).IsAssignableFrom(t))
        .ToDictionary(t => t.Name, t => t, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Returns null for a blank code or for a name that matches no loaded concrete QUAVAZOElement
    /// subclass.
    /// </summary>
    public static Type? GetNativeElementType(string typeCode)
    {
        if (string.IsNullOrWhiteSpace(typeCode)) return null;
        _elementTypes.TryGetValue(typeCode, out var type);
        return type;
    }
}
