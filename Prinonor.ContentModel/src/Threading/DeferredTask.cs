/*
 * Runs an asynchronous runner after a deferral and merges repeated schedule requests into fewer
 * runs. ScheduleInternal drives a small state machine under _lock: the first request dispatches a
 * background loop, a request during the wait restarts the wait, and a request while the runner
 * executes marks one more run to follow. Dispatch loops over ScheduleAndRun, which waits for the
 * current deferral, moves to Running and invokes the runner; ConsiderReSchedule then decides
 * whether another pass is needed. Cancel returns the state to Initial and cancels the token shared
 * by the wait and the runner.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;

namespace Prinonor.ContentModel.Threading
{
    public class DeferredTask
    {
        private readonly object _lock = new object();
        private TaskCompletionSource<bool> _completionSource = new TaskCompletionSource<bool>();

        private readonly Func<CancellationToken, Task> _runner;
        private readonly int _defaultDeferralInMilliseconds;

        /// <summary>
        /// Written without the lock before the state is checked, and read by ScheduleAndRun at the
        /// start of each pass, so the most recent request's deferral is the one waited for.
        /// </summary>
        private int _currentDeferralInMilliseconds;
        private State _state = State.Initial;
        private CancellationTokenSource _cancellationTokenSource;

        public DeferredTask(Func<CancellationToken, Task> runner, TimeSpan defaultDeferral)
            : this(runner, (int)defaultDeferral.TotalMilliseconds)
        {
        }

        private DeferredTask(Func<CancellationToken, Task> runner, int defaultDeferralInMilliseconds)
        {
            SimpleContracts.RequiresNotNull(runner, nameof(runner));
            SimpleContracts.Requires<ArgumentException>(defaultDeferralInMilliseconds > 0, $"{nameof(defaultDeferralInMilliseconds)} should be greater than zero");

            _runner = runner;
            _defaultDeferralInMilliseconds = defaultDeferralInMilliseconds;
        }

        private void ScheduleInternal(int deferralInMilliseconds)
        {
            Interlocked.Exchange(ref _currentDeferralInMilliseconds, deferralInMilliseconds);
            lock (_lock)
            {
                switch (_state)
                {
                    // Cancelling the delay's token makes Dispatch's handler see
                    // WaitingForExecution with no source, so it creates a new source and waits
                    // again with the new deferral. For example, with a 500 ms default, calling
                    // Schedule at 0 ms and again at 300 ms starts the runner at about 800 ms.
                    case State.WaitingForExecution:
                        {
                            // simple - just set new deferral
                            _cancellationTokenSource?.Cancel();
                            _cancellationTokenSource = null;
                            break;
                        }
                    case State.Running:
                        {
                            // this will re-schedule when finished
                            _state = State.ReScheduled;
                            break;
                        }
                    case State.ReScheduled:
                        {
                            // already in correct state.
                            break;
                        }
                    // Initial state: Dispatch runs synchronously up to its Task.Yield while this
                    // lock is held. ScheduleAndRun takes the same lock before checking the state,
                    // so it cannot observe the state until WaitingForExecution has been set here.
                    default:
                        // fire and forget = dispatch
                        Dispatch().FireAndForget();
                        _state = State.WaitingForExecution;
                        break;
                }    
            }
        }

        public void ScheduleInstant() => ScheduleInternal(0);
        public void Schedule() => ScheduleInternal(_defaultDeferralInMilliseconds);

        /// <summary>
        /// The source is taken out under the lock but cancelled after the lock is released, so
        /// callbacks registered on the token run without _lock held.
        /// </summary>
        public void Cancel()
        {
            CancellationTokenSource cts;
            lock (_lock)
            {
                _state = State.Initial;
                cts = _cancellationTokenSource;
                _cancellationTokenSource = null;
            }
            cts?.Cancel();
        }

        private enum State
        {
            Initial,
            WaitingForExecution,
            Running,
            ReScheduled
        }

        public event EventHandler<ExceptionEventArgs> ExceptionOccured;


        private async Task Dispatch()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            var completion = _completionSource;
            var cancellationToken = _cancellationTokenSource.Token;

            // necessary here to ensure state is set
            await Task.Yield();

            // now loop until state is initial
            bool shouldReRun;
            do
            {
                try
                {
                    await ScheduleAndRun(cancellationToken).ConfigureAwait(false);
                    shouldReRun = ConsiderReSchedule();
                    completion.TrySetResult(true);
                }
                catch (TaskCanceledException tce)
                {
                    // we only filter those based on our cancellation token
                    // since other tasks having this as 'parent' could(And will) trigger it as well
                    if (tce.CancellationToken != cancellationToken)
                    {
                        shouldReRun = ConsiderReSchedule();
                        completion.TrySetCanceled();
                    }
                    else
                    {
                        // Our own token was cancelled: either a reschedule during the delay (state
                        // still WaitingForExecution, no source) or Cancel (state Initial, or a new
                        // Dispatch already holds its own source after a following Schedule).
                        lock (_lock)
                        {
                            if (_state != State.WaitingForExecution || _cancellationTokenSource != null)
                            {
                                shouldReRun = false;
                                continue;
                            }
                            // A fresh source replaces the cancelled one so the next pass's delay
                            // and runner can be cancelled again. The loop then re-reads the
                            // current deferral.
                            _cancellationTokenSource = new CancellationTokenSource();
                            cancellationToken = _cancellationTokenSource.Token;
                            shouldReRun = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures other than cancellation still honour a pending reschedule before
                    // the exception is raised to subscribers, so one failed run does not stop
                    // later runs.
                    shouldReRun = ConsiderReSchedule();
                    completion.TrySetException(e);
                    ExceptionOccured?.Invoke(this, new ExceptionEventArgs(e));
                }
                finally
                {
                    lock (_lock)
                    {
                        completion = _completionSource = new TaskCompletionSource<bool>();
                    }
                }

            } while (shouldReRun);
        }

        private async Task ScheduleAndRun(CancellationToken cancellationToken)
        {
            var deferral = _currentDeferralInMilliseconds;
            if (deferral > 0)
            {
                await Task.Delay(deferral, cancellationToken).ConfigureAwait(false);
            }
            
            lock (_lock)
            {
                // A pass may start the runner only from WaitingForExecution. Any other state makes
                // this throw, which Dispatch handles in its general exception branch and reports
                // through ExceptionOccured.
                SimpleContracts.Requires<InvalidOperationException>(_state == State.WaitingForExecution,
                    $"Is in state {_state.ToString("g")}. Required State: WaitingForExecution");
                _state = State.Running;
            }

            await _runner.Invoke(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Called after each pass. A request that arrived while Running earns exactly one more
        /// pass, because repeated requests in that state all collapse into ReScheduled; otherwise
        /// the task returns to Initial, so the next Schedule dispatches a new loop.
        /// </summary>
        private bool ConsiderReSchedule()
        {
            lock (_lock)
            {
                if (_state == State.ReScheduled)
                {
                    _state = State.WaitingForExecution;
                    return true;
                }
                _state = State.Initial;
                return false;
            }
        }
    }

    /// <summary>
    /// Carries an exception raised during a pass to ExceptionOccured handlers; occuredException
    /// must not be null.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        // ReSharper disable once NotAccessedField.Local
        // might be usefull for the future
        private readonly Exception _exception;
        public ExceptionEventArgs(Exception occuredException)
        {
            SimpleContracts.RequiresNotNull(occuredException, nameof(occuredException));
            _exception = occuredException;
        }
    }
}
