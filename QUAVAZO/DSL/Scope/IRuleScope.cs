/*
 * Holds optional DSL conditions, a date range and time windows for a rule scope.
 */
using System.Collections.Generic;

namespace QUAVAZO.DSL.Scope;

public interface IRuleScope
{
    DSLConditions? Conditions { get; set; }
    DateRange? DateRange { get; set; }
    List<TimeWindow>? TimeWindows { get; set; }
}
