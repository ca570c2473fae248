// Part of the phone-platform stand-in: the app's main thread.
using System.Collections.Concurrent;
using System.Threading;

namespace EvvaZo.Speedy.Host
{
    /// <summary>
    /// Runs posted work on the thread that created it, and counts the async void operations
    /// (commands, event handlers) that are under way, so the host knows when the app is settled.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();

        private int operations;

        public MainLoop()
        {
            Thread = Thread.CurrentThread;
        }

        public Thread Thread { get; }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                Post(s => { d(s); done.Set(); }, state);
                done.Wait();
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            Post(s => { }, null);
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs posted work until no operation is under way and nothing is queued, or until
        /// stop says so; false when the app is still busy after the timeout.
        /// </summary>
        public bool RunUntilSettled(System.Func<bool> stop, int timeoutMilliseconds = 60000)
        {
            while (true)
            {
                while (queue.TryTake(out var item))
                {
                    item.Callback(item.State);
                }

                if (Volatile.Read(ref operations) == 0 || stop())
                {
                    return true;
                }

                if (!queue.TryTake(out var next, timeoutMilliseconds))
                {
                    return false;
                }

                next.Callback(next.State);
            }
        }
    }
}
