/*
 * Query objects over one questionnaire type's question and answer tables. Each is built with its
 * parameters and run later through Execute on a connection the caller supplies. Table names come
 * from the connection's mapping of the type, so one SQL text serves every questionnaire set.
 * Patient ids are bound as parameters, and only mapped table names are put into the SQL text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Services.Questionnaire.Queries
{
    /// <summary>
    /// Whether a patient has answers of a type, and whether any is saved ("2") or locked ("0").
    /// </summary>
    public class QuestionnaireFilledStateQuery
    {
        private readonly QuestionnaireTableMapping _mapping;
        private readonly long _patientId;

        public QuestionnaireFilledStateQuery(QuestionnaireTableMapping mapping, long patientId)
        {
            _mapping = mapping;
            _patientId = patientId;
        }

        public async Task<QuestionnaireFilledStateProjection> Execute(SQLiteAsyncConnectionExt c)
        {
            // In SQLite a comparison yields 0 or 1, so sum counts matching rows. Sum over no rows
            // is NULL, hence coalesce. For example, rows with Codtr "2", "0" and "1" give
            // Existing, Editing and Locked all true.
            var sql = "select count(*) > 0 as Existing, coalesce(sum(Codtr = '2'), 0) > 0 as Editing, coalesce(sum(Codtr = '0'), 0) > 0 as Locked " +
                      $"from {_mapping.FilledMapping.TableName} where Patientennummer = ?";
            var rows = await c.QueryAsync<QuestionnaireFilledStateProjection>(sql, _patientId).AnyContext();
            // An aggregate without group by returns exactly one row, even for a patient with no
            // answers.
            return rows.FirstOrDefault();
        }
    }

    /// <summary>
    /// The newest version among the stored questions of a type; 0 without questions.
    /// </summary>
    public class QuestionnaireFetchVersionQuery
    {
        private readonly QuestionnaireType _type;

        public QuestionnaireFetchVersionQuery(QuestionnaireType type)
        {
            _type = type;
        }

        public Task<int> Execute(SQLiteAsyncConnectionExt c)
        {
            var table = c.GetMapping(QuestionnaireTableMapping.GetQuestionnaireDatabaseType(_type)).TableName;
            // coalesce turns the NULL maximum of an empty table into 0.
            return c.ExecuteScalarAsync<int>($"select coalesce(max(Version), 0) from {table}");
        }
    }

    /// <summary>
    /// The questions of a type in its newest version.
    /// </summary>
    public class QuestionnaireFetchQuery
    {
        private readonly QuestionnaireType _type;

        public QuestionnaireFetchQuery(QuestionnaireType type)
        {
            _type = type;
        }

        public async Task<List<BasisFrage>> Execute(SQLiteAsyncConnectionExt c)
        {
            var mapping = c.GetMapping(QuestionnaireTableMapping.GetQuestionnaireDatabaseType(_type));
            // Only rows of the highest version are returned. On an empty table the subquery is
            // NULL, nothing matches and the list is empty.
            var sql = $"select * from {mapping.TableName} where Version = (select max(Version) from {mapping.TableName})";
            var rows = await c.QueryAsync(mapping, sql).AnyContext();
            return rows.Cast<BasisFrage>().ToList();
        }
    }

    /// <summary>
    /// A patient's answers of a type; with onlyLocked just the uploaded ones (Codtr "0").
    /// </summary>
    public class QuestionnaireFetchAnswersQuery
    {
        private readonly QuestionnaireType _type;
        private readonly long _patientId;
        private readonly bool _onlyLocked;

        public QuestionnaireFetchAnswersQuery(QuestionnaireType type, long patientId) : this(type, patientId, false)
        {
        }

        /// <summary>
        /// Protected, so only the locked subclass can set onlyLocked. Other code uses the public
        /// two-argument constructor, which loads every answer.
        /// </summary>
        protected QuestionnaireFetchAnswersQuery(QuestionnaireType type, long patientId, bool onlyLocked)
        {
            _type = type;
            _patientId = patientId;
            _onlyLocked = onlyLocked;
        }

        public async Task<RawQuestionnaireAnswers> Execute(SQLiteAsyncConnectionExt c)
        {
            var mapping = c.GetMapping(QuestionnaireTableMapping.GetQuestionnaireAnswersDatabaseType(_type));
            // The locked filter is a fixed literal appended to the SQL. The patient id stays a
            // bound parameter.
            var sql = $"select * from {mapping.TableName} where Patientennummer = ?" + (_onlyLocked ? " and Codtr = '0'" : string.Empty);
            var rows = await c.QueryAsync(mapping, sql, _patientId).AnyContext();
            // Rows come back as the mapped answer type and are cast to BasisAbklaerung before
            // being wrapped with their type.
            return new RawQuestionnaireAnswers(_type, rows.Cast<BasisAbklaerung>());
        }
    }

    public class QuestionnaireFetchLockedAnswersQuery : QuestionnaireFetchAnswersQuery
    {
        public QuestionnaireFetchLockedAnswersQuery(QuestionnaireType type, long patientId) : base(type, patientId, true)
        {
        }
    }
}
