/*
 * Defines an exception type that adds no data of its own, passing each of its four constructors'
 * arguments unchanged to the matching System.Exception constructor.
 */
using System;

namespace BelviNix.Core.Exceptions
{
    /// <summary>
    /// Taken from https://docs.microsoft.com/en-gb/dotnet/api/system.exception?view=netcore-3.1#the-exception-class-defines-the-following-constructors
    /// </summary>
    public class OfflineLoginFailedException : Exception
    {
        public OfflineLoginFailedException() : base() { }
        /// <summary>
        /// This protected serialization constructor lets the base class rebuild the exception's
        /// state from serialized data.
        /// </summary>
        protected OfflineLoginFailedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        public OfflineLoginFailedException(string message) : base(message) { }
        public OfflineLoginFailedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
