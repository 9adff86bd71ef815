// Part of the phone stand-in: the app's main thread, a queue of work with a SynchronizationContext that posts
// to it, and a record of when it last worked, so the phone knows when the app has settled.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Phone
{
    public class MainThread : SynchronizationContext, IDisposable
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int pending;
        long lastWork = DateTime.UtcNow.Ticks;

        /// <summary>Timers started and not yet ended.</summary>
        int activeTimers;

        public event Action<Exception> Failed;

        public MainThread()
        {
            thread = new Thread(run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback callback, object state) => Enqueue(() => callback(state));

        public override void Send(SendOrPostCallback callback, object state) => Invoke(() => { callback(state); return true; });

        public void Enqueue(Action action)
        {
            Interlocked.Increment(ref pending);
            if (!queue.IsAddingCompleted)
                queue.Add(action);
        }

        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            var result = new TaskCompletionSource<T>();
            Enqueue(() =>
            {
                try { result.SetResult(function()); }
                catch (Exception ex) { result.SetException(ex); }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits until no work is queued, no timer runs and the thread has been idle for the quiet time.
        /// </summary>
        public void WaitSettled(TimeSpan quiet)
        {
            while (Volatile.Read(ref pending) > 0 || Volatile.Read(ref activeTimers) > 0
                   || DateTime.UtcNow - new DateTime(Interlocked.Read(ref lastWork)) < quiet)
                Thread.Sleep(50);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Interlocked.Increment(ref activeTimers);
            Timer timer = null;
            timer = new Timer(_ => Enqueue(() =>
            {
                timer.Dispose();
                if (callback())
                    StartTimer(interval, callback);
                Interlocked.Decrement(ref activeTimers);
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        void run()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception ex) { Failed?.Invoke(ex); }
                finally
                {
                    Interlocked.Exchange(ref lastWork, DateTime.UtcNow.Ticks);
                    Interlocked.Decrement(ref pending);
                }
            }
        }

        public void Dispose() => queue.CompleteAdding();
    }
}
