// Stand-in for Android's main looper: the one UI thread of the device, with a queue, timers and a
// SynchronizationContext, so that awaits, Device.BeginInvokeOnMainThread, Task.Delay and timers
// resume on it. RunUntilIdle runs it until nothing is queued, no async void method is pending
// (unless the app waits for the user), and no HTTP request is in flight.
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Threading;

namespace Android.OS
{
    public class Looper : SynchronizationContext
    {
        public static Looper MainLooper { get; } = new Looper();

        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<(DateTime due, Action action)> timers = new List<(DateTime, Action)>();
        readonly AutoResetEvent wake = new AutoResetEvent(false);
        int pendingOperations;

        /// <summary>Runs after each item, on the UI thread (the platform refreshes the screen there).</summary>
        public event Action AfterEach;

        /// <summary>True while the app waits for the user (an open alert): pending work then does not count.</summary>
        public Func<bool> WaitsForUser = () => false;

        public Thread Thread { get; private set; }

        static readonly HttpRequests requests = new HttpRequests();

        /// <summary>Makes the calling thread the UI thread.</summary>
        public void Prepare()
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
        }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrentThread) d(state);
            else
            {
                var done = new ManualResetEventSlim();
                Post(() => { d(state); done.Set(); });
                done.Wait();
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref pendingOperations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref pendingOperations);
            wake.Set();
        }

        public void Post(Action action)
        {
            lock (queue) queue.Enqueue(action);
            wake.Set();
        }

        public void PostDelayed(Action action, TimeSpan delay)
        {
            lock (queue) timers.Add((DateTime.UtcNow + delay, action));
            wake.Set();
        }

        bool RunOne()
        {
            Action next = null;
            lock (queue)
            {
                var now = DateTime.UtcNow;
                var due = timers.FindIndex(t => t.due <= now);
                if (due >= 0)
                {
                    next = timers[due].action;
                    timers.RemoveAt(due);
                }
                else if (queue.Count > 0) next = queue.Dequeue();
            }
            if (next == null) return false;
            try
            {
                next();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[ui thread] " + e);
            }
            AfterEach?.Invoke();
            return true;
        }

        bool Busy()
        {
            lock (queue)
            {
                if (queue.Count > 0) return true;
            }
            return requests.InFlight > 0 || (Volatile.Read(ref pendingOperations) > 0 && !WaitsForUser());
        }

        /// <summary>Runs queued work until the app is idle, or until the time is up.</summary>
        public void RunUntilIdle(TimeSpan max)
        {
            var end = DateTime.UtcNow + max;
            int quiet = 0;
            AfterEach?.Invoke();
            while (DateTime.UtcNow < end && quiet < 3)
            {
                if (RunOne()) { quiet = 0; continue; }
                quiet = Busy() ? 0 : quiet + 1;
                wake.WaitOne(20);
            }
        }

        /// <summary>Runs the loop for the given time, whatever is queued (timers fire when due).</summary>
        public void RunFor(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            AfterEach?.Invoke();
            while (DateTime.UtcNow < end)
            {
                if (!RunOne()) wake.WaitOne(10);
            }
        }

        /// <summary>Counts the HTTP requests in flight, from their start until their reply is read.</summary>
        class HttpRequests : EventListener
        {
            int inFlight;

            public int InFlight => Volatile.Read(ref inFlight);

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") Interlocked.Increment(ref inFlight);
                if (e.EventName == "RequestStop") Interlocked.Decrement(ref inFlight);
            }
        }
    }
}
