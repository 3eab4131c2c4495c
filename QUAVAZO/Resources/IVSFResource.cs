/*
 * An entity tied to an element by its code, with an optional status and optional parameter values.
 */
using lorlaVel;
using lorlaVel.Entities;
using System.Collections.Generic;
using QUAVAZO.Common;

namespace QUAVAZO.Resources;

public interface IVSFResource : IVSFEntity, IlorlaVelEntity, IEntity
{
    Status? Status { get; set; }
    string ElementCode { get; set; }
    ICollection<QUAVAZOParameterValue>? Parameters { get; set; }
}
