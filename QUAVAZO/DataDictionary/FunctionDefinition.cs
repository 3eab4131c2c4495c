using lorlaVel.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using QUAVAZO.Common;

namespace QUAVAZO.DataDictionary;

/// <summary>
/// Defines a screen/input function available in the DSL.
/// Keys: inputString, keyPress, click, mouseMove, screenShot, logScreenText.
/// </summary>
public class FunctionDefinition : IDataDictionaryEntry
{
    /// <summary>Unique function code (key).</summary>
    public string Code { get; set; }

    /// <summary>Human-readable label.</summary>
    public string Label { get; set; }

    /// <summary>Function name.</summary>
    public string Name { get; set; }

    /// <summary>Plain-text help for authors.</summary>
    public string HelpText { get; set; }

    /// <summary>Optional longer description for AI/tools.</summary>
    public string Description { get; set; }

    /// <summary>Optional handlebar template.</summary>
    public string Handlebar { get; set; }

    /// <summary>Domain grouping.</summary>
    public string Domain { get; set; }

    /// <summary>Category grouping (Keyboard, Mouse, Screen) for data dictionary lookup.</summary>
    public string Category { get; set; }

    /// <summary>Return type as a string (e.g., "void", "bool", "Bitmap").</summary>
    public string ReturnType { get; set; }

    /// <summary>List of overloads with details.</summary>
    public IList<FunctionOverload> Overloads { get; set; }

    /// <summary>
    /// Overloads starts empty, so a function can be listed before any signatures are added.
    /// </summary>
    public FunctionDefinition()
    {
        Overloads = new List<FunctionOverload>();
    }
}

/// <summary>
/// Details for one overload of a function.
/// </summary>
public class FunctionOverload
{
    /// <summary>Rendered signature (e.g., "inputString(stringToInput: string)").</summary>
    public string Signature { get; set; }

    /// <summary>Optional description.</summary>
    public string Description { get; set; }

    /// <summary>Parameter metadata.</summary>
    public IList<FunctionParameter> Parameters { get; set; }

    /// <summary>Example snippets.</summary>
    public IList<FunctionExample> Examples { get; set; }

    /// <summary>
    /// Both lists start empty, so an overload can be built up incrementally.
    /// </summary>
    public FunctionOverload()
    {
        Parameters = new List<FunctionParameter>();
        Examples = new List<FunctionExample>();
    }
}

/// <summary>
/// Parameter metadata for an overload.
/// </summary>
public class FunctionParameter
{
    /// <summary>Parameter name.</summary>
    public string Name { get; set; }

    /// <summary>Type name.</summary>
    public string Type { get; set; }

    /// <summary>Optional description.</summary>
    public string Description { get; set; }
}

/// <summary>
/// Example snippet for an overload.
/// </summary>
public class FunctionExample
{
    /// <summary>DSL example text.</summary>
    public string Expression { get; set; }

    /// <summary>Explanation of the example.</summary>
    public string Description { get; set; }
}
