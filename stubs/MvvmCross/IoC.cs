// Stand-in for MvvmCross (not served by NuGet here): only the members this project calls.
// The IoC container behind Mvx.IoCProvider, with constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Base;
using MvvmCross.Exceptions;
using MvvmCross.IoC;

namespace MvvmCross
{
    /// <summary>
    /// In MvvmCross itself this property gives null until MvxIoCProvider.Initialize has been
    /// called, so code that reads it before any setup runs gets a container only with this stub.
    /// </summary>
    public static class Mvx
    {
        /// <summary>
        /// The container; created on first use and again after MvxSingleton.ClearAllSingletons().
        /// </summary>
        public static IMvxIoCProvider IoCProvider => MvxSingleton<IMvxIoCProvider>.Instance ?? MvxIoCProvider.Initialize();
    }
}

namespace MvvmCross.Exceptions
{
    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message) : base(message)
        {
        }

        public MvxIoCResolveException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        TType ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void CallbackWhenRegistered<T>(Action<T> action) where T : class;
    }

    /// <summary>
    /// Thread-safe container. Registrations map a type to a factory: a fixed instance, a lazily
    /// built singleton (built once, on first resolve, by the given constructor or by constructor
    /// injection) or a new instance per resolve (RegisterType).
    /// </summary>
    public class MvxIoCProvider : MvxSingleton<IMvxIoCProvider>, IMvxIoCProvider
    {
        private static readonly object _initLock = new object();

        [ThreadStatic]
        private static HashSet<Type> _constructing;

        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, List<Action<object>>> _callbacks = new Dictionary<Type, List<Action<object>>>();

        /// <summary>
        /// Returns the current container, creating one if there is none.
        /// </summary>
        public static IMvxIoCProvider Initialize()
        {
            lock (_initLock)
            {
                return Instance ?? new MvxIoCProvider();
            }
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lock)
            {
                return _factories.ContainsKey(type);
            }
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!TryGetFactory(type, out var factory))
            {
                throw new MvxIoCResolveException($"Failed to resolve type {type.FullName}: it is not registered.");
            }
            return factory();
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out object value);
            resolved = (T)value;
            return found;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            resolved = null;
            if (!TryGetFactory(type, out var factory))
            {
                return false;
            }
            resolved = factory();
            return true;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>
        /// Builds the type through its public constructor with the most parameters that can all be
        /// resolved (optional parameters may stay at their default).
        /// </summary>
        public object IoCConstruct(Type type)
        {
            _constructing ??= new HashSet<Type>();
            if (!_constructing.Add(type))
            {
                throw new MvxIoCResolveException($"Failed to construct {type.FullName}: circular dependency.");
            }
            try
            {
                var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                    .OrderByDescending(c => c.GetParameters().Length);
                foreach (var constructor in constructors)
                {
                    var parameters = constructor.GetParameters();
                    if (!parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                    {
                        continue;
                    }
                    var arguments = parameters
                        .Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue)
                        .ToArray();
                    try
                    {
                        return constructor.Invoke(arguments);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw new MvxIoCResolveException($"Failed to construct {type.FullName}: {e.InnerException?.Message}", e.InnerException);
                    }
                }
                var missing = type.GetConstructors()
                    .SelectMany(c => c.GetParameters())
                    .Where(p => !CanResolve(p.ParameterType) && !p.HasDefaultValue)
                    .Select(p => p.ParameterType.FullName)
                    .Distinct();
                throw new MvxIoCResolveException(
                    $"Failed to construct {type.FullName}: no public constructor whose parameters can all be resolved (unregistered: {string.Join(", ", missing)}).");
            }
            finally
            {
                _constructing.Remove(type);
            }
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            Register(typeof(TFrom), () => IoCConstruct(typeof(TTo)));
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            if (theObject == null)
            {
                throw new ArgumentNullException(nameof(theObject));
            }
            Register(typeof(TInterface), () => theObject);
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            Register(typeof(TInterface), new LazySingleton(typeof(TInterface), theConstructor).Get);
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            Register(typeof(TInterface), new LazySingleton(typeof(TType), () => IoCConstruct(typeof(TType))).Get);
        }

        public TType ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            var instance = IoCConstruct<TType>();
            RegisterSingleton<TInterface>(instance);
            return instance;
        }

        /// <summary>
        /// Runs the action with the resolved instance now if T is registered, else as soon as it is.
        /// </summary>
        public void CallbackWhenRegistered<T>(Action<T> action) where T : class
        {
            lock (_lock)
            {
                if (!_factories.ContainsKey(typeof(T)))
                {
                    if (!_callbacks.TryGetValue(typeof(T), out var list))
                    {
                        _callbacks[typeof(T)] = list = new List<Action<object>>();
                    }
                    list.Add(o => action((T)o));
                    return;
                }
            }
            action(Resolve<T>());
        }

        private void Register(Type type, Func<object> factory)
        {
            List<Action<object>> callbacks;
            lock (_lock)
            {
                _factories[type] = factory;
                if (_callbacks.TryGetValue(type, out callbacks))
                {
                    _callbacks.Remove(type);
                }
            }
            if (callbacks != null)
            {
                var instance = factory();
                callbacks.ForEach(c => c(instance));
            }
        }

        private bool TryGetFactory(Type type, out Func<object> factory)
        {
            lock (_lock)
            {
                return _factories.TryGetValue(type, out factory);
            }
        }

        /// <summary>
        /// Builds its instance once, on first use; a failed construction is retried on the next use.
        /// </summary>
        private class LazySingleton
        {
            private readonly object _lock = new object();
            private readonly Type _type;
            private readonly Func<object> _constructor;
            private object _instance;
            private bool _constructing;

            public LazySingleton(Type type, Func<object> constructor)
            {
                _type = type;
                _constructor = constructor;
            }

            public object Get()
            {
                lock (_lock)
                {
                    if (_instance != null)
                    {
                        return _instance;
                    }
                    if (_constructing)
                    {
                        throw new MvxIoCResolveException($"Failed to construct {_type.FullName}: circular dependency.");
                    }
                    _constructing = true;
                    try
                    {
                        _instance = _constructor() ?? throw new MvxIoCResolveException($"The constructor for {_type.FullName} returned null.");
                        return _instance;
                    }
                    finally
                    {
                        _constructing = false;
                    }
                }
            }
        }
    }
}
