using System;

namespace Prinonor.Common
{
    /// <summary>
    /// Declares that the parameter must never be null; callers and containers are expected to
    /// supply a value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AssertedAttribute : Attribute
    {
    }
}
