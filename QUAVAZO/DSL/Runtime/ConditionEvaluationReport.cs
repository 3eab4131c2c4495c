/*
 * Holds a condition check's overall result and the expressions that failed in each group.
 */
using System.Collections.Generic;

namespace QUAVAZO.DSL.Runtime
{
	public sealed class ConditionEvaluationReport
	{
		public bool Passed { get; set; }
		public List<string> FailedAll { get; } = new();
		public List<string> FailedAny { get; } = new();
		public List<string> FailedNone { get; } = new();
	}
}
