/*
 * Describes progress as a count of finished steps out of a total, optionally refined by nested
 * states for the step in progress. Nested states can carry their own nested states, so Progress is
 * computed recursively on every read.
 */
using System.Collections.Generic;
using System.Linq;
using Prinonor.Common.Extensions;

namespace Prinonor.ContentModel.Progress
{
    public class ProgressState
    {
        private readonly IReadOnlyList<ProgressState> _subProgress;
        public int TotalSteps { get; }
        public int CurrentStep { get; }

        /// <summary>
        /// Each nested state's fraction counts as part of one step. For example, at step 2 of 4
        /// with one nested state at 0.5, this gives 2/4 + 0.5/4 = 0.625. Null entries are skipped,
        /// and the sum is passed through InRange with bounds 0 and 1.
        /// </summary>
        public double Progress
        {
            get
            {
                var currentStepsProgress = (double)CurrentStep / TotalSteps;
                if (_subProgress != null)
                {
                    currentStepsProgress += _subProgress.Where(p => p != null)
                                                        .Select(p => p.Progress)
                                                        .Sum() / TotalSteps;
                }
                return currentStepsProgress.InRange(0.0d, 1.0d);
            }
        }

        public ProgressState(int currentStep, int totalSteps)
        {
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
        }

        public ProgressState(int currentStep, int totalSteps, ProgressState subProgress)
        {
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
            _subProgress = new List<ProgressState>{subProgress};
        }
        public ProgressState(int currentStep, int totalSteps, IReadOnlyList<ProgressState> subProgress)
        {
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
            _subProgress = subProgress;
        }
    }
}
