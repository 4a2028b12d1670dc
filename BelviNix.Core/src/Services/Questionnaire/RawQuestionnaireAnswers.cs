using System;
using System.Collections.Generic;
using System.Linq;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Services.Questionnaire
{
    /// <summary>
    /// A patient's answers of one questionnaire type, keyed by their Gid.
    /// </summary>
    public class RawQuestionnaireAnswers
    {
        public RawQuestionnaireAnswers(QuestionnaireType questionnaireType, IEnumerable<BasisAbklaerung> answers)
        {
            QuestionnaireType = questionnaireType;
            AllAnswers = answers.ToDictionary(a => a.Gid);
        }

        public QuestionnaireType QuestionnaireType { get; }

        public Dictionary<Guid, BasisAbklaerung> AllAnswers { get; }

        /// <summary>
        /// The answers to one question, in their Pos order.
        /// </summary>
        public IEnumerable<BasisAbklaerung> ForQuestion(long questionId)
        {
            return AllAnswers.Values.Where(a => a.Frage_Id == questionId).OrderBy(a => a.Pos ?? 0);
        }

        public void Add(BasisAbklaerung answer)
        {
            AllAnswers[answer.Gid] = answer;
        }
    }
}
