/*
 * Argument checks that throw at the call. NotNull throws ArgumentNullException for null.
 * NotNullOrWhitespace throws ArgumentException carrying the given message for a null, empty or
 * whitespace-only string.
 */
using System;

namespace lorlaVel.Utilities
{
    /// <summary>
    /// Argument checks that throw at the call.
    /// </summary>
    public static class Guard
    {
        public static void NotNull(object value, string paramName)
        {
            if (value == null)
                throw new ArgumentNullException(paramName);
        }

        public static void NotNullOrWhitespace(string value, string paramName, string message)
        {
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException(message, paramName);
        }
    }
}
