using System;
using System.Threading.Tasks;

namespace lorlaVel.Utilities
{
    public static class AsyncHelper
    {
        /// <summary>
        /// Runs the task on the thread pool and waits for its result, so a caller on a UI thread
        /// does not deadlock on its own synchronization context.
        /// </summary>
        public static T RunSync<T>(Func<Task<T>> func) => Task.Run(func).GetAwaiter().GetResult();
    }
}
