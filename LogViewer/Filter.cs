/*
 * Pairs a display label with a predicate over log events, both fixed at construction.
 */
using lorlaVel.Platform.Entities;
using System;

namespace LogViewer
{
	public class Filter
	{
		public Filter(string display, Func<LogEvent, bool> filterFunction)
		{
			Display = display;
			Apply = filterFunction;
		}

		public string Display { get; }
		public Func<LogEvent, bool> Apply { get; }
	}
}
