/*
 * Exercises the task types that report progress: a chain that feeds each step's result into the
 * next, a visitor that runs one step over every element of a list, and a deferred task that runs
 * its action after a delay. Step reports half and full progress around a yield, and ReportList
 * records every reported fraction. The deferred-task tests measure time with a stopwatch and poll
 * with WaitUntil, so they depend on real delays rather than on a controlled clock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Xunit;

namespace BelviNix.Tests.Library
{
    public class ThreadingTests
    {
        /// <summary>
        /// Reports 1 of 2 and 2 of 2 around Task.Yield, so the caller always sees a midway report
        /// before the function runs; the cancellation token is ignored.
        /// </summary>
        private class Step<TIn, TOut> : TaskFunction<TIn, TOut>
        {
            private readonly Func<TIn, TOut> _func;
            public Step(Func<TIn, TOut> func) => _func = func;

            protected override async Task<TOut> Execute(TIn parameter, CancellationToken ct, IProgress<ProgressState> progress)
            {
                progress.Report(new ProgressState(1, 2));
                await Task.Yield();
                progress.Report(new ProgressState(2, 2));
                return _func(parameter);
            }
        }

        /// <summary>
        /// Records progress values in the order they arrive; the lock matters because the visitor
        /// may report from several tasks at the same time.
        /// </summary>
        private class ReportList : IProgress<ProgressState>
        {
            public List<double> Values { get; } = new List<double>();
            public void Report(ProgressState value)
            {
                lock (Values)
                {
                    Values.Add(value.Progress);
                }
            }
        }

        [Fact]
        public async Task TaskChainRunsStepsInOrderAndProgressReachesOne()
        {
            // Three steps turn 1 into 2, then into "2x", then into "2xy"; each Add may change the
            // output type of the chain.
            var chain = new TaskChain<int, int>(new Step<int, int>(i => i + 1))
                .Add(new Step<int, string>(i => i + "x"))
                .Add(new Step<string, string>(s => s + "y"));
            var progress = new ReportList();

            var result = await chain.Run(1, CancellationToken.None, progress);

            Assert.Equal("2xy", result);
            // The first step half done is reported as half of one third.
            Assert.Contains(progress.Values, v => Math.Abs(v - 0.5 / 3) < 1e-9);
            // The last report must be exactly 1 and the reports must never decrease; together with
            // the one-sixth check, this fits each step filling an equal slice of the whole.
            Assert.Equal(1.0, progress.Values.Last());
            Assert.True(progress.Values.Zip(progress.Values.Skip(1), (a, b) => b >= a).All(x => x));
        }

        [Fact]
        public async Task TaskListVisitorVisitsEveryElementAndReturnsInput()
        {
            var visited = new ConcurrentBag<int>();
            var input = Enumerable.Range(1, 20).ToList();
            var visitor = new TaskListVisitor<List<int>, int>(l => l, new Step<int, int>(i =>
            {
                visited.Add(i);
                return i;
            }), 3);
            var progress = new ReportList();

            // The visitor returns its input object itself, and each element is visited exactly
            // once in any order, which is why visited is sorted before comparing.
            var result = await visitor.Run(input, CancellationToken.None, progress);

            Assert.Same(input, result);
            Assert.Equal(input, visited.OrderBy(i => i));
            Assert.Equal(1.0, progress.Values.Last());

            // A visitor that fails in every worker ends the run with its error while elements remain.
            var failing = new TaskListVisitor<List<int>, int>(l => l, new Step<int, int>(i => throw new FormatException()), 2);
            // WaitAsync bounds the wait to 10 seconds, so a visitor that hangs after its step
            // fails ends the test with a timeout instead of blocking it.
            await Assert.ThrowsAsync<FormatException>(() => failing.Run(input, CancellationToken.None, progress).WaitAsync(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public async Task DeferredTaskRestartsOnScheduleDuringDelay()
        {
            var clock = Stopwatch.StartNew();
            // RunContinuationsAsynchronously keeps the test's continuation off the thread that
            // runs the deferred action.
            var ranAt = new TaskCompletionSource<long>(TaskCreationOptions.RunContinuationsAsynchronously);
            var task = new DeferredTask(ct =>
            {
                ranAt.TrySetResult(clock.ElapsedMilliseconds);
                return Task.CompletedTask;
            }, TimeSpan.FromMilliseconds(1500));

            task.Schedule();
            await Task.Delay(300);
            var rescheduledAt = clock.ElapsedMilliseconds;
            // The first Schedule started a 1500 ms delay; rescheduling 300 ms later must restart
            // it, so the run should come about 1500 ms after rescheduledAt.
            task.Schedule();

            // 1400 leaves 100 ms for timer imprecision, yet stays above the 1200 ms after
            // rescheduledAt that a delay which did not restart would give.
            Assert.True(await ranAt.Task >= rescheduledAt + 1400);
        }

        [Fact]
        public async Task DeferredTaskRunsOnceMoreForSchedulesDuringARun()
        {
            var runs = 0;
            // The gate keeps the first run busy, so the three Schedule calls below land while it
            // is still running.
            var gate = new SemaphoreSlim(0);
            var task = new DeferredTask(async ct =>
            {
                Interlocked.Increment(ref runs);
                await gate.WaitAsync(ct);
            }, TimeSpan.FromMilliseconds(20));

            // ScheduleInstant starts the run at once, without waiting out the 20 ms delay.
            task.ScheduleInstant();
            await WaitUntil(() => runs == 1);
            task.Schedule();
            task.Schedule();
            task.Schedule();
            // Releasing the first run must lead to exactly one more run for the three schedules
            // made during it; after that run is released too, waiting 200 ms shows that no third
            // run follows.
            gate.Release();
            await WaitUntil(() => runs == 2);
            gate.Release();
            await Task.Delay(200);
            Assert.Equal(2, runs);
        }

        [Fact]
        public async Task DeferredTaskCancelStopsAPendingRun()
        {
            var runs = 0;
            var task = new DeferredTask(ct =>
            {
                Interlocked.Increment(ref runs);
                return Task.CompletedTask;
            }, TimeSpan.FromMilliseconds(100));

            // Cancel comes well within the 100 ms delay, so the run must never happen.
            task.Schedule();
            task.Cancel();
            await Task.Delay(300);
            Assert.Equal(0, runs);

            // Scheduled again before the cancelled dispatch has seen its cancellation: one run, and
            // no second dispatch that finds the task already running.
            var failures = 0;
            // The handler is attached only now, so it counts failures from the schedule, cancel,
            // schedule sequence alone.
            task.ExceptionOccured += (sender, e) => Interlocked.Increment(ref failures);
            task.Schedule();
            task.Cancel();
            task.Schedule();
            await WaitUntil(() => runs == 1);
            await Task.Delay(200);
            Assert.Equal(1, runs);
            Assert.Equal(0, failures);
        }

        /// <summary>
        /// Polls every 10 ms for up to 200 tries, about 2 seconds, then asserts, so a condition
        /// that is never met fails the test instead of letting it go on.
        /// </summary>
        private static async Task WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(10);
            }
            Assert.True(condition());
        }
    }
}
