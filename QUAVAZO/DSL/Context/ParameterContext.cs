/*
 * Answers parameter lookups from a private snapshot of caller-supplied values.
 */
using System;
using System.Collections.Generic;

namespace QUAVAZO.DSL.Context
{
    public sealed class ParameterContext : IParameterContext
    {
        private readonly IDictionary<string, object> _map;

        public ParameterContext(IDictionary<string, object> map)
        {
            // The map is copied, so later edits to the caller's map go unseen, and keys match
            // case-sensitively.
            _map = new Dictionary<string, object>(map, StringComparer.Ordinal);
        }

        public bool TryGet(string name, out object value)
        {
            return _map.TryGetValue(name, out value);
        }
    }
}
