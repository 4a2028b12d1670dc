// Stand-in for MvvmCross (not served by NuGet here): only the members this project calls.
// View-model bases and lifecycle, bundles, the application and its app start.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            return RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            var member = body as MemberExpression ?? throw new ArgumentException("The expression must name a property.", nameof(property));
            return RaisePropertyChanged(member.Member.Name);
        }

        /// <summary>
        /// In this stub PropertyChanged is invoked at once on the calling thread and a completed
        /// task is returned, unlike MvvmCross, which by default raises it through the main-thread
        /// dispatcher.
        /// </summary>
        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            PropertyChanged?.Invoke(this, changedArgs);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged; returns false (and raises nothing) when it is unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    public interface IMvxViewModel
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
        void Init(IMvxBundle parameters);
        void ReloadState(IMvxBundle state);
        void SaveState(IMvxBundle state);
        void Start();
        void Prepare();
        Task Initialize();
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    /// <summary>
    /// A view model that closes with a result; the navigation service sets CloseCompletionSource
    /// and completes it on close (null, i.e. default(TResult), when closed without a result).
    /// </summary>
    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void ViewCreated()
        {
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappearing()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }

        public void Init(IMvxBundle parameters) => InitFromBundle(parameters);

        public void ReloadState(IMvxBundle state) => ReloadFromBundle(state);

        public void SaveState(IMvxBundle state) => SaveStateToBundle(state);

        public virtual void Start()
        {
        }

        public virtual void Prepare()
        {
        }

        public virtual Task Initialize() => Task.CompletedTask;

        protected virtual void InitFromBundle(IMvxBundle parameters)
        {
        }

        protected virtual void ReloadFromBundle(IMvxBundle state)
        {
        }

        protected virtual void SaveStateToBundle(IMvxBundle bundle)
        {
        }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModelResult<TResult> : MvxViewModel, IMvxViewModelResult<TResult>
    {
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public abstract class MvxViewModel<TParameter, TResult> : MvxViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public interface IMvxApplication
    {
        void Initialize();
        Task Startup();
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Called by the app start before it opens the first view model.
        /// </summary>
        public virtual Task Startup() => Task.CompletedTask;

        /// <summary>
        /// Registers (lazily) an MvxAppStart that opens TViewModel.
        /// </summary>
        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, MvxAppStart<TViewModel>>();
        }

        /// <summary>
        /// Registers (lazily, built by constructor injection) the app's own app start.
        /// </summary>
        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();
        }
    }

    public interface IMvxAppStart
    {
        bool IsStarted { get; }
        void Start(object hint = null);
        Task StartAsync(object hint = null);
        void ResetStart();
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        private int _started;

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        protected IMvxApplication Application { get; }

        protected IMvxNavigationService NavigationService { get; }

        public bool IsStarted => _started != 0;

        /// <summary>
        /// Blocks until the first view model is open; prefer StartAsync.
        /// </summary>
        public void Start(object hint = null) => StartAsync(hint).GetAwaiter().GetResult();

        /// <summary>
        /// Runs Application.Startup and opens the first view model; later calls do nothing until ResetStart.
        /// </summary>
        public async Task StartAsync(object hint = null)
        {
            if (Interlocked.Exchange(ref _started, 1) != 0)
            {
                return;
            }
            try
            {
                await Application.Startup().ConfigureAwait(false);
                await NavigateToFirstViewModel(hint).ConfigureAwait(false);
            }
            catch
            {
                ResetStart();
                throw;
            }
        }

        public virtual void ResetStart() => Interlocked.Exchange(ref _started, 0);

        /// <summary>
        /// Decides and opens the first screen.
        /// </summary>
        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }

    public class MvxAppStart<TViewModel> : MvxAppStart where TViewModel : IMvxViewModel
    {
        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService) : base(application, navigationService)
        {
        }

        protected override Task NavigateToFirstViewModel(object hint = null) => NavigationService.Navigate<TViewModel>();
    }
}
