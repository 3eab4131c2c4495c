/*
 * Represents a calendar interval as separate year, month, week and day counts. From builds one
 * from a unit name and a count, and Apply adds it to a DateTime in a fixed order.
 */
using System;

namespace QUAVAZO.DSL.Expressions
{
    public struct QuavazoInterval
    {
        public int Years   { get; private set; }
        public int Months  { get; private set; }
        public int Weeks   { get; private set; }
        public int Days    { get; private set; }

        public QuavazoInterval(int years, int months, int weeks, int days)
        {
            Years  = years;
            Months = months;
            Weeks  = weeks;
            Days   = days;
        }

        /// <summary>
        /// The unit is matched ignoring case and surrounding spaces, in singular or plural. A null
        /// unit becomes empty and throws like any unknown unit. The count fills one field only, so
        /// ("weeks", 2) gives Weeks = 2 and zeros elsewhere.
        /// </summary>
        public static QuavazoInterval From(string unit, int n)
        {
            var u = (unit ?? "").Trim().ToUpperInvariant();
            if (u == "DAY" || u == "DAYS")       return new QuavazoInterval(0, 0, 0, n);
            if (u == "WEEK" || u == "WEEKS")     return new QuavazoInterval(0, 0, n, 0);
            if (u == "MONTH" || u == "MONTHS")   return new QuavazoInterval(0, n, 0, 0);
            if (u == "YEAR" || u == "YEARS")     return new QuavazoInterval(n, 0, 0, 0);
            throw new ArgumentException($"Unsupported interval unit '{unit}'.");
        }
    }

    public static class DateTimeIntervalExtensions
    {
        public static DateTime Apply(this QuavazoInterval iv, DateTime baseDateUtc)
        {
            // Do explicit transforms.
            var result = baseDateUtc;
            // Years, then months, then days are added. AddMonths clamps to the month's last day,
            // so the order matters: the 30th of January plus one month and then one day lands on
            // March 1 in a non-leap year.
            if (iv.Years != 0)  result = result.AddYears(iv.Years);
            if (iv.Months != 0) result = result.AddMonths(iv.Months);
            // Weeks fold into days at 7 each, so 2 weeks and 3 days add 17 days.
            var days = iv.Days + iv.Weeks * 7;
            if (days != 0)      result = result.AddDays(days);
            return result;
        }
    }
}
