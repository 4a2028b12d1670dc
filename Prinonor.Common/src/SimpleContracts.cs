using System;

namespace Prinonor.Common
{
    /// <summary>
    /// Argument and state checks; the NotNull forms hand the checked value back so they can be
    /// used in assignments.
    /// </summary>
    public static class SimpleContracts
    {
        public static void Requires(bool condition, string message)
        {
            Requires<ArgumentException>(condition, message);
        }

        public static void Requires<TException>(bool condition, string message) where TException : Exception
        {
            if (!condition)
            {
                throw (TException)Activator.CreateInstance(typeof(TException), message ?? "Contract violated");
            }
        }

        public static void RequiresNotNull<T>(this T value, string name = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name ?? typeof(T).Name);
            }
        }

        public static T NotNull<T>(this T value, string name = null)
        {
            RequiresNotNull(value, name);
            return value;
        }

        /// <summary>
        /// For callers that import the class with "using static", which does not make extension
        /// methods callable by their simple name.
        /// </summary>
        public static T NotNull<T>(T value)
        {
            return NotNull(value, null);
        }
    }
}
