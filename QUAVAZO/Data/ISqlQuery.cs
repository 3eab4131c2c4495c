/*
 * Names one SQL source, or several QuerySource entries, and both are optional.
 */
using System.Collections.Generic;

namespace QUAVAZO.Data;

public interface ISqlQuery
{
    string? Source { get; set; }
    IEnumerable<QuerySource>? Sources { get; set; }
}
