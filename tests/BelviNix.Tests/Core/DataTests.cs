using System;
using System.Linq;
using System.Threading.Tasks;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Database;
using BelviNix.Core.Services.Questionnaire;
using BelviNix.Core.Services.Settings;
using BelviNix.Core.ViewModels;
using BelviNix.Tests.Support;
using Prinonor.Common.Debugging;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using Xunit;

namespace BelviNix.Tests.Core
{
    public class DataTests : IDisposable
    {
        private readonly CoreHarness _harness = new CoreHarness();

        public void Dispose() => _harness.Dispose();

        /// <summary>
        /// The empty query returns all five clients, and the expected order puts Öthersen after
        /// Zürcher, so an ordering that sorts Ö with O would fail. "mus" finding Muster shows that
        /// matching ignores case. "42" finds Beispiel while "4" finds nobody, although it is the
        /// start of 42.
        /// </summary>
        [Fact]
        public async Task SearchFindsClientsByNameOrPatientNumber()
        {
            await CoreHarness.LogIn();
            await CoreHarness.Synchronise();
            var patients = CoreHarness.Get<IPatientService>();

            Assert.Equal(new[] { "Beispiel", "Hofer", "Muster", "Zürcher", "Öthersen" }, (await patients.Search("")).Select(p => p.Lastname));
            // The expected display name is built as lastname, firstname and the number in
            // brackets.
            Assert.Equal("Muster, Berta (1234567890)", (await patients.Search("mus")).Single().DisplayName);
            Assert.Equal("Beispiel", (await patients.Search("42")).Single().Lastname);
            Assert.Empty(await patients.Search("4"));
        }

        /// <summary>
        /// Before saving, patient 815 has a New HW questionnaire and assessment 1 is listed. Two
        /// answers without ids are then saved as unfinished (last argument false).
        /// </summary>
        [Fact]
        public async Task SavingGivesNewAnswersIdsFromTheCounterAndSetsTheState()
        {
            await CoreHarness.LogIn();
            await CoreHarness.Synchronise();
            var service = CoreHarness.Get<IQuestionnaireService>();
            Assert.Equal(QuestionnaireState.New, (await service.LoadSelectableQuestionnaire(815, QuestionnaireType.Hw)).State);
            Assert.Equal(new[] { 1 }, (await service.GetAssessments(815, QuestionnaireType.Hw)).Select(a => a.Id));
            var questionnaire = await service.LoadQuestionnaire(QuestionnaireType.Hw);
            var answers = await service.LoadAnswers(QuestionnaireType.Hw, 815);
            foreach (var question in questionnaire.Questions.Take(2))
            {
                var answer = BasisAbklaerung.New<RaiAbklaerungHw>();
                answer.Frage_Id = question.Id;
                answers.Add(answer);
            }
            var parameter = new QuestionnaireParameter { PatientId = 815, QuestionnaireType = QuestionnaireType.Hw, AssessementId = 1 };

            await service.SaveQuestionnaire(questionnaire, answers, parameter, false);
            // The second save of the same list must keep the ids from the first. The expected ids
            // 2 and 3, with the counter ending at 3, show one id per new answer. New ids on this
            // save would have given 4 and 5 and left the counter at 5.
            await service.SaveQuestionnaire(questionnaire, answers, parameter, false);

            var saved = (await service.LoadAnswers(QuestionnaireType.Hw, 815)).AllAnswers.Values.OrderBy(a => a.Id).ToList();
            Assert.Equal(new long[] { 2, 3 }, saved.Select(a => a.Id));
            // An unfinished save gives every answer Codtr "2". The completed save in SyncTests
            // comes back from sync with "0".
            Assert.All(saved, a => Assert.Equal("2", a.Codtr));
            Assert.Equal(3, await CoreHarness.Get<IAppSettingsService>().GetAbklaerungsIdCounter());
            var selectable = await service.LoadSelectableQuestionnaire(815, QuestionnaireType.Hw);
            Assert.Equal(QuestionnaireState.Unfinished, selectable.State);
            Assert.Equal(1, selectable.Version);
            // Once answers exist for assessment 1, GetAssessments no longer lists it.
            Assert.DoesNotContain(1, (await service.GetAssessments(815, QuestionnaireType.Hw)).Select(a => a.Id));
        }

        /// <summary>
        /// This test needs no login, since it works on the main connection. The old entry is
        /// inserted straight into the table, dated eight days back. The recent one goes through
        /// Logger.Warning, which is not awaited.
        /// </summary>
        [Fact]
        public async Task LogEntriesReachTheLogTableAndOldOnesAreCleanedUp()
        {
            var database = CoreHarness.Get<IDatabaseService>();
            var connection = await database.MainConnection();
            await connection.InsertAsync(new SqlLogEntry { Timestamp = DateTime.Now.AddDays(-8), Severity = LogSeverity.Info, Message = "old" });
            Logger.Warning("recent");
            // Polls up to 100 times with 20 ms pauses, about two seconds, until the warning is in
            // the table, so cleanup cannot run before the logger has written it. If the row never
            // appears, the loop just ends and the Contains assertion fails.
            for (var i = 0; i < 100 && await connection.Table<SqlLogEntry>().Where(e => e.Message == "recent").CountAsync() == 0; i++)
            {
                await Task.Delay(20);
            }

            await CoreHarness.Get<IAppSettingsService>().CleanupLogs();

            var messages = (await connection.Table<SqlLogEntry>().ToListAsync()).Select(e => e.Message).ToList();
            Assert.DoesNotContain("old", messages);
            Assert.Contains("recent", messages);
            Assert.Equal(LogSeverity.Warning, (await connection.Table<SqlLogEntry>().FirstAsync(e => e.Message == "recent")).Severity);
        }
    }
}
