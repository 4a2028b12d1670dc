using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Services.Questionnaire.AssessmentQueries
{
    /// <summary>
    /// The assessments a questionnaire can be filled for: only the first assessment while the
    /// patient has no answers, every other one after that.
    /// </summary>
    public class QuestionnaireAssessementQuery
    {
        private readonly bool _firstAssessment;

        public QuestionnaireAssessementQuery(bool firstAssessment)
        {
            _firstAssessment = firstAssessment;
        }

        public async Task<List<QuestionnaireAssessement>> Execute(SQLiteAsyncConnectionExt c)
        {
            var table = c.GetMapping<RaiAssessment>().TableName;
            var sql = $"select * from {table} where (Id = ?) = ? order by Pos, Id";
            var rows = await c.QueryAsync<RaiAssessment>(sql, Constants.Questionnaire.AssessmentIdForFirstAssessment, _firstAssessment).AnyContext();
            return rows.Select(a => new QuestionnaireAssessement { Id = (int)a.Id, Title = a.Bezeichnung }).ToList();
        }
    }
}
