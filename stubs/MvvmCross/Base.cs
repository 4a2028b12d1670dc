// Stand-in for MvvmCross (not served by NuGet here): only the members this project calls.
// Process-wide singletons (the IoC container).
using System;
using System.Collections.Generic;

namespace MvvmCross.Base
{
    public abstract class MvxSingleton : IDisposable
    {
        private static readonly List<MvxSingleton> _singletons = new List<MvxSingleton>();

        protected MvxSingleton()
        {
            lock (_singletons)
            {
                _singletons.Add(this);
            }
        }

        /// <summary>
        /// Disposes every singleton (the IoC container among them), so the next use starts afresh.
        /// </summary>
        public static void ClearAllSingletons()
        {
            MvxSingleton[] all;
            lock (_singletons)
            {
                all = _singletons.ToArray();
                _singletons.Clear();
            }
            foreach (var singleton in all)
            {
                singleton.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }

    public abstract class MvxSingleton<TInterface> : MvxSingleton where TInterface : class
    {
        private static TInterface _instance;

        protected MvxSingleton()
        {
            if (_instance != null)
            {
                throw new InvalidOperationException($"There is already a singleton of {typeof(TInterface).Name}.");
            }
            _instance = this as TInterface;
        }

        public static TInterface Instance => _instance;

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && ReferenceEquals(_instance, this))
            {
                _instance = null;
            }
            base.Dispose(isDisposing);
        }
    }
}
