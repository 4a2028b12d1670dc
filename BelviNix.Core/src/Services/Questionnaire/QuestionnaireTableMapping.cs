/*
 * Maps each questionnaire type to its two entity types, the question table and the answer
 * (Abklaerung) table, and resolves the connection's table mappings for both. Admin, Mds, Hw and Mh
 * each have their own pair of types. Any other value makes both static methods throw
 * InvalidEnumArgumentException carrying the value as an integer. The static methods are also
 * called on their own, as the service's save path does to pick the answer table it writes to.
 */
using System;
using System.ComponentModel;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Database;
using BelviNix.Core.Models.Database.User.Questionnaire;
using SQLite;

namespace BelviNix.Core.Services.Questionnaire
{
    public class QuestionnaireTableMapping
    {
        public TableMapping Mapping { get; }
        public TableMapping FilledMapping { get; }

        /// <summary>
        /// Only the identifier's type is used; its id plays no part in the mapping.
        /// </summary>
        public QuestionnaireTableMapping(SQLiteAsyncConnectionExt c, QuestionnaireIdentifier id) : this(c, id.Type)
        { }

        /// <summary>
        /// Resolves both mappings from the connection immediately, so an unmapped type throws here
        /// before any query runs.
        /// </summary>
        public QuestionnaireTableMapping(SQLiteAsyncConnectionExt c, QuestionnaireType type)
        {
            Mapping = c.GetMapping(GetQuestionnaireDatabaseType(type));
            FilledMapping = c.GetMapping(GetQuestionnaireAnswersDatabaseType(type));
        }

        /// <summary>
        /// Gives the question entity type for a questionnaire type. A new QuestionnaireType needs a
        /// case here and in the answers switch, or both this constructor and saving throw.
        /// </summary>
        public static Type GetQuestionnaireDatabaseType(QuestionnaireType type)
        {
            switch (type)
            {
                case QuestionnaireType.Admin:
                    {
                        return typeof(RaiAdminFrage);
                    }
                case QuestionnaireType.Mds:
                    {
                        return typeof(RaiMdsFrage);
                    }
                case QuestionnaireType.Hw:
                    {
                        return typeof(RaiHwFrage);
                    }
                case QuestionnaireType.Mh:
                    {
                        return typeof(RaiMhFrage);
                    }
                default:
                    {
                        throw new InvalidEnumArgumentException(nameof(type), (int)type, typeof(QuestionnaireType));
                    }
            }
        }

        /// <summary>
        /// Gives the answer entity type for a questionnaire type; SaveQuestionnaireInternal uses it
        /// to choose the table it writes to.
        /// </summary>
        public static Type GetQuestionnaireAnswersDatabaseType(QuestionnaireType type)
        {
            switch (type)
            {
                case QuestionnaireType.Admin:
                    {
                        return typeof(RaiAbklaerungAdmin);
                    }
                case QuestionnaireType.Mds:
                    {
                        return typeof(RaiAbklaerungMds);
                    }
                case QuestionnaireType.Hw:
                    {
                        return typeof(RaiAbklaerungHw);
                    }
                case QuestionnaireType.Mh:
                    {
                        return typeof(RaiAbklaerungMh);
                    }
                default:
                    {
                        throw new InvalidEnumArgumentException(nameof(type), (int)type, typeof(QuestionnaireType));
                    }
            }
        }
    }
}
