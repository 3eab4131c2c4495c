using System;

namespace lorlaVel
{
    /// <summary>
    /// Raised by lorlaVel code; the message is formatted from a composite format string.
    /// </summary>
    public class lorlaVelException : Exception
    {
        public lorlaVelException(string format, params object[] args)
            : base(args == null || args.Length == 0 ? format : string.Format(format, args))
        {
        }
    }
}
