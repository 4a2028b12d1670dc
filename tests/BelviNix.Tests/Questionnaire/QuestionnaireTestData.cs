/*
 * Builds the inputs that the preparer tests share and the helpers that read the prepared tree. Q
 * makes a question, Answer makes a stored answer, and Parameter bundles questions, answers,
 * client, staff and a callback that does nothing. Shape, Field and AnswerOf let a test compare the
 * tree as text, pick a typed field by its item, and read the single answer for a question.
 */
using System.Collections.Generic;
using System.Linq;
using BelviNix.Core.Models.Database;
using BelviNix.Core.Models.Database.Projections;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using BelviNix.Core.Models.ViewItems.Questionnaire.Merged.Interfaces;
using BelviNix.Core.Preparer;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Questionnaire;
using Prinonor.Questionnaire.Instance;

namespace BelviNix.Tests.Questionnaire
{
    /// <summary>
    /// Small question sets: the area is the item's leading letters, the order within it the id.
    /// The client is Anna Muster, the staff member Eva Pflege.
    /// </summary>
    internal static class QuestionnaireTestData
    {
        /// <summary>
        /// Every question has version 1 and the title "Titel" unless title is passed; passing null
        /// is how the tests produce questions that the preparers leave out of the tree.
        /// </summary>
        public static T Q<T>(long id, string item, int fragetyp, int? type = null, string inhalt = null, string icode = null, bool muss = false, string title = "Titel")
            where T : BasisFrage, new()
        {
            // Stops at the first character that is not a letter: "GG1a1" gives "GG" and "A6I"
            // gives "A".
            var area = new string(item.TakeWhile(char.IsLetter).ToArray());
            return new T
            {
                Id = id, Item = item, ICode = icode, Ueberschrift = title, Fragetyp = fragetyp, Type = type, Inhalt = inhalt, Muss = muss,
                Bereich = area, BereichBez = "Bereich " + area, Laufnr = (int)id, Version = 1,
            };
        }

        public static T Answer<T>(long questionId, string wert) where T : BasisAbklaerung, new()
        {
            // Created through BasisAbklaerung.New, with version 1 and Codtr "2" fixed for every
            // answer.
            var answer = BasisAbklaerung.New<T>();
            answer.Frage_Id = questionId;
            answer.Version = 1;
            answer.Wert = wert;
            answer.Codtr = "2";
            return answer;
        }

        public static QuestionnairePrepareParameter Parameter(QuestionnaireType type, IEnumerable<BasisFrage> questions, params BasisAbklaerung[] answers)
        {
            // The client is patient 7, the ActiveStaff is empty, and the Staff object carries the
            // name that the preparers write into staff fields.
            return new QuestionnairePrepareParameter(
                new RawQuestionnaire(questions.ToList(), type),
                new RawQuestionnaireAnswers(type, answers),
                new PatientListEntryProjection { PatientId = 7, Firstname = "Anna", Lastname = "Muster" },
                new ActiveStaff(),
                () => { },
                new Staff { Firstname = "Eva", Lastname = "Pflege", Function = "Pflegefachfrau" });
        }

        /// <summary>
        /// The entries in the tree as "item:kind", e.g. "AA3:RadioButton"; areas are left out.
        /// </summary>
        public static string Shape(this TallevioQuestionnaire questionnaire)
        {
            // Iterate walks the whole tree, and the type name loses "Questionnaire", so
            // QuestionnaireDateInput prints as DateInput.
            return string.Join(" ", questionnaire.Root.Iterate().Where(e => !(e is QuestionnaireArea)).Select(e => $"{ItemOf(e)}:{e.GetType().Name.Replace("Questionnaire", "")}"));
        }

        private static string ItemOf(IQuestionnaireEntry entry)
        {
            // Entries that are neither questions nor text outputs, such as groups, get a null
            // item, which prints as nothing before the colon.
            return (entry as ITallevioQuestion)?.RawQuestion.Item ?? (entry as QuestionnaireTextOutput)?.RawQuestion.Item;
        }

        public static T Field<T>(this TallevioQuestionnaire questionnaire, string item, int index = 0) where T : class, ITallevioQuestion
        {
            // index chooses among several fields with the same type and item; ElementAt throws
            // when there are fewer than index plus one.
            return questionnaire.Root.Iterate().OfType<T>().Where(f => f.RawQuestion.Item == item).ElementAt(index);
        }

        public static BasisAbklaerung AnswerOf(this QuestionnairePrepareParameter parameter, long questionId)
        {
            // Single throws unless exactly one answer exists, so a missing or duplicated answer
            // fails the test.
            return parameter.Answers.ForQuestion(questionId).Single();
        }
    }
}
