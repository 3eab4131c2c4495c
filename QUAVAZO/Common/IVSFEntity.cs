/*
 * An entity shape that adds a name and an optional description to the reference and load
 * contracts.
 */
using lorlaVel;
using lorlaVel.Entities;

namespace QUAVAZO.Common;

public interface IVSFEntity : IReferenceEntity, ILoadEntity
{
    string Name { get; set; }
    string? Description { get; set; }
}
