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
public class FieldDefinition : IDataDictionaryEntry
{
    public string Code { get; set; }

    public string Name { get; set; }

    public string Label { get; set; }
    public string HelpText { get; set; }
    public string Description { get; set; }
    // Handlebar for source of data in any context (e.g., no entity)
    public string Handlebar { get; set; }

    // Base type of field
    public lorlaVel.Entities.FieldType Type { get; set; }

    // Minimum for integers
    public int? MinValue { get; set; }

    // Maximum for varchar, and maximum for ints
    public int? MaxLength { get; set; }

    public List<string> Aliases { get; set; }

    public bool Searchable { get; set; }

    public string Target { get; set; }

    /// <summary>
    /// Provider name for provider-backed parameter values.
    /// </summary>
    public string ProviderName { get; set; }

    /// <summary>
    /// Arguments to pass to the provider. Each value may contain {{handlebar}} references.
    /// </summary>
    public Dictionary<string, string> ProviderArguments { get; set; }

    public FieldDefinition() { }
    /// <summary>
    /// Only Code and Type are set. Every other member keeps its default.
    /// </summary>
    public FieldDefinition(string code, lorlaVel.Entities.FieldType type, EntityDefinition entity)
    {
        Code = code;
        Type = type;
    }

}
