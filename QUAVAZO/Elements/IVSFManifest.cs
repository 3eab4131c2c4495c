/*
 * An entity that carries a list of file strings.
 */
using System.Collections.Generic;
using lorlaVel.Entities;
using QUAVAZO.Common;

namespace QUAVAZO.Elements;

public interface IVSFManifest : IVSFEntity
{
    List<string> Files { get; set; }
}
