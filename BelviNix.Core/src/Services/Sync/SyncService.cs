/*
 * Runs at most one synchronization at a time as a fixed chain of upload, download, preparation,
 * per-download save and confirmation tasks. RequestSynchronization either returns the running
 * sync's progress or creates and records a new SyncProgress and starts the run in the background.
 * The run executes the whole chain inside one transaction on the current staff's connection and
 * forwards chain progress to the SyncProgress. It records failures there, and in every case clears
 * the active sync and publishes a finished event.
 */
using System;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Types.DeviceInfo;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using MvvmCross.Plugin.Messenger;
using BelviNix.Core.Services.Settings;

namespace BelviNix.Core.Services.Sync {
    public class SyncService : ISyncService {
        private readonly JsonHttpClient _client;
        private readonly ISyncSettings _syncSettings;

        private readonly IStaffService _staffService;
        private readonly ICompanyRegistrationService _companyRegistrationService;

        private readonly IAppSettingsService _appSettingsService;
        private readonly IMvxMessenger _messenger;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// Built once in the constructor and reused for every synchronization; each run passes in
        /// its own SyncParameter.
        /// </summary>
        private readonly TaskChain<SyncParameter, SyncParameter> _syncChain;


        /// <summary>
        /// Checked and set in RequestSynchronization under _activeSyncLock, and reset to null when
        /// the run ends.
        /// </summary>
        private SyncProgress _activeSync;
        private readonly object _activeSyncLock = new object();


        public SyncService(
            ISyncSettings syncSettings,
            IStaffService staffService,
            ICompanyRegistrationService companyRegistrationService,
            IAppSettingsService appSettingsService,
            IMvxMessenger messenger,
            ITallevioHttpProvider httpProvider,
            IDeviceInfoProvider deviceInfoProvider
        ) {
            _client = httpProvider.GetClient();
            _syncSettings = syncSettings.NotNull();
            _staffService = staffService.NotNull();
            _companyRegistrationService = companyRegistrationService.NotNull();
            _messenger = messenger.NotNull();
            _deviceInfoProvider = deviceInfoProvider.NotNull();
            _appSettingsService = appSettingsService.NotNull();


            _syncChain = CreateSyncChain();
        }

        private TaskChain<SyncParameter, SyncParameter> CreateSyncChain() {
            // Tasks run in the listed order, each taking and returning SyncParameter. The fourth
            // applies SyncSaveToDatabaseTask to the entries of the parameter's DownloadTasks.
            return TaskChainHelper.Of<SyncParameter, SyncParameter, SyncParameter, SyncParameter, SyncParameter, SyncParameter>(
                new SyncUploadTask(_companyRegistrationService),
                new SyncDownloadTask(_companyRegistrationService),
                new SyncSaveToDatabasePrepareTask(),
                new TaskListVisitor<SyncParameter, ISyncSaveToDatabaseWorker>(p => p.DownloadTasks, new SyncSaveToDatabaseTask(), 2),
                new SyncConfirmationTask(_companyRegistrationService));
        }        

        /// <summary>
        /// Requests a synchronization. Does nothing if a synchronization is already in progress.
        /// </summary>
        /// <returns>The <see cref="SyncProgress"/> instance related to this synchronization or the currently
        /// running one.</returns>
        public SyncProgress RequestSynchronization() {
            SyncProgress progress;
            
            // The check and the assignment share one lock, so two concurrent requests cannot both
            // start a run; the second gets the first one's progress.
            lock (_activeSyncLock) {
                if (_activeSync != null) {
                    return _activeSync;
                }
                
                progress = new SyncProgress();
                _activeSync = progress;
            }

            // Not awaited: the caller follows the sync through the returned SyncProgress and the
            // started and finished events.
            RunSynchronizationInternal(progress).FireAndForget();
            
            return progress;
        }
        
        private async Task RunSynchronizationInternal(SyncProgress progress) {
            try {
                var staff = await _staffService.GetCurrentUser().AnyContext();
                // All chain work shares this transaction, and an exception from any task
                // propagates out of RunInTransaction to the catch blocks below.
                await staff.Connection.RunInTransaction(async connection => {
                    var param = CreateSyncParameter(staff, connection, progress);
                    var progressForwarder = new ImmediateProgress<ProgressState>(progress.UpdateProgress);
                    // Published before the chain starts. If GetCurrentUser fails, no started event
                    // is sent, but the finished event still is.
                    _messenger.Publish(new SyncStartedEvent(this, progress));
                    
                    await _syncChain.Run(param, progress.CancellationToken, progressForwarder).AnyContext();
                }).AnyContext();
            } catch (ApiException apiException) {
                // Failed before the response is logged, so a body that cannot be read still
                // leaves the sync failed.
                progress.Fail(apiException);
                await OnApiException(apiException).AnyContext();
            } catch (Exception exception) {
                // Fail cancels the token and stores the exception, so subscribers can read the
                // cause from the SyncProgress.
                progress.Fail(exception);
            } finally {
                // Clearing here lets the next RequestSynchronization start a fresh run, even after
                // a failure.
                _activeSync = null;
                _messenger.Publish(new SyncFinishedEvent(this, progress));
            }
        }

        private async Task OnApiException(ApiException apiException) {
            Logger.Warning($"ApiException with status code: {apiException.Response.StatusCode}");
            Logger.Warning(await apiException.Response.Content.ReadAsStringAsync().AnyContext());
        }

        private SyncParameter CreateSyncParameter(
            ActiveStaff staff,
            SQLiteAsyncConnectionExt connection,
            SyncProgress progress
        ) {
            return new SyncParameter(
                staff,
                connection,
                _client,
                _syncSettings,
                progress,
                _appSettingsService
            );
        }
    }
}
