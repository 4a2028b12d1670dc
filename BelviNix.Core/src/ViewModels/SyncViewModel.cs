/*
 * Shows the progress of a synchronization and decides where to go once it ends. When the view is
 * created it requests a sync from ISyncService, mirrors that sync's progress and text-key events
 * into bindable fields, and hears SyncFinishedEvent through the messenger, acting only on the sync
 * it currently tracks. Success closes the screen and, by the State parameter, may open the next
 * one; an Unauthorized API error opens a login popup and retries after a successful login. State
 * survives restore through the bundle.
 */
using BelviNix.Core.ViewModels.Base;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using BelviNix.Core.Services.Sync;
using Prinonor.ContentModel.Progress;
using System;
using Prinonor.Common;
using MvvmCross.Commands;
using BelviNix.Core.Commands;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using System.Net;
using BelviNix.Core.Exceptions;
using Prinonor.Common.Debugging;
using BelviNix.Core.Models.Database.Main;
using BelviNix.Core.Services;
using MvvmCross;
using MvvmCross.ViewModels;
using System.ComponentModel;
using MvvmCross.Plugin.Messenger;

namespace BelviNix.Core.ViewModels
{
    public class SyncViewModel : BaseViewModel, IMvxViewModel<SyncViewModel.Parameter>
    {
        private readonly ISyncService _syncService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IStaffService _staffService;
        /// <summary>
        /// Holding the token keeps the messenger subscription; disposing it stops finish events.
        /// </summary>
        private readonly MvxSubscriptionToken _onSyncFinished;

        /// <summary>
        /// The sync whose events this screen currently shows; null when none is tracked, which
        /// BackNavigationAllowed requires.
        /// </summary>
        private SyncProgress _activeSync;
        private Parameter _parameter;

        public readonly INC<ProgressState> Progress = new NC<ProgressState>();
        public readonly INC<double> ProgressPercentage = new NC<double>();
        public readonly INC<string> ProgressText = new NC<string>();
        public readonly INC<string> ErrorText = new NC<string>();

        public readonly INC<bool> CancelButtonVisible = new NC<bool>(false);
        public readonly INC<bool> SyncSpinnerVisibility = new NC<bool>(true);

        public SyncViewModel(ISyncService syncService, IMvxNavigationService navigationService, IStaffService staffService, IMvxMessenger messenger)
        {
            _syncService = syncService.NotNull(nameof(syncService));
            _navigationService = navigationService.NotNull(nameof(navigationService));
            _staffService = staffService.NotNull(nameof(staffService));

            _onSyncFinished = messenger.Subscribe<SyncFinishedEvent>(OnSyncFinished);
        }

        public string HeaderText => TextSource.GetText("mainsettings_refresh");
        public string CancelText => TextSource.GetText("sync_cancel");

        public IMvxAsyncCommand CancelCommand => new TallevioAsyncCommand(CancelSync);

        #region View lifecycle

        public override void Prepare()
        {
            base.Prepare();

            Title = TextSource.GetText("mainsettings_refresh");
        }

        public void Prepare(Parameter parameter)
        {
            _parameter = parameter;
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            // Stored as the enum's number in text, for example AutoClose as "3".
            bundle.Data["State"] = ((int)_parameter.State).ToString();
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            state.Data.TryGetValue("State", out string state_key);
            // A missing or unparsable entry leaves state_value at 0, which maps to OnLogin, the
            // first enum member; "2" restores StayOpen.
            int.TryParse(state_key, out int state_value);

            _parameter = new Parameter() { State = (State)state_value };

            base.ReloadFromBundle(state);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // Each created view requests a sync; RegisterForSync drops any previously tracked one
            // first.
            var synchronization = _syncService.RequestSynchronization();
            RegisterForSync(synchronization);
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // A view rebuilt without finishing (e.g. a rotation) registers the sync again in
            // ViewCreated and still needs its finish event.
            if (viewFinishing)
                _onSyncFinished.Dispose();
            // Unsubscribes from the tracked sync and clears _activeSync, so OnSyncFinished ignores
            // its finish event unless ViewCreated has since registered that same sync.
            DeregisterSync(_activeSync);

            base.ViewDestroy(viewFinishing);
        }

        #endregion

        private void RegisterForSync(SyncProgress sync)
        {
            DeregisterSync(_activeSync);

            _activeSync = sync;
            // A sync that already failed gets no progress handlers and only a log entry, but it
            // stays in _activeSync so its finish event is still handled.
            if (sync.Exception == null)
            {
                Progress.Value = sync.Progress;
                ProgressPercentage.Value = sync.Progress?.Progress ?? 0;
                ProgressText.Value = sync.ProgressTextKey == null ? string.Empty : TextSource.GetText(sync.ProgressTextKey);
                ErrorText.Value = string.Empty;

                sync.OnProgressChanged += Sync_OnProgressChanged;
                sync.OnProgressTextKeyChanged += Sync_OnProgressTextChanged;
            }
            else
            {
                Logger.Error("Could not register sync! " + sync.Exception);
            }
        }

        private void DeregisterSync(SyncProgress sync)
        {
            if (sync != null)
            {
                sync.OnProgressChanged -= Sync_OnProgressChanged;
                sync.OnProgressTextKeyChanged -= Sync_OnProgressTextChanged;
            }
            

            // Clears the field only when the given sync is still the tracked one, so unhooking an
            // older sync never drops a newer registration.
            if (_activeSync == sync)
                _activeSync = null;
        }

        private void OnSyncFinished(SyncFinishedEvent finishedEvent)
        {
            SyncProgress sync = finishedEvent.Progress;

            // The messenger delivers to every subscriber, so events for syncs this screen does not
            // track are dropped.
            if (sync != _activeSync)
                return;

            if (sync.Exception == null)
            {
                SyncSpinnerVisibility.Value = false;
                NavigateAfterFinish().FireAndForget();
            }
            else
                OnSyncError(finishedEvent).FireAndForget();

            // Clears _activeSync once handling has started, which is what lets
            // BackNavigationAllowed return true afterwards.
            DeregisterSync(sync);
        }

        private async Task OnSyncError(SyncFinishedEvent finishedEvent)
        {
            Exception e = finishedEvent.Progress.Exception;
            ErrorText.Value = TextSource.GetText(ErrorLogger.GetErrorKey(e));
            // The cancel button becomes the way out of a failed sync; it stays visible even if a
            // retry starts.
            CancelButtonVisible.Value = true;

            // Only an HTTP 401 from the API leads to a login popup; every other error is just
            // logged and left on screen.
            if (e is ApiException apiException && apiException.Response.StatusCode == HttpStatusCode.Unauthorized)
            {
                var loginResult = await _navigationService.Navigate<StaffLoginPopupViewModel, StaffLoginPopupViewModel.Result>().AnyContext();
                // Any other popup result leaves the error and cancel button showing without a
                // retry.
                if (loginResult == StaffLoginPopupViewModel.Result.LoggedIn)
                {
                    var synchronization = _syncService.RequestSynchronization();
                    RegisterForSync(synchronization);
                }
            }
            else
                Logger.Error("Synchronization unsuccessful! " + e);
        }

        private void Sync_OnProgressChanged(ProgressState progress)
        {
            Progress.Value = progress;
            ProgressPercentage.Value = progress.Progress;
        }

        private void Sync_OnProgressTextChanged(string textKey)
        {
            ProgressText.Value = textKey == null ? string.Empty : TextSource.GetText(textKey);
        }

        private async Task NavigateAfterFinish()
        {
            // For example, after login (OnLogin) the screen closes and client selection opens;
            // OnLogout first ends the session, then returns to staff login; a value outside the
            // four members, such as a bundle entry "7", throws.
            if (_parameter.State == State.OnLogin)
            {
                await _navigationService.Close(this).AnyContext();
                await _navigationService.Navigate<ClientSelectionViewModel>().AnyContext();
            }
            else if (_parameter.State == State.OnLogout)
            {
                await _staffService.Logout().AnyContext();

                await _navigationService.Close(this).AnyContext();
                await _navigationService.Navigate<StaffLoginViewModel>().AnyContext();
            }
            else if (_parameter.State == State.AutoClose)
            {
                await _navigationService.Close(this).AnyContext();
            }
            else if (_parameter.State == State.StayOpen)
            {
                await _navigationService.Close(this).AnyContext();
            }
            else
                throw new InvalidEnumArgumentException("State", (int)_parameter.State, typeof(State));
        }

        private Task CancelSync()
        {
            // Cancelling does not wait for a finish event: the same navigation as on success runs
            // at once, so OnLogout still logs the staff member out.
            _activeSync?.Cancel();
            return NavigateAfterFinish();
        }

        public bool BackNavigationAllowed()
        {
            // For example StayOpen with no tracked sync returns true, while OnLogin or OnLogout
            // always return false.
            return (_parameter.State == State.StayOpen || _parameter.State == State.AutoClose) && _activeSync == null;
        }

        public class Parameter
        {
            public State State { get; set; }
        }

        public enum State
        {
            OnLogin,
            OnLogout,
            StayOpen,
            AutoClose
        }
    }

}
