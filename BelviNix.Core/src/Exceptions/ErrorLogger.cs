/*
 * Logs an exception and maps it to a localised error text, so callers can show one message per
 * failure kind.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Core.LocalisationResources;
using Prinonor.Common.Debugging;
using Prinonor.Common.Net.Http;
using SQLite;

namespace BelviNix.Core.Exceptions
{
    /// <summary>
    /// Logs an error and names the text that tells the user about it.
    /// </summary>
    public static class ErrorLogger
    {
        public static string GetErrorKey(Exception exception)
        {
            Logger.Error(exception?.ToString());
            // A null exception matches no type pattern and yields Text.Error.Unknown.
            switch (exception)
            {
                case UnknownStaffException _:
                    return Text.Error.Staffunknown;
                case OfflineLoginFailedException _:
                    return Text.Error.Offlineloginfailed;
                // Cases are tried top to bottom. The Unauthorized case must stay above the general
                // ApiException case, or it would never be reached.
                case ApiException api when api.Response.StatusCode == HttpStatusCode.Unauthorized:
                    return Text.Error.Unauthorized;
                case ApiException _:
                    return Text.Error.Server;
                // TaskCanceledException derives from OperationCanceledException, so this case must
                // come first. A cancellation without a TimeoutException inside falls through to
                // Cancelled.
                case TaskCanceledException cancelled when cancelled.InnerException is TimeoutException:
                    return Text.Error.Timeout;
                case OperationCanceledException _:
                    return Text.Error.Cancelled;
                case HttpRequestException _:
                    return Text.Error.Nointernet;
                case SQLiteException _:
                    return Text.Error.Database;
                default:
                    return Text.Error.Unknown;
            }
        }
    }
}
