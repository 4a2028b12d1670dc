/*
 * Lists the questionnaires of the patient passed to Prepare, and reloads them on initialization
 * and whenever the view appears. Tapping a New or Locked entry stores it in _chosen and fills
 * Assessments; picking an assessment then navigates with that entry and the assessment's Id.
 * Entries in any other state navigate at once without an assessment. Every navigation clears
 * Assessments first, and Prepare must run before loading because Load reads _parameter.
 */
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.MvvmCross.Collections;
using BelviNix.Core.Commands;
using BelviNix.Core.Services.Questionnaire;
using BelviNix.Core.ViewModels.Base;
using BelviNix.Core.ViewModels.Questionnare;

namespace BelviNix.Core.ViewModels
{
    /// <summary>
    /// A client's questionnaires with their state. A new or locked one starts for an assessment
    /// chosen from Assessments; a saved or completed one opens as it is.
    /// </summary>
    public class QuestionnaireSelectionViewModel : BaseViewModel, IMvxViewModel<QuestionnaireParameter>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IQuestionnaireService _questionnaireService;
        private QuestionnaireParameter _parameter;
        /// <summary>
        /// Set only when a New or Locked entry is opened; AssessmentCommand reads it, so picking an
        /// assessment is only meaningful after such an entry.
        /// </summary>
        private Entry _chosen;

        public readonly MvxBatchObservableCollection<Entry> Items = new MvxBatchObservableCollection<Entry>();
        public readonly MvxBatchObservableCollection<QuestionnaireAssessement> Assessments = new MvxBatchObservableCollection<QuestionnaireAssessement>();

        public QuestionnaireSelectionViewModel(IMvxNavigationService navigationService, IQuestionnaireService questionnaireService)
        {
            _navigationService = navigationService.NotNull();
            _questionnaireService = questionnaireService.NotNull();
        }

        public void Prepare(QuestionnaireParameter parameter)
        {
            _parameter = parameter.NotNull();
            // A null Client leaves the title null.
            Title = parameter.Client?.DisplayName;
        }

        /// <summary>
        /// Each read of the property creates a new command object.
        /// </summary>
        public IMvxAsyncCommand<Entry> OpenCommand => new TallevioAsyncCommand<Entry>(Open);

        public IMvxAsyncCommand<QuestionnaireAssessement> AssessmentCommand => new TallevioAsyncCommand<QuestionnaireAssessement>(
            assessment => OpenQuestionnaire(_chosen, assessment.Id));

        protected override Task InitViewModelAsync()
        {
            return Load();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // States change when a questionnaire was saved or completed.
            Load().FireAndForget();
        }

        private async Task Load()
        {
            var questionnaires = await _questionnaireService.LoadSelectableQuestionnaires(_parameter.PatientId).AnyContext();
            // Each title text is looked up by the questionnaire's type and version through
            // QuestionnaireTitle.
            Items.ReplaceWith(questionnaires.Select(q => new Entry(q, TextSource.GetText(QuestionnaireTitle.GetTranslationKey(q.Type, q.Version)))));
        }

        private async Task Open(Entry entry)
        {
            var state = entry.Questionnaire.State;
            // These states need an assessment, so nothing opens yet: the assessment list appears
            // and AssessmentCommand continues from there.
            if (state == QuestionnaireState.New || state == QuestionnaireState.Locked)
            {
                _chosen = entry;
                Assessments.ReplaceWith(await _questionnaireService.GetAssessments(_parameter.PatientId, entry.Questionnaire.Type).AnyContext());
                return;
            }
            // Any other state passes a null assessment; QuestionnaireViewModel then takes the
            // assessment stored with the saved answers.
            await OpenQuestionnaire(entry, null).AnyContext();
        }

        private Task OpenQuestionnaire(Entry entry, int? assessmentId)
        {
            // Cleared first, so the assessment choice disappears whatever the entry's state.
            Assessments.Clear();
            // A new parameter keeps this screen's own _parameter unchanged for later reloads; only
            // the client is taken over from it.
            var parameter = new QuestionnaireParameter
            {
                QuestionnaireType = entry.Questionnaire.Type,
                Version = entry.Questionnaire.Version,
                AssessementId = assessmentId
            }.WithClient(_parameter.Client);
            return _navigationService.Navigate<QuestionnaireViewModel, QuestionnaireParameter>(parameter);
        }

        /// <summary>
        /// One questionnaire as the list shows it.
        /// </summary>
        public class Entry
        {
            public Entry(SelectableQuestionnaire questionnaire, string title)
            {
                Questionnaire = questionnaire;
                Title = title;
            }

            public SelectableQuestionnaire Questionnaire { get; }
            public string Title { get; }
            public QuestionnaireState State => Questionnaire.State;

            /// <summary>
            /// For example "Title: New", using the enum member's name as text.
            /// </summary>
            public string DisplayName => $"{Title}: {State}";
        }
    }
}
