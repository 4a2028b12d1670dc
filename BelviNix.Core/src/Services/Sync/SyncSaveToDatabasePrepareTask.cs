/*
 * Builds the list of save workers for the database steps from the payload already stored in
 * parameter.Downloaded, and performs no I/O itself. Each downloaded list goes through a typed
 * helper that fixes the worker's entity type, key type and deletion code, then reaches CreateTask,
 * which adds a SyncSaveToDatabaseWorker only for data that has rows. Plain data lists use long
 * keys and deletion code "3". Question lists use long keys, answer lists use Guid keys, and both
 * pass an empty deletion code. The finished list is stored in parameter.DownloadTasks for the
 * steps that run next.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BelviNix.Core.Models.Database;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.Network;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using ProgressState = Prinonor.ContentModel.Progress.ProgressState;

namespace BelviNix.Core.Services.Sync
{
    /// <summary>
    /// Turns the downloaded payload into one save worker per non-empty list, in the order added
    /// here.
    /// </summary>
    internal class SyncSaveToDatabasePrepareTask : TaskFunction<SyncParameter, SyncParameter>
    {
        /// <summary>
        /// Does no asynchronous work. Parameter.Downloaded must already be set, otherwise reading
        /// its first list throws before any worker is created.
        /// </summary>
        protected override Task<SyncParameter> Execute(
            SyncParameter parameter,
            CancellationToken ct,
            IProgress<ProgressState> progress)
        {
            parameter.SyncProgress.UpdateProgressText("sync_message_saving");

            SyncDownload downloaded = parameter.Downloaded;

            var tasks = new List<ISyncSaveToDatabaseWorker>();

            //Normale Daten
            CreateNormalTask(tasks, parameter, downloaded.Clients);
            // Plain data entities are constrained to TransferEntity, so they need only one type
            // argument. Their key type is fixed to long inside CreateNormalTask.
            CreateNormalTask(tasks, parameter, downloaded.StaffMembers);
            CreateNormalTask(tasks, parameter, downloaded.Assessments);

            //Frageböden
            CreateQuestionnaireTask<RaiAdminFrage, long>(tasks, parameter, downloaded.QuestionsAdmin);
            CreateQuestionnaireTask<RaiHwFrage, long>(tasks, parameter, downloaded.QuestionsHw);
            CreateQuestionnaireTask<RaiMdsFrage, long>(tasks, parameter, downloaded.QuestionsMds);
            CreateQuestionnaireTask<RaiMhFrage, long>(tasks, parameter, downloaded.QuestionsMh);

            //Antworten
            CreateQuestionnaireTask<RaiAbklaerungAdmin, Guid>(tasks, parameter, downloaded.AnswersAdmin);
            CreateQuestionnaireTask<RaiAbklaerungHw, Guid>(tasks, parameter, downloaded.AnswersHw);
            CreateQuestionnaireTask<RaiAbklaerungMds, Guid>(tasks, parameter, downloaded.AnswersMds);
            CreateQuestionnaireTask<RaiAbklaerungMh, Guid>(tasks, parameter, downloaded.AnswersMh);

            // Lists that were null or empty add no worker, so this list may be shorter than the
            // eleven calls above, or empty.
            parameter.DownloadTasks = tasks;

            // The result is wrapped in a completed task only to match the asynchronous
            // TaskFunction signature.
            return Task.FromResult(parameter);
        }

        /// <summary>
        /// Skips null or empty data so no worker or progress step exists for a list with nothing to
        /// write.
        /// </summary>
        private void CreateTask<T, TId>(
            List<ISyncSaveToDatabaseWorker> tasks,
            SyncParameter parameter,
            List<T> data,
            string deletionCode)
            where T : ITransferEntity<TId>
        {
            // The null test must come first, because reading Count on a null list would throw.
            if (data == null || data.Count == 0)
            {
                return;
            }

            tasks.Add(
                new SyncSaveToDatabaseWorker<T, TId>(
                    parameter,
                    data,
                    deletionCode));
        }

        private void CreateNormalTask<T>(
            List<ISyncSaveToDatabaseWorker> tasks,
            SyncParameter parameter,
            List<T> data)
            where T : TransferEntity
        {
            // Every plain data list gets deletion code "3", which is passed to its worker
            // unchanged.
            CreateTask<T, long>(tasks, parameter, data, "3");
        }

        private void CreateQuestionnaireTask<T, TId>(
            List<ISyncSaveToDatabaseWorker> tasks,
            SyncParameter parameter,
            List<T> data)
            where T : ITransferEntity<TId>
        {
            // Question and answer lists all pass string.Empty as the deletion code, unlike the
            // plain data lists.
            CreateTask<T, TId>(tasks, parameter, data, string.Empty);
        }
    }
}
