/*
 * Reads and saves questionnaires and their answers in the current staff member's user database.
 * Each public method fetches the current user from the staff service and runs a private worker
 * inside that user's connection transaction, where query objects do the actual reading.
 * LoadSelectableQuestionnaires runs the per-type load for every active type concurrently on the
 * same connection within one transaction. SaveQuestionnaire first stamps each answer with times,
 * status code, patient, staff and assessment and checks it. It then writes all answers in one
 * transaction, giving new answers ids from a counter kept in app settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Services.Questionnaire.AssessmentQueries;
using BelviNix.Core.Services.Questionnaire.Queries;
using BelviNix.Core.Services.Settings;
using BelviNix.Core.ViewModels;

namespace BelviNix.Core.Services.Questionnaire
{
    public class QuestionnaireService : IQuestionnaireService
    {
        private readonly IStaffService _staffService;
        private readonly IAppSettingsService _appSettingsService;

        /// <summary>
        /// Builds a new list on every access; its order Admin, Hw, Mds, Mh is the order of the
        /// results of LoadSelectableQuestionnaires.
        /// </summary>
        public List<QuestionnaireType> ActiveQuestionnaireTypes => new List<QuestionnaireType>
        {
            QuestionnaireType.Admin,
            QuestionnaireType.Hw,
            QuestionnaireType.Mds,
            QuestionnaireType.Mh
        };

        public QuestionnaireService([Asserted] IStaffService staffService, [Asserted] IAppSettingsService appSettingsService)
        {
            _staffService = staffService;
            _appSettingsService = appSettingsService;
        }

        /// <summary>
        /// Returns the assessments the query yields for this patient and type, reading the filled
        /// state first inside the same transaction.
        /// </summary>
        public async Task<List<QuestionnaireAssessement>> GetAssessments(long patientId, QuestionnaireType questionnaireType)
        {
            var active = await _staffService.GetCurrentUser().AnyContext();
            return await active.Connection.RunInTransaction(c => GetAssessmentsInternal(c, patientId, questionnaireType)).AnyContext();
        }

        private async Task<List<QuestionnaireAssessement>> GetAssessmentsInternal(SQLiteAsyncConnectionExt c, long patientId, QuestionnaireType questionnaireType)
        {
            var existingAnswersQuery = new QuestionnaireFilledStateQuery(new QuestionnaireTableMapping(c, questionnaireType), patientId);
            var filledState = await existingAnswersQuery.Execute(c).AnyContext();
            // The query receives true when the patient has no existing answers of this type, false
            // when some exist.
            var query = new QuestionnaireAssessementQuery(!filledState.Existing);
            return await query.Execute(c).AnyContext();
        }

        public async Task<SelectableQuestionnaire> LoadSelectableQuestionnaire(long patientId, QuestionnaireType questionnaireType)
        {
            var active = await _staffService.GetCurrentUser().AnyContext();
            return await active.Connection.RunInTransaction(c => LoadSelectableQuestionnaireInternal(c, patientId, questionnaireType)).AnyContext();
        }

        /// <summary>
        /// Derives one questionnaire's state and current version for a patient from the
        /// filled-state projection and the version query, run on the caller's connection.
        /// </summary>
        private static async Task<SelectableQuestionnaire> LoadSelectableQuestionnaireInternal(SQLiteAsyncConnectionExt c, long patientId,
            QuestionnaireType questionnaireType)
        {
            var existingAnswersQuery = new QuestionnaireFilledStateQuery(new QuestionnaireTableMapping(c, questionnaireType), patientId);
            var filledState = await existingAnswersQuery.Execute(c).AnyContext();
            var currentFilledVersionQuery = new QuestionnaireFetchVersionQuery(questionnaireType);
            var version = await currentFilledVersionQuery.Execute(c);

            // No projection or no existing answers gives New. Editing takes precedence over
            // Locked, so Existing, Editing and Locked all true give Unfinished. Existing and
            // Locked without Editing give Locked, and Existing alone gives Existing.
            var state = filledState?.Existing != true
                ? QuestionnaireState.New
                : filledState.Editing
                    ? QuestionnaireState.Unfinished
                    : filledState.Locked
                        ? QuestionnaireState.Locked
                        : QuestionnaireState.Existing;

            return new SelectableQuestionnaire { State = state, Type = questionnaireType, Version = version };
        }

        public async Task<List<SelectableQuestionnaire>> LoadSelectableQuestionnaires(long patientId)
        {
            var active = await _staffService.GetCurrentUser().AnyContext();
            var questionnaires = await active.Connection.RunInTransaction(c => LoadSelectableQuestionnairesInternal(c, patientId)).AnyContext();
            // The array from Task.WhenAll is copied into a list, keeping the order of
            // ActiveQuestionnaireTypes.
            return questionnaires.ToList();
        }

        private Task<SelectableQuestionnaire[]> LoadSelectableQuestionnairesInternal(SQLiteAsyncConnectionExt c, long patientId)
        {
            // Select is lazy; Task.WhenAll starts one load per active type, all on the same
            // connection, and yields results in input order.
            var questionnaires = ActiveQuestionnaireTypes.Select(type => LoadSelectableQuestionnaireInternal(c, patientId, type));
            return Task.WhenAll(questionnaires);
        }

        /// <summary>
        /// Loads the question list of one type inside a transaction and wraps it with that type.
        /// </summary>
        public async Task<RawQuestionnaire> LoadQuestionnaire(QuestionnaireType questionnaireType)
        {
            var active = await _staffService.GetCurrentUser().AnyContext();
            var questions = await active.Connection.RunInTransaction(c => LoadQuestionnaireInternal(c, questionnaireType)).AnyContext();

            return new RawQuestionnaire(questions, questionnaireType);
        }

        private static Task<List<BasisFrage>> LoadQuestionnaireInternal(SQLiteAsyncConnectionExt c, QuestionnaireType questionnaireType)
        {
            var query = new QuestionnaireFetchQuery(questionnaireType);
            return query.Execute(c);
        }

        public async Task<RawQuestionnaireAnswers> LoadAnswers(QuestionnaireType questionnaireType, long patientId)
        {
            var active = await _staffService.GetCurrentUser().AnyContext();
            return await active.Connection.RunInTransaction(c => LoadAnswersInternal(c, questionnaireType, patientId)).AnyContext();
        }

        private Task<RawQuestionnaireAnswers> LoadAnswersInternal(SQLiteAsyncConnectionExt c, QuestionnaireType questionnaireType, long patientId)
        {
            var query = new QuestionnaireFetchAnswersQuery(questionnaireType, patientId);
            return query.Execute(c);
        }

        /// <summary>
        /// Like LoadAnswers, but uses the locked-answers query; the overload below takes a
        /// connection so it can run inside a transaction the caller already holds.
        /// </summary>
        public async Task<RawQuestionnaireAnswers> LoadLockedAbklaerungen(QuestionnaireType questionnaireType, long patientId)
        {
            var active = await _staffService.GetCurrentUser().AnyContext();
            return await active.Connection.RunInTransaction(c => LoadLockedAbklaerungen(c, questionnaireType, patientId)).AnyContext();
        }

        public Task<RawQuestionnaireAnswers> LoadLockedAbklaerungen(SQLiteAsyncConnectionExt c, QuestionnaireType questionnaireType,
            long patientId)
        {
            var query = new QuestionnaireFetchLockedAnswersQuery(questionnaireType, patientId);
            return query.Execute(c);
        }

        /// <summary>
        /// One timestamp is taken for the whole save, so every answer in a batch gets identical
        /// times. Preparation and checks happen before the transaction opens, and the write goes
        /// through the same user connection.
        /// </summary>
        public async Task SaveQuestionnaire(RawQuestionnaire questionnaire, RawQuestionnaireAnswers answers,
            QuestionnaireParameter parameter, bool doComplete)
        {
            var staff = await _staffService.GetCurrentUser().AnyContext();
            var now = System.DateTime.Now;
            foreach (var answer in answers.AllAnswers.Values)
            {
                PrepareAnswerForSaving(answer, staff, parameter, now, doComplete);
            }

            await staff.Connection.RunInTransaction(c => SaveQuestionnaireInternal(c, answers.AllAnswers.Values, parameter.QuestionnaireType)).AnyContext();
        }

        /// <summary>
        /// Datum and Aendat are overwritten on every save, while Erdat is set only when empty, so a
        /// re-saved answer keeps its first creation time.
        /// </summary>
        private static void PrepareAnswerForSaving(BasisAbklaerung answer, ActiveStaff staff, QuestionnaireParameter parameter, System.DateTime now, bool doComplete)
        {
            answer.Datum = now;
            answer.Aendat = now;
            if (!answer.Erdat.HasValue)
            {
                answer.Erdat = now;
            }

            switch (parameter.QuestionnaireType)
            {
                case QuestionnaireType.Admin:
                    {
                        // Codtr becomes "4" when completing and "2" otherwise; both switch
                        // branches set the same values.
                        answer.Codtr = doComplete ? "4" : "2";
                        break;
                    }
                default:
                    {
                        answer.Codtr = doComplete ? "4" : "2";
                        break;
                    }
            }


            answer.Patientennummer = parameter.PatientId;
            answer.Aenid = staff.StaffId;
            // Assessment is replaced only when the parameter carries one; otherwise the answer
            // must already have it, as ValidateAnswer requires.
            if (parameter.AssessementId.HasValue)
            {
                answer.Assessment = parameter.AssessementId;
            }

            ValidateAnswer(answer);
        }

        /// <summary>
        /// Requires an assessment and nonzero patient and staff ids on each prepared answer.
        /// </summary>
        private static void ValidateAnswer(BasisAbklaerung answer)
        {
            SimpleContracts.Requires(answer.Assessment.HasValue, "No Assessment set on answer!");
            SimpleContracts.Requires(answer.Patientennummer != 0, "No Patient set on answer!");
            SimpleContracts.Requires(answer.Aenid != 0, "No StaffId set on answer!");
        }

        /// <summary>
        /// Writes all answers to the answer table of the type through two streamed inserters:
        /// insert-if-not-exists for answers given a fresh id, insert-or-replace for all others. The
        /// id counter is advanced and stored back afterwards.
        /// </summary>
        private async Task SaveQuestionnaireInternal(SQLiteAsyncConnectionExt c, IReadOnlyCollection<BasisAbklaerung> allAnswers, QuestionnaireType questionnaireType)
        {
            var table = QuestionnaireTableMapping.GetQuestionnaireAnswersDatabaseType(questionnaireType);
            var inserter = new Prinonor.Common.Sqlite.Utils.Batch.SqlStreamedInsert<BasisAbklaerung>(c, Prinonor.Common.Sqlite.Utils.Batch.InsertType.InsertIfNotExists, table);
            var insertOrReplacer = new Prinonor.Common.Sqlite.Utils.Batch.SqlStreamedInsert<BasisAbklaerung>(c, Prinonor.Common.Sqlite.Utils.Batch.InsertType.InsertOrReplace, table);

            // The counter is read once per save and advanced in memory for each new answer.
            var idCounter = await _appSettingsService.GetAbklaerungsIdCounter().AnyContext();
            foreach (var answer in allAnswers)
            {
                // An answer with an empty Gid keeps its Id and goes straight to insert-or-replace.
                if (answer.Gid == System.Guid.Empty)
                {
                    // hard insert
                    await insertOrReplacer.Push(answer).AnyContext();
                }
                else
                {
                    // GeneralAppID marks an answer with no id of its own yet. With the counter at
                    // 100, three such answers get 101, 102 and 103, and 103 is stored back.
                    if (answer.Id == BasisAbklaerung.GeneralAppID)
                    {
                        ++idCounter;
                        answer.Id = idCounter;

                        await inserter.Push(answer).AnyContext();
                    }
                    else
                    {
                        await insertOrReplacer.Push(answer).AnyContext();
                    }
                }
            }

            // Both inserters are flushed so their buffered rows are written within this
            // transaction before the counter is saved.
            await inserter.Flush().AnyContext();
            await insertOrReplacer.Flush().AnyContext();

            await _appSettingsService.SetLastAbklaerungsCounter(idCounter).AnyContext();
        }
    }
}
