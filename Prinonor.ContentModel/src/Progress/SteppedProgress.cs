/*
 * Reports progress through a fixed number of steps to an IProgress sink. Start reports step 0,
 * each Next advances one step, and SubProgress reports a nested state inside the step currently in
 * progress.
 */
using System;
using Prinonor.Common;

namespace Prinonor.ContentModel.Progress
{
    public class SteppedProgress
    {
        private readonly int _totalSteps;
        private readonly IProgress<ProgressState> _progress;
        private int _step;
        public SteppedProgress(int totalSteps, IProgress<ProgressState> progress)
        {
            SimpleContracts.Requires(totalSteps > 0, null);
            _totalSteps = totalSteps;
            _progress = SimpleContracts.NotNull(progress);
        }

        public void Start()
        {
            _progress.Report(new ProgressState(0, _totalSteps));
        }

        public void Next()
        {
            // Next may be called at most totalSteps times, which ends at a fully completed state.
            SimpleContracts.Requires(_step < _totalSteps, "Next called too often!");
            _step += 1;
            _progress.Report(new ProgressState(_step, _totalSteps));
        }

        public void SubProgress(ProgressState subProgress)
        {
            _progress.Report(new ProgressState(_step, _totalSteps, subProgress));
        }
    }
}
