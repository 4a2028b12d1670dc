/*
 * Composes typed task functions into a pipeline that passes each stage's result to the next.
 * Stages are stored as untyped TaskFunction entries and called through RunUnsafe, while Add's
 * signature ties each new stage's input type to the previous stage's output type. Progress is
 * reported as one step per stage, with each stage's own reports nested into the current step.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.ContentModel.Progress;

namespace Prinonor.ContentModel.Threading
{
    public class TaskChain<TIn, TOut> : TaskFunction<TIn, TOut>
    {
        private readonly List<TaskFunction> _tasks;

        public TaskChain(TaskFunction<TIn, TOut> func)
        {
            SimpleContracts.RequiresNotNull(func, nameof(func));
            _tasks = new List<TaskFunction> { func };
        }

        private TaskChain(List<TaskFunction> tasks)
        {
            _tasks = tasks;
        }

        /// <summary>
        /// Copies the stage list into a new chain, so the chain Add is called on stays unchanged
        /// and can be extended differently elsewhere.
        /// </summary>
        public TaskChain<TIn, TNewOut> Add<TNewOut>(TaskFunction<TOut, TNewOut> func)
        {
            SimpleContracts.RequiresNotNull(func, nameof(func));
            return new TaskChain<TIn, TNewOut>(new List<TaskFunction>(_tasks) { func });
        }


        protected override async Task<TOut> Execute(TIn parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            var steps = new SteppedProgress(_tasks.Count, progress);
            steps.Start();
            // For example, with three stages, the second stage reporting 0.5 gives 1/3 + 0.5/3 =
            // 0.5 overall.
            var subProgress = new ImmediateProgress<ProgressState>(steps.SubProgress);
            object current = parameter;
            foreach (var task in _tasks)
            {
                current = await task.RunUnsafe(current, ct, subProgress).ConfigureAwait(false);
                steps.Next();
            }

            return (TOut)current;
        }
    }

    public static class TaskChainHelper
    {
        public static TaskChain<TIn, TOut> Of<TIn, TMid1, TMid2, TMid3, TMid4, TOut>(TaskFunction<TIn, TMid1> task1, TaskFunction<TMid1, TMid2> task2, TaskFunction<TMid2, TMid3> task3, TaskFunction<TMid3, TMid4> task4, TaskFunction<TMid4, TOut> task5)
        {
            return new TaskChain<TIn, TMid1>(task1).Add(task2).Add(task3).Add(task4).Add(task5);
        }
    }
}
