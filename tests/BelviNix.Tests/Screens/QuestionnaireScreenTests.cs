/*
 * Checks the questionnaire screens for clients from the seed data. It covers the selection
 * screen's states and titles, filling in and completing a questionnaire until the next sync
 * uploads it, and the log screen's severity switches. OpenClient reuses the shared login flow and
 * then taps the client with the given patient id. Work the app finishes in the background is
 * awaited with Eventually, which only waits and never fails on its own, so the assertion after it
 * decides the outcome.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using BelviNix.Core.Services.Database;
using BelviNix.Core.Services.Questionnaire;
using BelviNix.Core.ViewModels;
using BelviNix.Tests.Support;
using Prinonor.Common.Debugging;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using Prinonor.Questionnaire.Instance;
using Xunit;

namespace BelviNix.Tests.Screens
{
    public class QuestionnaireScreenTests : IDisposable
    {
        private readonly CoreHarness _harness = new CoreHarness();

        public void Dispose() => _harness.Dispose();

        private static async Task<QuestionnaireSelectionViewModel> OpenClient(long patientId)
        {
            var clients = await LoginScreenTests.RegisterAndLogIn();
            // Single throws unless exactly one list entry has this patient id.
            await clients.ItemClickCommand.ExecuteAsync(clients.Items.Single(c => c.PatientId == patientId));
            return await CoreHarness.Screen<QuestionnaireSelectionViewModel>();
        }

        [Fact]
        public async Task SelectionShowsEachQuestionnairesStateAndTitleByVersion()
        {
            var selection = await OpenClient(4711);

            Assert.Equal("Öthersen, Ätherü (4711)", selection.Title);
            // For this client the first questionnaire is locked and the other three are new, in
            // this order.
            Assert.Equal(new[] { QuestionnaireState.Locked, QuestionnaireState.New, QuestionnaireState.New, QuestionnaireState.New }, selection.Items.Select(i => i.State));
            Assert.Equal(CoreHarness.Text("questionnaire_admin_title_v3"), selection.Items[0].Title);
            // Titles are looked up by version, so both keys end in the version suffix.
            Assert.Equal(CoreHarness.Text("questionnaire_mds_title_v3"), selection.Items[2].Title);

            // Opening the locked first item lists no assessment with id 1. Opening the second item
            // lists exactly one assessment, with id 1.
            await selection.OpenCommand.ExecuteAsync(selection.Items[0]);
            Assert.DoesNotContain(1, selection.Assessments.Select(a => a.Id));
            await selection.OpenCommand.ExecuteAsync(selection.Items[1]);
            Assert.Equal(new[] { 1 }, selection.Assessments.Select(a => a.Id));
        }

        [Fact]
        public async Task AQuestionnaireIsFilledSavedCompletedAndUploadedByTheNextSync()
        {
            var selection = await OpenClient(815);
            await selection.OpenCommand.ExecuteAsync(selection.Items[1]);
            await selection.AssessmentCommand.ExecuteAsync(selection.Assessments.Single());
            var questionnaire = await CoreHarness.Screen<QuestionnaireViewModel>();
            var pager = questionnaire.Items.OfType<QuestionnairePager>().Single();
            // The next button reads as finish while the previous button is hidden, so this page is
            // both the first and the last.
            Assert.Equal(CoreHarness.Text("questionnaire_pager_finish"), pager.NextTitle);
            Assert.False(pager.IsPreviousVisible);

            var remark = questionnaire.Items.OfType<QuestionnaireTextInput>().Last();
            remark.Value.Value = "Treppe steil";
            // Right after the remark is typed, the stored state still reads New. The save happens
            // in the background, so Eventually waits up to ten seconds for the state to change,
            // and the next assertion requires it to be Unfinished.
            Assert.Equal(QuestionnaireState.New, (await CoreHarness.Get<IQuestionnaireService>().LoadSelectableQuestionnaire(815, QuestionnaireType.Hw)).State);
            await CoreHarness.Eventually(async () => (await CoreHarness.Get<IQuestionnaireService>().LoadSelectableQuestionnaire(815, QuestionnaireType.Hw)).State != QuestionnaireState.New);
            Assert.Equal(QuestionnaireState.Unfinished, (await CoreHarness.Get<IQuestionnaireService>().LoadSelectableQuestionnaire(815, QuestionnaireType.Hw)).State);

            // Required fields are still empty, so Next keeps the questionnaire on the stack and
            // sets an error text.
            await questionnaire.NextCommand.ExecuteAsync();
            Assert.Contains(CoreHarness.Navigation.Stack, vm => vm == questionnaire);
            Assert.False(string.IsNullOrEmpty(questionnaire.ErrorText.Value));
            // Every date gets today and every still-empty text field gets "7", so the second Next
            // passes validation and returns to the selection screen.
            foreach (var date in questionnaire.Items.OfType<QuestionnaireDateInput>())
            {
                date.Value.Value = DateTime.Today;
            }
            foreach (var text in questionnaire.Items.OfType<QuestionnaireTextInput>().Where(t => string.IsNullOrEmpty(t.Value.Value)))
            {
                text.Value.Value = "7";
            }
            await questionnaire.NextCommand.ExecuteAsync();

            selection = await CoreHarness.Screen<QuestionnaireSelectionViewModel>();
            // A completed questionnaire reads as Existing locally.
            Assert.Equal(QuestionnaireState.Existing, (await CoreHarness.Get<IQuestionnaireService>().LoadSelectableQuestionnaire(815, QuestionnaireType.Hw)).State);
            // A null Exception means the sync run finished without error. The answers loaded
            // afterwards must contain the remark with Codtr "0".
            Assert.Null((await CoreHarness.Synchronise()).Exception);
            var uploaded = await CoreHarness.Get<IQuestionnaireService>().LoadAnswers(QuestionnaireType.Hw, 815);
            Assert.Contains(uploaded.AllAnswers.Values, a => a.Wert == "Treppe steil" && a.Codtr == "0");
        }

        [Fact]
        public async Task LogScreenShowsTheSeveritiesSwitchedOn()
        {
            await LoginScreenTests.RegisterAndLogIn();
            // Both entries are written after login. Only the error entry is waited for in the log
            // table, because the writes are asynchronous.
            Logger.Debug("detail hidden");
            Logger.Error("failure shown");
            var database = await CoreHarness.Get<IDatabaseService>().MainConnection();
            await CoreHarness.Eventually(async () => await database.Table<SqlLogEntry>().CountAsync(e => e.Message == "failure shown") > 0);

            // With the default switches, the log shows errors and hides debug entries.
            await CoreHarness.Navigation.Navigate<LogDisplayViewModel>();
            var log = await CoreHarness.Screen<LogDisplayViewModel>();
            Assert.Contains(log.Items, e => e.Message == "failure shown");
            Assert.DoesNotContain(log.Items, e => e.Message == "detail hidden");

            // Changing the switches refilters the list asynchronously, so it is polled until the
            // debug entry appears. After that, the error entry must be gone.
            log.Error.Value = false;
            log.Debug.Value = true;
            await CoreHarness.Eventually(() => Task.FromResult(log.Items.Any(e => e.Message == "detail hidden")));
            Assert.DoesNotContain(log.Items, e => e.Message == "failure shown");
            Assert.Contains(log.Items, e => e.Message == "detail hidden");
        }
    }
}
