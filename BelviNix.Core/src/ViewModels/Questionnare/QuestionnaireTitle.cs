/*
 * Turns a questionnaire type and version into the text key for a full or short title. The two
 * public methods pick a version branch, and one of four private switches then maps the type to a
 * fixed key. The full-title and short-title switches mirror each other. Each covers Admin, Mds, Hw
 * and Mh, and any other type value throws InvalidEnumArgumentException instead of returning a key.
 */
using BelviNix.Core.Services.Questionnaire;
using System.ComponentModel;

namespace BelviNix.Core.ViewModels.Questionnare
{
    /// <summary>
    /// Maps a questionnaire type and version to the translation keys of its titles. Only version 3
    /// picks the v3 keys; every other version, including 1 or 4, falls back to the v2 keys.
    /// </summary>
    public static class QuestionnaireTitle
    {
        /// <summary>
        /// For example, GetTranslationKey(Mds, 3) returns "questionnaire_mds_title_v3", while
        /// GetTranslationKey(Mds, 0) goes to the v2 switch and returns
        /// "questionnaire_mds_title_v2".
        /// </summary>
        public static string GetTranslationKey(QuestionnaireType type, int version)
        {
            return version == 3 ? GetTitleKeyV3(type) : GetTitleKeyV2(type);
        }

        /// <summary>
        /// Uses the same version rule as GetTranslationKey but returns the titleShort keys; for Hw
        /// the result is the same for any version, so version 3 and version 7 both give
        /// "questionnaire_hw_titleShort".
        /// </summary>
        public static string GetShortTranslationKey(QuestionnaireType type, int version)
        {
            return version == 3 ? GetShortTitleKeyV3(type) : GetShortTitleKeyV2(type);
        }

        private static string GetTitleKeyV2(QuestionnaireType type)
        {
            switch (type)
            {
                case QuestionnaireType.Admin:
                    return "questionnaire_admin_title_v2";

                case QuestionnaireType.Mds:
                    return "questionnaire_mds_title_v2";

                case QuestionnaireType.Hw:
                    // Hw and Mh use the same key in both versions; only Admin and Mds keys depend
                    // on the version.
                    return "questionnaire_hw_title";

                case QuestionnaireType.Mh:
                    return "questionnaire_mh_title";

                default:
                    // An enum value with no case here throws instead of returning a key that
                    // cannot be resolved.
                    throw new InvalidEnumArgumentException("type", (int)type, typeof(QuestionnaireType));
            }
        }

        private static string GetTitleKeyV3(QuestionnaireType type)
        {
            switch (type)
            {
                case QuestionnaireType.Admin:
                    return "questionnaire_admin_title_v3";

                case QuestionnaireType.Mds:
                    return "questionnaire_mds_title_v3";

                case QuestionnaireType.Hw:
                    return "questionnaire_hw_title";

                case QuestionnaireType.Mh:
                    return "questionnaire_mh_title";

                default:
                    throw new InvalidEnumArgumentException("type", (int)type, typeof(QuestionnaireType));
            }
        }

        /// <summary>
        /// Short keys follow the full-title pattern with "titleShort" in place of "title". A type
        /// added to one switch must be added to all four, or the others throw for it.
        /// </summary>
        private static string GetShortTitleKeyV2(QuestionnaireType type)
        {
            switch (type)
            {
                case QuestionnaireType.Admin:
                    return "questionnaire_admin_titleShort_v2";

                case QuestionnaireType.Mds:
                    return "questionnaire_mds_titleShort_v2";

                case QuestionnaireType.Hw:
                    return "questionnaire_hw_titleShort";

                case QuestionnaireType.Mh:
                    return "questionnaire_mh_titleShort";

                default:
                    throw new InvalidEnumArgumentException("type", (int)type, typeof(QuestionnaireType));
            }
        }

        private static string GetShortTitleKeyV3(QuestionnaireType type)
        {
            switch (type)
            {
                case QuestionnaireType.Admin:
                    return "questionnaire_admin_titleShort_v3";

                case QuestionnaireType.Mds:
                    return "questionnaire_mds_titleShort_v3";

                case QuestionnaireType.Hw:
                    return "questionnaire_hw_titleShort";

                case QuestionnaireType.Mh:
                    return "questionnaire_mh_titleShort";

                default:
                    throw new InvalidEnumArgumentException("type", (int)type, typeof(QuestionnaireType));
            }
        }
    }
}
