// Stand-in for Android's main thread and its Looper: one UI thread that runs posted work,
// timers and async continuations in order, and can tell when it has gone idle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Host
{
    public sealed class Looper : SynchronizationContext
    {
        private static int s_httpInFlight;
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private int _pending;
        private long _done;

        static Looper()
        {
            // Counts this process's HTTP requests in flight, so "idle" waits for their answers.
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                        {
                            Interlocked.Increment(ref s_httpInFlight);
                        }
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                        {
                            Interlocked.Decrement(ref s_httpInFlight);
                        }
                    }), (name, _, _) => true);
                }
            }));
        }

        public Looper()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        /// <summary>Runs after each piece of work (the platform's page bookkeeping).</summary>
        internal Action AfterWork { get; set; }

        /// <summary>Exceptions that reached the UI thread unhandled (on a phone: a crash).</summary>
        public List<Exception> Errors { get; } = new List<Exception>();

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _pending);
            try
            {
                _queue.Add(() => d(state));
            }
            catch (InvalidOperationException)
            {
                Interlocked.Decrement(ref _pending); // the looper has quit
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrentThread)
            {
                d(state);
            }
            else
            {
                Invoke(() => { d(state); return 0; }).Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public Task<T> Invoke<T>(Func<T> func)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try
                {
                    result.SetResult(func());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            }, null);
            return result.Task;
        }

        /// <summary>Android's Handler.PostDelayed loop: the callback repeats while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(__ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Completes once no work is queued or running here or in the thread pool, no HTTP request
        /// is in flight and all has been quiet for <paramref name="quiet"/>; gives up after
        /// <paramref name="max"/>. Polls on a thread of its own, so as not to count itself.
        /// </summary>
        public Task WaitIdle(TimeSpan quiet, TimeSpan max) => Task.Factory.StartNew(() =>
        {
            var watch = Stopwatch.StartNew();
            long quietSince = 0;
            (long, long) seen = (-1, -1);
            while (watch.Elapsed < max)
            {
                (long, long) now = (Interlocked.Read(ref _done), ThreadPool.CompletedWorkItemCount);
                if (now != seen || Volatile.Read(ref _pending) > 0 || Volatile.Read(ref s_httpInFlight) > 0 || ThreadPool.PendingWorkItemCount > 0)
                {
                    quietSince = watch.ElapsedMilliseconds;
                }
                else if (watch.ElapsedMilliseconds - quietSince >= quiet.TotalMilliseconds)
                {
                    return;
                }
                seen = now;
                Thread.Sleep(10);
            }
        }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);

        public void Quit() => _queue.CompleteAdding();

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (Action work in _queue.GetConsumingEnumerable())
            {
                try
                {
                    // A thread's culture on Android is the thread's own, set last by the app (through
                    // the default it also sets), not restored with each await's execution context.
                    CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.CurrentCulture;
                    CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture ?? CultureInfo.CurrentUICulture;
                    work();
                    AfterWork?.Invoke();
                }
                catch (Exception e)
                {
                    lock (Errors)
                    {
                        Errors.Add(e);
                    }
                    Console.Error.WriteLine("! " + e);
                }
                Interlocked.Increment(ref _done);
                Interlocked.Decrement(ref _pending);
            }
        }

        private sealed class Observer<T> : IObserver<T>
        {
            private readonly Action<T> _next;

            public Observer(Action<T> next) => _next = next;

            public void OnNext(T value) => _next(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
