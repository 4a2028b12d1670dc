// Stand-in for MvvmCross (not served by NuGet here): only the members this project calls.
// Synchronous and asynchronous commands (System.Windows.Input.ICommand).
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Logging;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxCommand<T> : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        bool IsRunning { get; }
        Task ExecuteAsync(object parameter = null);
        void Cancel();
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        bool IsRunning { get; }
        Task ExecuteAsync(T parameter);
        void Cancel();
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The stub calls handlers at once on the raising thread and keeps them by strong
        /// reference. MvvmCross holds them weakly and can raise the event on the UI thread.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// A missing parameter becomes default(T); a wrong type is an error.
        /// </summary>
        protected static T Cast<T>(object parameter) => parameter == null ? default : (T)parameter;
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute?.Invoke() ?? true;

        public bool CanExecute(object parameter) => CanExecute();

        public void Execute()
        {
            if (CanExecute())
            {
                _execute();
            }
        }

        public void Execute(object parameter) => Execute();
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;

        public bool CanExecute(object parameter) => CanExecute(Cast<T>(parameter));

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(parameter);
            }
        }

        public void Execute(object parameter) => Execute(Cast<T>(parameter));
    }

    /// <summary>
    /// Runs ExecuteAsyncImpl, at most once at a time unless concurrent executions are allowed (a
    /// request while running does nothing). Cancel() cancels the token of the running executions;
    /// an OperationCanceledException after Cancel() is swallowed. Execute(object) starts it without
    /// waiting and logs a failure.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly object _lock = new object();
        private readonly bool _allowConcurrentExecutions;
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private int _running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => Volatile.Read(ref _running) > 0;

        public void Cancel()
        {
            lock (_lock)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }

        public bool CanExecute(object parameter) => (_allowConcurrentExecutions || !IsRunning) && CanExecuteImpl(parameter);

        public void Execute(object parameter)
        {
            ExecuteCoreAsync(parameter).ContinueWith(
                t => MvxInternalLog.Warn("Command failed", t.Exception?.GetBaseException()),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        protected abstract bool CanExecuteImpl(object parameter);

        protected abstract Task ExecuteAsyncImpl(object parameter, CancellationToken cancellationToken);

        protected async Task ExecuteCoreAsync(object parameter)
        {
            CancellationToken token;
            lock (_lock)
            {
                if (!CanExecute(parameter))
                {
                    return;
                }
                _running++;
                token = _cancellationTokenSource.Token;
            }
            RaiseCanExecuteChanged();
            try
            {
                await ExecuteAsyncImpl(parameter, token).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
            }
            finally
            {
                lock (_lock)
                {
                    _running--;
                }
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<CancellationToken, Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this(_ => execute(), canExecute, allowConcurrentExecutions)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute() => base.CanExecute(null);

        public void Execute() => base.Execute(null);

        public Task ExecuteAsync(object parameter = null) => ExecuteCoreAsync(parameter);

        protected override bool CanExecuteImpl(object parameter) => _canExecute?.Invoke() ?? true;

        protected override Task ExecuteAsyncImpl(object parameter, CancellationToken cancellationToken) => _execute(cancellationToken);
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, CancellationToken, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this((p, _) => execute(p), canExecute, allowConcurrentExecutions)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public MvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => base.CanExecute(parameter);

        public void Execute(T parameter) => base.Execute(parameter);

        public Task ExecuteAsync(T parameter) => ExecuteCoreAsync(parameter);

        protected override bool CanExecuteImpl(object parameter) => _canExecute?.Invoke(Cast<T>(parameter)) ?? true;

        protected override Task ExecuteAsyncImpl(object parameter, CancellationToken cancellationToken) => _execute(Cast<T>(parameter), cancellationToken);
    }
}
