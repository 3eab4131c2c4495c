using System.Collections.Generic;

using QUAVAZO.Common;

namespace QUAVAZO.Elements;

/// <summary>
/// Represents a solution manifest that declares which element files are included in the solution.
/// </summary>
public class SolutionManifest : QUAVAZOEntity, IVSFManifest
{
    /// <summary>
    /// Gets or sets the solution information.
    /// </summary>
    public SolutionInfo Solution { get; set; }
    /// <summary>
    /// Gets or sets the list of file paths (relative to the manifest file) included in the solution.
    /// </summary>
    public List<string> Files { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SolutionManifest"/> class.
    /// </summary>
    public SolutionManifest()
    {
        // Starts empty so a manifest without a files entry still gives an empty list rather than
        // null.
        Files = new List<string>();
    }
}

/// <summary>
/// Contains solution metadata information.
/// </summary>
public class SolutionInfo
{
    /// <summary>
    /// Gets or sets the version of the solution.
    /// </summary>
    public string Version { get; set; }
}
