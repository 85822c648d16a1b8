// Stand-in for Android's main thread (its Looper): one queue of work, await continuations that come
// back to it, and timers on a clock that moves only when the phone lets time pass.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    internal static class MainLooper
    {
        private static readonly object gate = new object();
        private static readonly Queue<Action> queue = new Queue<Action>();
        private static readonly List<Timer> timers = new List<Timer>();
        private static int pendingAsync;                        // async void methods not yet done
        private static Thread thread;

        public static TimeSpan Now { get; private set; }

        public static bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>Makes the calling thread the main thread.</summary>
        public static void Prepare()
        {
            thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainContext());
        }

        public static void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        public static void StartTimer(TimeSpan interval, Func<bool> tick)
        {
            lock (gate)
            {
                timers.Add(new Timer { Due = Now + interval, Interval = interval, Tick = tick });
            }
        }

        /// <summary>
        /// Runs the queued work until the app is idle: nothing queued, and every async method that
        /// the main thread started has finished or waits for the user.
        /// </summary>
        public static void RunUntilIdle(Func<bool> waitsForUser)
        {
            // Android's main thread loops for as long as the app runs, but here idling ends after
            // ten seconds of real time even while async work is still pending.
            DateTime giveUp = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                Action next = null;
                lock (gate)
                {
                    if (queue.Count == 0 && pendingAsync > 0 && DateTime.UtcNow < giveUp)
                    {
                        Monitor.Wait(gate, waitsForUser() ? 100 : 1000);
                    }
                    if (queue.Count == 0 && (pendingAsync == 0 || waitsForUser() || DateTime.UtcNow >= giveUp))
                    {
                        return;
                    }
                    if (queue.Count > 0)
                    {
                        next = queue.Dequeue();
                    }
                }
                next?.Invoke();
            }
        }

        /// <summary>Lets time pass, ticking the timers that fall due on the way.</summary>
        public static void Wait(TimeSpan span, Func<bool> waitsForUser)
        {
            TimeSpan end = Now + span;
            while (true)
            {
                Timer due = null;
                lock (gate)
                {
                    foreach (Timer timer in timers)
                    {
                        if (timer.Due <= end && (due == null || timer.Due < due.Due))
                        {
                            due = timer;
                        }
                    }
                    if (due == null)
                    {
                        break;
                    }
                    timers.Remove(due);
                    Now = due.Due;
                }
                if (due.Tick())
                {
                    due.Due += due.Interval;
                    lock (gate)
                    {
                        timers.Add(due);
                    }
                }
                RunUntilIdle(waitsForUser);
            }
            Now = end;
        }

        private class Timer
        {
            public TimeSpan Due;
            public TimeSpan Interval;
            public Func<bool> Tick;
        }

        private class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainLooper.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    MainLooper.Post(() => { d(state); done.Set(); });
                    done.Wait();
                }
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref pendingAsync);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref pendingAsync);
                MainLooper.Post(() => { });
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
