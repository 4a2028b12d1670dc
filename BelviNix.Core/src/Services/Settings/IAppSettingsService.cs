/*
 * Declares asynchronous access to app-wide settings, each read paired with a setter; the two
 * durations are read back as TimeSpan values while their setters take plain ints.
 */
using System;
using System.Threading.Tasks;

namespace BelviNix.Core.Services.Settings
{
    public interface IAppSettingsService
    {
        Task CleanupLogs();

        Task<TimeSpan> LogRetainTimespan();

        Task SetLogRetainTimespan(int timespan);

        Task<TimeSpan> NetworkTimeout();

        Task SetNetworkTimeout(int timout);

        Task<bool> RequireFullSync();

        Task SetRequireFullSync(bool requireFullSync);

        Task<int> GetAbklaerungsIdCounter();

        Task SetLastAbklaerungsCounter(int count);

        Task<bool> IsFirstAppStart();

        Task SetIsFirstAppStart(bool isFirstAppStart);
    }
}
