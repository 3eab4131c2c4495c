using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QUAVAZO.DSL;
using QUAVAZO.DSL.Runtime;

namespace QUAVAZO.DSL.Scope
{
    /// <summary>
    /// Rule scope configuration that defines when a rule is applicable.
    /// Uses shared types from the QUAVAZO.DSL namespace.
    /// </summary>
    public class RuleScope : IRuleScope
    {
        /// <summary>
        /// Conditions that filter when the rule is applied.
        /// Uses unified DSLConditions from QUAVAZO.DSL.
        /// </summary>
        public QUAVAZO.DSL.DSLConditions Conditions { get; set; } = new();

        /// <summary>
        /// Date range for when the rule is active.
        /// </summary>
        public DateRange DateRange { get; set; } = new();

        /// <summary>
        /// Time windows within the day when the rule is active.
        /// </summary>
        public List<TimeWindow> TimeWindows { get; set; } = new();
    }

    /// <summary>
    /// Date range definition for rule scoping
    /// </summary>
    public class DateRange
    {
        /// <summary>
        /// Start date for the rule (inclusive)
        /// </summary>
        public string? Start { get; set; }
        
        /// <summary>
        /// End date for the rule (inclusive)
        /// </summary>
        public string? End { get; set; }
    }

    /// <summary>
    /// Time window configuration for daily rule scoping
    /// </summary>
    public class TimeWindow
    {
        /// <summary>
        /// Days of week when the rule is active (0=Sunday, 1=Monday, etc.)
        /// </summary>
        public List<DayOfWeek>? Days { get; set; }
        
        /// <summary>
        /// Start time for the time window
        /// </summary>
        public TimeSpan StartTime { get; set; }
        
        /// <summary>
        /// End time for the time window
        /// </summary>
        public TimeSpan EndTime { get; set; }
    }

    /// <summary>
    /// Scope evaluation helper that can determine if a rule should be executed
    /// based on current context and scope configuration.
    /// Uses unified QuavazoEvaluationContext from DSL namespace.
    /// </summary>
    public class ScopeEvaluator
    {
        private readonly QuavazoDslEngine _dslEngine;
        private readonly QuavazoEvaluationContext _dslContext;

        /// <summary>
        /// Initializes a new instance of the ScopeEvaluator class
        /// </summary>
        /// <param name="dslEngine">The DSL engine for evaluating condition expressions</param>
        /// <param name="dslContext">The DSL evaluation context</param>
        public ScopeEvaluator(QuavazoDslEngine dslEngine,
            QuavazoEvaluationContext dslContext)
        {
            _dslEngine = dslEngine ?? throw new ArgumentNullException(nameof(dslEngine));
            _dslContext = dslContext ?? throw new ArgumentNullException(nameof(dslContext));
        }

        /// <summary>
        /// Determines if a rule is in scope based on its scope configuration against the current execution context
        /// </summary>
        /// <param name="scope">The rule scope configuration to evaluate</param>
        /// <param name="localNow">The local date/time to evaluate against</param>
        /// <returns>True if the rule is in scope, false otherwise</returns>
        public async Task<bool> IsInScopeAsync(IRuleScope scope, DateTime localNow)
        {
            // A null scope, a null date range and empty time windows each count as "no
            // restriction" rather than failing.
            if (scope == null)
                return true; // No scope means always in scope

            // Check date range
            if (!IsInDateRange(scope.DateRange, localNow))
                return false;

            // Check time windows
            if (!IsInTimeWindow(scope.TimeWindows, localNow))
                return false;

            // Check conditions using DSL evaluation
            if (!await EvaluateConditionsAsync(scope.Conditions).ConfigureAwait(false))
                return false;

            return true;
        }

        private bool IsInDateRange(DateRange dateRange, DateTime localNow)
        {
            if (dateRange == null)
                return true;

            var currentDate = localNow.Date;

            // A Start or End that fails to parse is ignored, which leaves that side of the range
            // open. Parsing uses the current culture.
            if (!string.IsNullOrWhiteSpace(dateRange.Start) &&
                DateTime.TryParse(dateRange.Start, out var startDate) &&
                currentDate < startDate.Date)
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(dateRange.End) &&
                DateTime.TryParse(dateRange.End, out var endDate) &&
                currentDate > endDate.Date)
            {
                return false;
            }

            return true;
        }

        private bool IsInTimeWindow(List<TimeWindow> timeWindows, DateTime localNow)
        {
            if (timeWindows == null || timeWindows.Count == 0)
                return true;

            var currentDayOfWeek = localNow.DayOfWeek;
            var currentTime = localNow.TimeOfDay;

            foreach (var window in timeWindows)
            {
                // A window with no days applies on every day of the week.
                if (window.Days != null && window.Days.Count > 0 && !window.Days.Contains(currentDayOfWeek))
                    continue;

                // Both ends are inclusive, and windows that cross midnight (for example
                // 22:00–02:00) never match because Start is after End.
                if (currentTime >= window.StartTime && currentTime <= window.EndTime)
                    return true;
            }

            return false;
        }

        private async Task<bool> EvaluateConditionsAsync(QUAVAZO.DSL.DSLConditions? conditions)
        {
            if (conditions == null || !conditions.ContainsFilters())
                return true;

            // Use the enhanced DSL conditions evaluation
            return await _dslEngine.EvaluateDslConditionsAsync(conditions, _dslContext).ConfigureAwait(false);
        }
    }
}
