/*
 * Tests synchronisation between the logged-in staff's database and the harness backend: the first
 * download, the upload of completed answers, and a sync after the backend restarts. Every test
 * logs in first, because rows are counted and answers read through the current user. Synchronise
 * reports a failure in its result's Exception instead of throwing, so the tests assert on that
 * property.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BelviNix.Core.Models.Database;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Questionnaire;
using BelviNix.Core.ViewModels;
using BelviNix.Tests.Support;
using Prinonor.Common.Net.Http;
using Xunit;

namespace BelviNix.Tests.Core
{
    public class SyncTests : IDisposable
    {
        private readonly CoreHarness _harness = new CoreHarness();

        public void Dispose() => _harness.Dispose();

        /// <summary>
        /// Counts rows of T in the current staff's database inside a transaction. Without a login,
        /// GetCurrentUser throws NoUserLoggedInException, as RegistrationAndLoginTests checks.
        /// </summary>
        private static async Task<int> Count<T>() where T : new()
        {
            var user = await CoreHarness.Get<IStaffService>().GetCurrentUser();
            return await user.Connection.RunInTransaction(c => c.Table<T>().CountAsync());
        }

        /// <summary>
        /// After one sync the progress reads 1.0. The staff database holds the five clients also
        /// seen by the search test, three staff and six assessments, and every question table has
        /// rows. The admin questionnaire of patient 4711 arrives already Locked.
        /// </summary>
        [Fact]
        public async Task FirstSyncDownloadsEverythingIntoTheStaffDatabase()
        {
            await CoreHarness.LogIn();

            var sync = await CoreHarness.Synchronise();

            Assert.Null(sync.Exception);
            Assert.Equal(1.0, sync.Progress.Progress);
            Assert.Equal(5, await Count<Client>());
            Assert.Equal(3, await Count<Staff>());
            Assert.Equal(6, await Count<RaiAssessment>());
            Assert.True(await Count<RaiAdminFrage>() > 0);
            Assert.True(await Count<RaiHwFrage>() > 0);
            Assert.True(await Count<RaiMdsFrage>() > 0);
            Assert.True(await Count<RaiMhFrage>() > 0);
            var admin = await CoreHarness.Get<IQuestionnaireService>().LoadSelectableQuestionnaire(4711, QuestionnaireType.Admin);
            Assert.Equal(QuestionnaireState.Locked, admin.State);
        }

        /// <summary>
        /// A completed save (last argument true) sets the MDS questionnaire of patient 42 to
        /// Existing, unlike the unfinished save in DataTests. The next sync uploads it. The single
        /// answer comes back with its value kept and Codtr "0", and the questionnaire is Locked.
        /// </summary>
        [Fact]
        public async Task NextSyncUploadsCompletedAnswersWhichComeBackLocked()
        {
            await CoreHarness.LogIn();
            await CoreHarness.Synchronise();
            var service = CoreHarness.Get<IQuestionnaireService>();
            var questionnaire = await service.LoadQuestionnaire(QuestionnaireType.Mds);
            var answers = await service.LoadAnswers(QuestionnaireType.Mds, 42);
            var answer = BasisAbklaerung.New<RaiAbklaerungMds>();
            answer.Frage_Id = questionnaire.Questions[0].Id;
            // The answer carries the question's version as well as its id.
            answer.Version = questionnaire.Questions[0].Version;
            answer.Wert = "Beispiel";
            answers.Add(answer);
            var parameter = new QuestionnaireParameter { PatientId = 42, QuestionnaireType = QuestionnaireType.Mds, AssessementId = 1 };
            await service.SaveQuestionnaire(questionnaire, answers, parameter, true);
            Assert.Equal(QuestionnaireState.Existing, (await service.LoadSelectableQuestionnaire(42, QuestionnaireType.Mds)).State);

            var sync = await CoreHarness.Synchronise();

            Assert.Null(sync.Exception);
            var back = (await service.LoadAnswers(QuestionnaireType.Mds, 42)).AllAnswers.Values.Single();
            Assert.Equal("0", back.Codtr);
            Assert.Equal("Beispiel", back.Wert);
            Assert.Equal(QuestionnaireState.Locked, (await service.LoadSelectableQuestionnaire(42, QuestionnaireType.Mds)).State);
        }

        /// <summary>
        /// Restarting the backend after login leaves the client with a login the new backend
        /// rejects. The sync fails with 401, reported in the result rather than thrown.
        /// </summary>
        [Fact]
        public async Task SyncAfterTheBackendRestartedFailsWithUnauthorized()
        {
            await CoreHarness.LogIn();
            _harness.RestartBackend();

            var sync = await CoreHarness.Synchronise();

            var error = Assert.IsType<ApiException>(sync.Exception);
            Assert.Equal(HttpStatusCode.Unauthorized, error.Response.StatusCode);
        }
    }
}
