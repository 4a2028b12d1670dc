/*
 * Runs a visitor over every element of a list taken from the input, using a fixed number of
 * workers, and returns the input itself. Execute produces Work items into an AsyncCollection with
 * room for three items per worker; each Worker takes items, runs the visitor on them and counts
 * completions. Whenever a worker's nested progress changes or an element finishes, a shared
 * updater sums the completed counts, collects each worker's current nested state and reports them
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.ContentModel.Progress;
using Nito.AsyncEx;
using static Prinonor.Common.Extensions.TaskExtensions;

namespace Prinonor.ContentModel.Threading
{
    public class TaskListVisitor<TInOut, TListElement> : TaskFunction<TInOut, TInOut>
    {
        private readonly Func<TInOut, IReadOnlyCollection<TListElement>> _elementFunction;
        private readonly TaskFunction<TListElement, TListElement> _visitor;
        private readonly int _concurrency;

        public TaskListVisitor(Func<TInOut, IReadOnlyCollection<TListElement>> elementFunction, TaskFunction<TListElement, TListElement> visitor, int concurrency = 2)
        {
            SimpleContracts.Requires(concurrency > 0, "Need > 0 concurrency!");
            _elementFunction = SimpleContracts.NotNull(elementFunction);
            _visitor = SimpleContracts.NotNull(visitor);
            _concurrency = concurrency;
        }

        protected override async Task<TInOut> Execute(TInOut parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            // The element count fixed here is the total used by every progress report.
            var inList = _elementFunction.Invoke(parameter);
            var elementCount = inList.Count;

            var workers = new Worker[_concurrency];
            var workCollection = new AsyncCollection<Work>(_concurrency * 3);
            var progressUpdater = CreateSubProgressUpdater(progress, workers, elementCount);
            for (var i = 0; i < _concurrency; i++)
                workers[i] = new Worker(_visitor, progressUpdater, ct);

            progress.Report(new ProgressState(0, elementCount));
            var workerTasks = Task.WhenAll(workers.Select(w => w.Start(workCollection)));

            int index = 0;
            foreach (var element in inList)
            {
                // Cancellation stops the producer; workers also observe the same token. Once every
                // worker has ended (a visitor failed in each), nothing takes from the full
                // collection any more, so adding stops and the workers' failure is awaited below.
                var add = workCollection.AddAsync(new Work(index++, element), ct);
                if (await Task.WhenAny(add, workerTasks).AnyContext() != add)
                    break;
                await add.AnyContext();
            }
            workCollection.CompleteAdding();
            // Completing the collection lets each worker's loop end once the queue drains.
            // Awaiting the workers then surfaces any visitor failure.
            await workerTasks.AnyContext();
            // make sure we don't clip that out reporting
            progressUpdater();

            return parameter;
        }

        /// <summary>
        /// Builds the action each worker calls after every progress change. For example, with 10
        /// elements, workers that have completed 3 and 2 elements, one worker at 0.5 within its
        /// element and the other idle (null), the report is 5/10 + 0.5/10 = 0.55.
        /// </summary>
        private Action CreateSubProgressUpdater(IProgress<ProgressState> progress, Worker[] workers, int totalSteps)
        {
            if (progress is NoopProgress)
                return () => {};

            // One slot per worker, reused across calls. Each report copies the array into a new
            // list, so later updates do not change a state that has already been reported.
            var subProgress = new ProgressState[_concurrency];
            return () =>
            {
                var overallStepsCompleted = 0;
                for (var i = 0; i < _concurrency; i++)
                {
                    var workState = workers[i].GetProgress();
                    overallStepsCompleted += workState.Completed;
                    subProgress[i] = workState.StepState;
                }
                progress.Report(new ProgressState(overallStepsCompleted, totalSteps, new List<ProgressState>(subProgress)));
            };
        }

        private class Work
        {
            private readonly int at;
            public TListElement Param { get; }

            public Work(int index, TListElement param)
            {
                at = index;
                Param = param;
            }
        }
        /// <summary>
        /// Snapshot of one worker: the number of elements it has finished, and its nested state for
        /// the element in progress, or null between elements.
        /// </summary>
        private struct WorkState
        {
            public ProgressState StepState { get; }
            public int Completed { get; }
            public WorkState(int completed, ProgressState stepState)
            {
                Completed = completed;
                StepState = stepState;
            }
        }

        private class Worker
        {
            private readonly TaskFunction<TListElement, TListElement> _func;
            private readonly Action _progressUpdater;
            private readonly CancellationToken _ct;
            private readonly object _workLock = new object();
            private ProgressState _progressState;
            private int _completed;
            public Worker(TaskFunction<TListElement, TListElement> func, Action progressUpdater, CancellationToken ct)
            {
                _func = func;
                _progressUpdater = progressUpdater;
                _ct = ct;
            }

            internal async Task Start(AsyncCollection<Work> asyncCollection)
            {
                var progress = new ImmediateProgress<ProgressState>(SetProgress);
                // The loop ends once the queue is completed and drained.
                while (await asyncCollection.OutputAvailableAsync(_ct).AnyContext())
                {
                    Work work;
                    try
                    {
                        work = await asyncCollection.TakeAsync(_ct).AnyContext();
                    }
                    catch (InvalidOperationException)
                    {
                        // Another worker took the last element after both saw output available.
                        break;
                    }
                    // The visitor's returned element is discarded. A visitor failure leaves this
                    // loop and faults the worker's task, which the producer loop in Execute
                    // notices through workerTasks.
                    await _func.Run(work.Param, _ct, progress).AnyContext();
                    Interlocked.Increment(ref _completed);
                    // Clearing the nested state after counting the element stops its last nested
                    // fraction from being added on top of the completed count in later reports.
                    SetProgress(null);
                }
            }

            /// <summary>
            /// Stores the worker's nested state under _workLock, then runs the shared updater
            /// outside the lock, because the updater takes every worker's lock in turn.
            /// </summary>
            private void SetProgress(ProgressState progressState)
            {
                lock (_workLock)
                {
                    _progressState = progressState;
                }
                _progressUpdater();
            }

            internal WorkState GetProgress()
            {
                lock (_workLock)
                {
                    return new WorkState(_completed, _progressState);
                }
            }
        }
    }
}
