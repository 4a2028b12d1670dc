/*
 * Lists patients that match a search text and routes to the next screens. Each SearchText change
 * schedules a DeferredTask; when it runs, ExecuteSearch reads the current text and BuildContent
 * replaces Items with the service's results. Initialisation searches once and then starts log
 * cleanup, and every appearance of the view runs another search. The commands navigate to sync,
 * the log display, questionnaire selection for a tapped patient, or sync in logout mode.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Collection;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.MvvmCross.Collections;
using static Prinonor.Common.SimpleContracts;
using Prinonor.ContentModel.Threading;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using BelviNix.Core.Commands;
using BelviNix.Core.Exceptions;
using BelviNix.Core.Models.Database.Projections;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Settings;
using BelviNix.Core.ViewModels.Base;

namespace BelviNix.Core.ViewModels
{
	public class ClientSelectionViewModel : BaseViewModel
	{
		/// <summary>
		/// Filled only by BuildContent through ReplaceWith, which swaps the whole list at once.
		/// </summary>
		public readonly MvxBatchObservableCollection<PatientListEntryProjection> Items = new MvxBatchObservableCollection< PatientListEntryProjection >();

		public readonly INC<string> SearchText = new NC<string>();

		private readonly IMvxNavigationService _navigationService;
		private readonly IPatientService _clientService;
		private readonly IStaffService _staffService;
		private readonly IAppSettingsService _appSettingsService;
		private readonly Prinonor.ContentModel.Threading.DeferredTask SearchTask;

		public ClientSelectionViewModel( IMvxNavigationService navigationService, IPatientService clientService, IStaffService staffService, IAppSettingsService appSettingsService )
		{
			_navigationService = navigationService.NotNull();
			_clientService = clientService.NotNull();
			_staffService = staffService.NotNull();
			_appSettingsService = appSettingsService.NotNull();

			SearchText.Changed += SearchText_Changed; ;

			// Text edits reach the service only through this DeferredTask, which is built with
			// Constants.Patient.SearchDelay.
			SearchTask = new DeferredTask( ExecuteSearch, Constants.Patient.SearchDelay );
			Title = $"TALLEVIO® RAI 8 Mobile";
		}


		public string SearchTextHint
		{
			get {
				return TextSource.GetText( "search_hint" );
			}
		}

		public string LogCommandTitle
		{
			get {
				return TextSource.GetText( "log_title" );
			}
		}

		public string LogoutCommandTitle
		{
			get {
				return TextSource.GetText( "mainsettings_logout" );
			}
		}

		public IMvxAsyncCommand SyncCommand
		{
			get {
				// A new command object is built on each get, so two reads of the property return
				// different instances.
				return new TallevioAsyncCommand(
				() =>
				{
					// StayOpen separates this request from the OnLogout state that Logout sends to
					// the same sync screen.
					SyncViewModel.Parameter parameter = new SyncViewModel.Parameter { State = SyncViewModel.State.StayOpen };
					return _navigationService.Navigate<SyncViewModel, SyncViewModel.Parameter>( parameter );
				} );
			}
		}


		public IMvxAsyncCommand LogCommand
		{
			get {
				return new TallevioAsyncCommand(
				() =>
				{
					return _navigationService.Navigate< LogDisplayViewModel >();
				} );
			}
		}


		public IMvxAsyncCommand LogoutCommand
		{
			get
			{
				return new TallevioAsyncCommand(
					() => Logout() );
			}
		}	


		public IMvxAsyncCommand<PatientListEntryProjection> ItemClickCommand
		{
			get
			{
				return new TallevioAsyncCommand<PatientListEntryProjection>(
					( entry ) => OnItemClick( entry ) );
			}
		}


		private void SearchText_Changed( object sender, EventArgs e )
		{
			SearchTask.Schedule();
		}

		protected override async Task InitViewModelAsync()
		{
			await base.InitViewModelAsync().AnyContext();

			// The search completes before CleanLogs starts, and the cleanup task is not awaited.
			await ExecuteSearch( CancellationToken.None ).AnyContext();

			CleanLogs();
		}


		public override void ViewDestroy( bool viewFinishing = true )
		{
			// Stops the scheduled search before the base teardown runs.
			SearchTask.Cancel();

			base.ViewDestroy( viewFinishing );
		}

		public override void ViewAppeared()
		{
			base.ViewAppeared();
			// CancellationToken.None means this search cannot be cancelled, and it is not awaited.
			ExecuteSearch(CancellationToken.None).FireAndForget();
		}

		private Task ExecuteSearch( CancellationToken ct )
		{
			return BuildContent( SearchText.Value, ct );
		}


		private async Task BuildContent( string search, CancellationToken ct )
		{
			try
			{
				var foundClients = await _clientService.Search(search).AnyContext(); 

				// Cancellation is checked only after the service returns, so a cancelled search
				// still runs but its results are dropped.
				if( !ct.IsCancellationRequested )
				{
					Items.ReplaceWith( foundClients );
				}
			}
			catch( Exception e )
			{
				// Errors are logged and swallowed, which leaves Items unchanged and never faults
				// callers, including fire-and-forget ones.
				Logger.Error( "Could execute search! " + e );
			}
		}


		private Task OnItemClick( PatientListEntryProjection entry )
		{
			// The tapped row becomes the client in a fresh QuestionnaireParameter.
			return _navigationService.Navigate<QuestionnaireSelectionViewModel, QuestionnaireParameter>(
				new QuestionnaireParameter().WithClient( entry ) );
		}


		private Task Logout()
		{
			SyncViewModel.Parameter parameter = new SyncViewModel.Parameter { State = SyncViewModel.State.OnLogout };
			return _navigationService.Navigate<SyncViewModel, SyncViewModel.Parameter>( parameter );
		}


		private void CleanLogs()
		{
			_appSettingsService.CleanupLogs().FireAndForget();
		}
	}
}
