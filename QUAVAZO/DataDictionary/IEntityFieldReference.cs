/*
 * Pairs an optional entity type name with field references keyed by string.
 */
using System.Collections.Generic;
using lorlaVel.Entities;

namespace QUAVAZO.DataDictionary
{
    public interface IEntityFieldReference
    {
        string? EntityType { get; set; }
        IDictionary<string, FieldReference> Fields { get; set; }
    }
}
