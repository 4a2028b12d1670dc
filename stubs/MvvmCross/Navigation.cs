// Stand-in for MvvmCross (not served by NuGet here): only the members this project calls.
// Navigation without views: a stack of open view models that a host (terminal, tests) can watch.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public class MvxNavigateEventArgs : EventArgs
    {
        public MvxNavigateEventArgs(IMvxViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public IMvxViewModel ViewModel { get; }
    }

    public interface IMvxNavigationService
    {
        /// <summary>
        /// Raised once a view model is open and on top (after ViewAppeared).
        /// </summary>
        event EventHandler<MvxNavigateEventArgs> AfterNavigate;

        /// <summary>
        /// Raised once a view model is closed and destroyed (after the one below reappeared).
        /// </summary>
        event EventHandler<MvxNavigateEventArgs> AfterClose;

        /// <summary>
        /// The open view models, bottom first; the last one is the current screen.
        /// </summary>
        IReadOnlyList<IMvxViewModel> Stack { get; }

        Task Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<TResult> Navigate<TViewModel, TResult>() where TViewModel : IMvxViewModelResult<TResult>;
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>;
        Task Navigate(Type viewModelType);
        Task Navigate(IMvxViewModel viewModel);
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result);
    }

    /// <summary>
    /// Opening: the view model is built by IoCConstruct, then Prepare(), Prepare(param), Start(),
    /// Initialize() awaited; the previous top gets ViewDisappearing/ViewDisappeared, the new one
    /// ViewCreated/ViewAppearing/ViewAppeared and goes on the stack. Closing: ViewDisappearing,
    /// ViewDisappeared, ViewDestroy(true), off the stack; if it was on top, the one below gets
    /// ViewAppearing/ViewAppeared. Result navigations complete when the view model closes.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly object _lock = new object();
        private readonly List<IMvxViewModel> _stack = new List<IMvxViewModel>();

        public event EventHandler<MvxNavigateEventArgs> AfterNavigate;

        public event EventHandler<MvxNavigateEventArgs> AfterClose;

        public IReadOnlyList<IMvxViewModel> Stack
        {
            get
            {
                lock (_lock)
                {
                    return _stack.ToArray();
                }
            }
        }

        public Task Navigate<TViewModel>() where TViewModel : IMvxViewModel => Navigate(typeof(TViewModel));

        public async Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = Create<TViewModel>();
            await Open(viewModel, () => viewModel.Prepare(param)).ConfigureAwait(false);
        }

        public async Task<TResult> Navigate<TViewModel, TResult>() where TViewModel : IMvxViewModelResult<TResult>
        {
            var viewModel = Create<TViewModel>();
            var completion = viewModel.CloseCompletionSource = NewCompletionSource();
            await Open(viewModel, null).ConfigureAwait(false);
            return ToResult<TResult>(await completion.Task.ConfigureAwait(false));
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = Create<TViewModel>();
            var completion = viewModel.CloseCompletionSource = NewCompletionSource();
            await Open(viewModel, () => viewModel.Prepare(param)).ConfigureAwait(false);
            return ToResult<TResult>(await completion.Task.ConfigureAwait(false));
        }

        public Task Navigate(Type viewModelType)
        {
            if (!typeof(IMvxViewModel).IsAssignableFrom(viewModelType))
            {
                throw new ArgumentException($"{viewModelType.FullName} is not a view model.", nameof(viewModelType));
            }
            return Open((IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType), null);
        }

        /// <summary>
        /// Opens a view model built elsewhere (its Prepare and Initialize run as for a new one).
        /// </summary>
        public Task Navigate(IMvxViewModel viewModel) => Open(viewModel ?? throw new ArgumentNullException(nameof(viewModel)), null);

        public Task<bool> Close(IMvxViewModel viewModel) => Task.FromResult(CloseCore(viewModel, null));

        public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result) => Task.FromResult(CloseCore(viewModel, result));

        private static TViewModel Create<TViewModel>() => (TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));

        private static TaskCompletionSource<object> NewCompletionSource() => new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);

        private static TResult ToResult<TResult>(object result) => result is TResult typed ? typed : default;

        private async Task Open(IMvxViewModel viewModel, Action prepareWithParameter)
        {
            viewModel.Prepare();
            prepareWithParameter?.Invoke();
            viewModel.Start();
            await viewModel.Initialize().ConfigureAwait(false);

            IMvxViewModel previous;
            lock (_lock)
            {
                previous = _stack.Count > 0 ? _stack[_stack.Count - 1] : null;
                _stack.Add(viewModel);
            }
            previous?.ViewDisappearing();
            previous?.ViewDisappeared();
            viewModel.ViewCreated();
            viewModel.ViewAppearing();
            viewModel.ViewAppeared();
            AfterNavigate?.Invoke(this, new MvxNavigateEventArgs(viewModel));
        }

        private bool CloseCore(IMvxViewModel viewModel, object result)
        {
            IMvxViewModel below = null;
            bool found;
            lock (_lock)
            {
                var index = _stack.LastIndexOf(viewModel);
                found = index >= 0;
                if (found)
                {
                    _stack.RemoveAt(index);
                    if (index == _stack.Count && index > 0)
                    {
                        below = _stack[index - 1];
                    }
                }
            }
            if (found)
            {
                viewModel.ViewDisappearing();
                viewModel.ViewDisappeared();
                viewModel.ViewDestroy(true);
                below?.ViewAppearing();
                below?.ViewAppeared();
            }
            CompletionSourceOf(viewModel)?.TrySetResult(result);
            if (found)
            {
                AfterClose?.Invoke(this, new MvxNavigateEventArgs(viewModel));
            }
            return found;
        }

        private static TaskCompletionSource<object> CompletionSourceOf(IMvxViewModel viewModel)
        {
            var resultInterface = Array.Find(viewModel.GetType().GetInterfaces(),
                i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxViewModelResult<>));
            return (TaskCompletionSource<object>)resultInterface?.GetProperty(nameof(IMvxViewModelResult<object>.CloseCompletionSource))?.GetValue(viewModel);
        }
    }
}
