// Stands in for Android's main looper (the UI thread): one thread running posted and delayed work
// in order, also the SynchronizationContext of that thread, so await continuations of app code
// come back to it. Drivers (the phone, tests) wait on it with RunUntilIdle / RunUntil. Work that
// keeps the phone busy off the loop (HTTP requests of any HttpClient, web page loads) is counted,
// so idle means: nothing queued or due, nothing in flight, for a short quiet time.
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms.Platform.Android.Headless
{
    public sealed class MainLoop : SynchronizationContext
    {
        static readonly Lazy<MainLoop> main = new Lazy<MainLoop>(() => new MainLoop());
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(150);

        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<(DateTime Due, Action Work)> delayed = new List<(DateTime, Action)>();
        readonly List<Exception> crashes = new List<Exception>();
        readonly Thread thread;
        int running;
        int busy;
        DateTime lastActivity = DateTime.UtcNow;

        MainLoop()
        {
            HttpActivity.CountInto(this);
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        /// <summary>The phone's one main loop.</summary>
        public static MainLoop Main => main.Value;

        public bool IsLoopThread => Thread.CurrentThread == thread;

        public void Post(Action work)
        {
            lock (gate)
            {
                queue.Enqueue(work);
                Monitor.PulseAll(gate);
            }
        }

        public void PostDelayed(TimeSpan delay, Action work)
        {
            lock (gate)
            {
                delayed.Add((DateTime.UtcNow + delay, work));
                Monitor.PulseAll(gate);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>Runs the work on the loop and waits for it; its exception is rethrown here.</summary>
        public T Invoke<T>(Func<T> work)
        {
            if (IsLoopThread)
            {
                return work();
            }
            var done = new ManualResetEventSlim();
            T result = default;
            Exception failure = null;
            Post(() =>
            {
                try
                {
                    result = work();
                }
                catch (Exception e)
                {
                    failure = e;
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
            if (failure != null)
            {
                ExceptionDispatchInfo.Throw(failure is TargetInvocationException && failure.InnerException != null ? failure.InnerException : failure);
            }
            return result;
        }

        public void Invoke(Action work)
        {
            Invoke(() =>
            {
                work();
                return true;
            });
        }

        /// <summary>Counts work in flight off the loop until the result is disposed.</summary>
        public IDisposable Busy()
        {
            Interlocked.Increment(ref busy);
            return new Release(this);
        }

        /// <summary>
        /// Waits until the phone is idle (or the timeout passes: false). A crash of app code on the
        /// loop since the last wait is rethrown here.
        /// </summary>
        public bool RunUntilIdle(TimeSpan? timeout = null)
        {
            return RunUntil(() => true, timeout ?? TimeSpan.FromSeconds(30));
        }

        /// <summary>Waits until the phone is idle and the condition (checked on the loop) holds.</summary>
        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                bool idle;
                lock (gate)
                {
                    var now = DateTime.UtcNow;
                    idle = queue.Count == 0 && running == 0 && Volatile.Read(ref busy) == 0
                        && !delayed.Any(d => d.Due <= now + Quiet) && now - lastActivity >= Quiet;
                }
                if (idle && Invoke(condition))
                {
                    ThrowCrash();
                    return true;
                }
                if (DateTime.UtcNow >= end)
                {
                    ThrowCrash();
                    return false;
                }
                lock (gate)
                {
                    Monitor.Wait(gate, 20);
                }
            }
        }

        void ThrowCrash()
        {
            Exception crash;
            lock (gate)
            {
                crash = crashes.FirstOrDefault();
                crashes.Clear();
            }
            if (crash != null)
            {
                throw new InvalidOperationException("The app crashed on the main thread: " + crash.Message, crash);
            }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action work;
                lock (gate)
                {
                    while (true)
                    {
                        var now = DateTime.UtcNow;
                        var due = delayed.FindIndex(d => d.Due <= now);
                        if (due >= 0 && queue.Count == 0)
                        {
                            queue.Enqueue(delayed[due].Work);
                            delayed.RemoveAt(due);
                        }
                        if (queue.Count > 0)
                        {
                            work = queue.Dequeue();
                            running = 1;
                            break;
                        }
                        var wait = delayed.Count == 0 ? 1000 : (int)Math.Clamp((delayed.Min(d => d.Due) - now).TotalMilliseconds, 1, 1000);
                        Monitor.Wait(gate, wait);
                    }
                }
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e);
                    lock (gate)
                    {
                        crashes.Add(e);
                    }
                }
                finally
                {
                    lock (gate)
                    {
                        running = 0;
                        lastActivity = DateTime.UtcNow;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }

        void Done()
        {
            lock (gate)
            {
                Interlocked.Decrement(ref busy);
                lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(gate);
            }
        }

        sealed class Release : IDisposable
        {
            MainLoop loop;

            public Release(MainLoop loop)
            {
                this.loop = loop;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref loop, null)?.Done();
            }
        }

        // Counts the HTTP requests of every HttpClient in the process from the send call (on the
        // sending thread, so an app request is counted before the loop goes quiet) until the
        // response is read: the System.Net.Http events RequestStart / RequestStop. The handler's own
        // diagnostics start only after a hop to the thread pool, too late under load.
        sealed class HttpActivity : EventListener
        {
            static MainLoop counted;

            public static void CountInto(MainLoop loop)
            {
                counted = loop;
                new HttpActivity();
            }

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http")
                {
                    EnableEvents(source, EventLevel.Informational);
                }
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart")
                {
                    Interlocked.Increment(ref counted.busy);
                }
                else if (e.EventName == "RequestStop")
                {
                    counted.Done();
                }
            }
        }
    }
}
