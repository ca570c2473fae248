/*
 * Wraps a task with callbacks invoked before awaiting it and after it completes; a null callback
 * is skipped.
 */
namespace EvvaZo.Speedy.Extensions
{
    using System;
    using System.Threading.Tasks;

    internal static class TaskExtension
    {
        public static async Task<T> RunIntercepted<T>(this Task<T> me, Action before, Action after)
        {
            before?.Invoke();

            // The task is already running when passed in; if it throws, the exception propagates
            // and after is never invoked.
            var result = await me;

            after?.Invoke();

            return result;
        }

        public static async Task RunIntercepted(this Task me, Action before, Action after)
        {
            before?.Invoke();

            await me;

            after?.Invoke();
        }
    }
}
