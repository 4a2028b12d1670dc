/*
 * Loads the raw questionnaire and this patient's answers, prepares them with the preparer picked
 * by type and version, and binds one area at a time into Items through a QuestionnaireView.
 * Preparation receives OnChanged as a callback; once loading has finished, each change marks the
 * model dirty and schedules a delayed save through a DeferredTask. Next moves forward, or on the
 * last page validates, cancels the pending save, saves as complete and closes. Destroying the view
 * triggers any pending save at once.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.ViewModels;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.MvvmCross.Collections;
using Prinonor.ContentModel.Threading;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.View;
using BelviNix.Core.Commands;
using BelviNix.Core.Models.ViewItems.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using BelviNix.Core.Models.ViewItems.Questionnaire.Merged.Interfaces;
using BelviNix.Core.Preparer;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Questionnaire;
using BelviNix.Core.ViewModels.Base;
using BelviNix.Core.ViewModels.Questionnare;

namespace BelviNix.Core.ViewModels
{
    /// <summary>
    /// Fills one questionnaire page by page. Changes are saved after SaveDelay; the finish button
    /// on the last page completes the questionnaire (Codtr "4") once every shown item is valid.
    /// </summary>
    public class QuestionnaireViewModel : BaseViewModel, IMvxViewModel<QuestionnaireParameter>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IQuestionnaireService _questionnaireService;
        private readonly IQuestionnairePreparerFactory _preparerFactory;
        private readonly IStaffService _staffService;
        /// <summary>
        /// Runs Save after Constants.Questionnaire.SaveDelay once it has been scheduled.
        /// </summary>
        private readonly DeferredTask _saveTask;
        private QuestionnaireParameter _parameter;
        private RawQuestionnaire _rawQuestionnaire;
        private RawQuestionnaireAnswers _answers;
        private TallevioQuestionnaire _questionnaire;
        private QuestionnaireView _view;
        /// <summary>
        /// Index into _questionnaire.Areas of the page shown; ShowPage sets it only for an index in
        /// range.
        /// </summary>
        private int _page;
        /// <summary>
        /// Stays false until the first page is shown, so OnChanged calls made during preparation
        /// are ignored.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// True from a change until the next save starts; SaveQuestionnaire clears it.
        /// </summary>
        private bool _changed;

        public readonly MvxBatchObservableCollection<IQuestionnaireEntry> Items = new MvxBatchObservableCollection<IQuestionnaireEntry>();
        public readonly INC<string> PageTitle = new NC<string>();
        public readonly INC<string> ErrorText = new NC<string>();

        public QuestionnaireViewModel(IMvxNavigationService navigationService, IQuestionnaireService questionnaireService,
            IQuestionnairePreparerFactory preparerFactory, IStaffService staffService)
        {
            _navigationService = navigationService.NotNull();
            _questionnaireService = questionnaireService.NotNull();
            _preparerFactory = preparerFactory.NotNull();
            _staffService = staffService.NotNull();
            _saveTask = new DeferredTask(Save, Constants.Questionnaire.SaveDelay);
        }

        public void Prepare(QuestionnaireParameter parameter)
        {
            _parameter = parameter.NotNull();
            Title = TextSource.GetText(QuestionnaireTitle.GetTranslationKey(parameter.QuestionnaireType, parameter.Version));
        }

        /// <summary>
        /// ShowPage ignores -1, so Previous on the first page does nothing.
        /// </summary>
        public IMvxAsyncCommand PreviousCommand => new TallevioAsyncCommand(() => ShowPage(_page - 1));

        public IMvxAsyncCommand NextCommand => new TallevioAsyncCommand(Next);

        protected override async Task InitViewModelAsync()
        {
            var type = _parameter.QuestionnaireType;
            _rawQuestionnaire = await _questionnaireService.LoadQuestionnaire(type).AnyContext();
            _answers = await _questionnaireService.LoadAnswers(type, _parameter.PatientId).AnyContext();
            // Saved answers keep the assessment they were started for.
            _parameter.AssessementId ??= _answers.AllAnswers.Values.Select(a => a.Assessment).FirstOrDefault(a => a.HasValue);
            var staff = await _staffService.GetCurrentUser().AnyContext();
            var staffObject = await _staffService.GetStaffById(staff.StaffId.Value).AnyContext();
            var toPrepare = new QuestionnairePrepareParameter(_rawQuestionnaire, _answers, _parameter.Client, staff, OnChanged, staffObject);
            // The preparer is picked by the (type, version) tuple.
            _questionnaire = await _preparerFactory.Get((type, _parameter.Version)).Prepare(toPrepare).AnyContext();
            _view = new QuestionnaireView(Items, null);
            await ShowPage(0).AnyContext();
            _loaded = true;
        }

        private void OnChanged()
        {
            if (_loaded)
            {
                _changed = true;
                _saveTask.Schedule();
            }
        }

        private Task ShowPage(int page)
        {
            var areas = _questionnaire.Areas;
            // Out-of-range pages, including -1, leave the current page and _page untouched.
            if (page < 0 || page >= areas.Count)
            {
                return Task.CompletedTask;
            }
            _page = page;
            // A null back text is passed on the first page.
            var previous = page > 0 ? TextSource.GetText("questionnaire_pager_back") : null;
            // On the last page, for example page 4 of 5 areas, the button reads as finish, and
            // Next completes the questionnaire instead of paging.
            var next = TextSource.GetText(page == areas.Count - 1 ? "questionnaire_pager_finish" : "questionnaire_pager_next");
            var pager = new QuestionnairePager(previous, PreviousCommand, next, NextCommand, null);
            _view.Connect(areas[page], null, new[] { pager });
            PageTitle.Value = areas[page].Title;
            return Task.CompletedTask;
        }

        private async Task Next()
        {
            if (_page < _questionnaire.Areas.Count - 1)
            {
                await ShowPage(_page + 1).AnyContext();
                return;
            }

            // Only the first validation error is acted on.
            var error = _questionnaire.Root.Validate().FirstOrDefault();
            if (error != null)
            {
                // The page of the first invalid item opens, and its title is named.
                var areas = _questionnaire.Areas;
                // If no area contains the question, FindIndex gives -1 and the current page stays.
                await ShowPage(areas.ToList().FindIndex(a => a.Iterate().Contains(error.Question))).AnyContext();
                // If the question is not an ITallevioQuestion, the text ends after the colon.
                ErrorText.Value = TextSource.GetText("dialog_attention") + ": " + (error.Question as ITallevioQuestion)?.RawQuestion.Ueberschrift;
                return;
            }

            // The pending delayed save is dropped because the completing save below writes the
            // same answers.
            _saveTask.Cancel();
            await SaveQuestionnaire(true).AnyContext();
            await _navigationService.Close(this).AnyContext();
        }

        private Task Save(CancellationToken ct)
        {
            return SaveQuestionnaire(false);
        }

        private async Task SaveQuestionnaire(bool complete)
        {
            // Cleared before the await, so a change made while the save runs marks the model dirty
            // again.
            _changed = false;
            _questionnaire.PrepareRawAnswers();
            await _questionnaireService.SaveQuestionnaire(_rawQuestionnaire, _answers, _parameter, complete).AnyContext();
            // A successful save clears any validation message still shown.
            ErrorText.Value = string.Empty;
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Changes still waiting for the delay are saved at once.
            if (_changed)
            {
                _saveTask.ScheduleInstant();
            }
            _view?.Dispose();
            base.ViewDestroy(viewFinishing);
        }
    }
}
