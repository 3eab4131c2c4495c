/*
 * Maps relationship names to their definitions, adding nothing to Dictionary.
 */
using System.Collections.Generic;

// Name → definition


namespace QUAVAZO.DataDictionary;

public sealed class RelationshipMap : Dictionary<string, RelationshipDefinition> { }
