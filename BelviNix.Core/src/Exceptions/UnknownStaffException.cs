using System;

namespace BelviNix.Core.Exceptions
{
    /// <summary>
    /// The backend does not know the staff number.
    /// </summary>
    public class UnknownStaffException : Exception
    {
        public UnknownStaffException(string message) : base(message)
        {
        }
    }
}
