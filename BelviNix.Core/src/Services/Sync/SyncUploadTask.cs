/*
 * Uploads locally recorded questionnaire answers and then removes them from the device. Execute
 * loads the rows of four answer tables whose Codtr is "4" and posts them together as one
 * SyncUpload to the local backend. Afterwards it deletes those rows by composite key, along with
 * every row in those tables that shares their Patientennummer. Each step is awaited in order, so
 * an exception while sending stops the run before anything is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviNix.Core.Models.Database.User.Questionnaire;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Utils.Batch;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using MoreLinq;
using SQLite;
using ProgressState = Prinonor.ContentModel.Progress.ProgressState;
using BelviNix.Core.Extensions;
using BelviNix.Core.Models.Network;

namespace BelviNix.Core.Services.Sync
{
    internal class SyncUploadTask : TaskFunction<SyncParameter, SyncParameter>
    {
        private readonly ICompanyRegistrationService _companyRegistrationService;
        private const string SyncUrl = "sync";

        public SyncUploadTask(
            ICompanyRegistrationService companyRegistrationService)
        {
            _companyRegistrationService = companyRegistrationService;
        }

        protected override async Task<SyncParameter> Execute(
            SyncParameter parameter,
            CancellationToken ct,
            IProgress<ProgressState> progress)
        {
            parameter.SyncProgress.UpdateProgressText("sync_message_upload");

            ActiveStaff staff = parameter.Staff;

            parameter.HttpClient.AddAuthHeader(staff.AccessToken);

            // Two progress steps: one after loading from the database and one after sending.
            var steps = new SteppedProgress(2, progress);
            steps.Start();
            SyncUpload toSend;
            using (new StopwatchUtils("Upload - Load data from database"))
            {
                toSend = await GetDataToSend(parameter)
                    .AnyContext();
            }

            steps.Next();
            using (new StopwatchUtils("Upload - Send data to server"))
            {
                await SendData(parameter, toSend).AnyContext();
            }

            steps.Next();

            // These deletes run after sending, even when SendData skipped an empty upload. With
            // empty lists the Patientennummer query is skipped.
            await DeleteFromDatabase(parameter.Connection, toSend.AnswersAdmin)
                .AnyContext();
            await DeleteFromDatabase(parameter.Connection, toSend.AnswersHw)
                .AnyContext();
            await DeleteFromDatabase(parameter.Connection, toSend.AnswersMds)
                .AnyContext();
            await DeleteFromDatabase(parameter.Connection, toSend.AnswersMh)
                .AnyContext();

            return parameter;
        }

        private async Task<SyncUpload> GetDataToSend(SyncParameter parameter)
        {
            return new SyncUpload
            {
                AnswersAdmin = await LoadData<RaiAbklaerungAdmin>(parameter.Connection)
                    .AnyContext(),
                AnswersHw = await LoadData<RaiAbklaerungHw>(parameter.Connection)
                    .AnyContext(),
                AnswersMds = await LoadData<RaiAbklaerungMds>(parameter.Connection)
                    .AnyContext(),
                AnswersMh = await LoadData<RaiAbklaerungMh>(parameter.Connection)
                    .AnyContext()
            };
        }

        /// <summary>
        /// Selects the rows of one answer table whose Codtr is "4". The rows loaded here are the
        /// same objects that are later passed to DeleteFromDatabase.
        /// </summary>
        private Task<List<T>> LoadData<T>(SQLiteAsyncConnectionExt connection)
            where T : BasisAbklaerung, new()
        {
            return connection.Table<T>()
                .Where(answer => answer.Codtr == "4")
                .ToListAsync();
        }

        private async Task SendData(SyncParameter parameter, SyncUpload toSend)
        {
            // Nothing is posted when toSend reports itself empty, so no request reaches the
            // backend.
            if (toSend.isEmpty())
            {
                return;
            }
            var client = parameter.HttpClient;
            var url = await GetUrlToSendDataTo()
                .AnyContext();
            await client.Post(url, toSend)
                .AnyContext();
        }
        
        private  async Task<string> GetUrlToSendDataTo()
        {
            var backend = await _companyRegistrationService
                .GetLocalBackend()
                .AnyContext();
            
            return backend.Url + "?BELVINIXMobile/1_0/sync";
        }
            
        /// <summary>
        /// Removes the uploaded rows by their composite key first. It then issues DELETE statements
        /// for each distinct Patientennummer among them, which also removes other rows of that
        /// table with the same number.
        /// </summary>
        private async Task DeleteFromDatabase<T>(SQLiteAsyncConnectionExt conn, List<T> itemsToDelete)
            where T : BasisAbklaerung, new()
        {
            await new SqlStreamedDeleteCompositePrimaryKey<T>(conn).PushAll(itemsToDelete)
                .ConfigureAwait(false);

            // MoreLinq's DistinctBy keeps one item per patient number, so a patient with several
            // answers is bound only once. The values are boxed because ExecuteAsync takes object
            // arguments.
            List<object> patientennummers = itemsToDelete
                .DistinctBy(it => it.Patientennummer)
                .Select(it => (object) it.Patientennummer)
                .ToList();
            if (patientennummers.Count != 0)
            {
                TableMapping mapping = conn.GetMapping<T>();

                // Batching keeps each statement under SQLite's limit on bound parameters. For
                // example, 2000 numbers give three queries with 900, 900 and 200 placeholders.
                foreach (var chunk in patientennummers.Batch(MaxParametersPerQuery))
                {
                    object[] args = chunk.ToArray();
                    // Builds one placeholder per value, for example "?, ?, ?" for three numbers,
                    // so the values are bound rather than written into the SQL text.
                    string whereInString = string.Join(", ", args.Select(_ => "?"));

                    string query = CreateQuery(whereInString, mapping);
                    await conn.ExecuteAsync(query, args)
                        .AnyContext();
                }
            }
        }

        private const int MaxParametersPerQuery = 900;

        /// <summary>
        /// Only the table name from the mapping is concatenated into the SQL; the patient numbers
        /// stay parameters.
        /// </summary>
        private static string CreateQuery(string whereInString, TableMapping mapping)
        {
            return @"
DELETE FROM " + mapping.TableName + @" 
WHERE Patientennummer IN (" + whereInString + @")
";
        }
    }
}
