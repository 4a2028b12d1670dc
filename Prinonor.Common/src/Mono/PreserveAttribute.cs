using System;

namespace Prinonor.Common.Mono
{
    /// <summary>
    /// Keeps the marked type or member from being removed by the linker; with AllMembers set,
    /// every member of the type is kept (the linker matches the attribute by name).
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
