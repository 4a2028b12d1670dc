/*
 * Exception with a fixed message for when no staff member is logged in.
 */
using System;

namespace BelviNix.Core.Exceptions
{
    public class NoUserLoggedInException : Exception
    {
        public NoUserLoggedInException() : base("No staff member is logged in")
        {
        }
    }
}
