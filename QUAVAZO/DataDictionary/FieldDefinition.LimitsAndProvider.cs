using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using lorlaVel.Entities;
using Newtonsoft.Json;
using QUAVAZO.Common;

namespace QUAVAZO.DataDictionary;
/// <summary>
/// Global field definition keyed by Code in QUAVAZODataDictionary.Fields.
/// </summary>
public partial class FieldDefinition : IDataDictionaryEntry
{
    // Minimum for integers
    public int? MinValue { get; set; }

    // Maximum for varchar, and maximum for ints
    public int? MaxLength { get; set; }

    /// <summary>
    /// Provider name for provider-backed parameter values.
    /// </summary>
    public string ProviderName { get; set; }

    /// <summary>
    /// Arguments to pass to the provider. Each value may contain {{handlebar}} references.
    /// </summary>
    public Dictionary<string, string> ProviderArguments { get; set; }
}
