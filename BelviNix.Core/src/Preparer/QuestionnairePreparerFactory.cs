/*
 * Picks the questionnaire preparer for a questionnaire type and version. All six preparers arrive
 * through the constructor as concrete types and are stored behind the shared interface.
 */
using static Prinonor.Common.SimpleContracts;
using BelviNix.Core.Services.Questionnaire;

namespace BelviNix.Core.Preparer
{
    public class QuestionnairePreparerFactory : IQuestionnairePreparerFactory
    {
        private readonly IQuestionnairePreparer adminPreparer;
        private readonly IQuestionnairePreparer adminPreparerV3;
        private readonly IQuestionnairePreparer mdsPreparer;
        private readonly IQuestionnairePreparer mdsPreparerV3;
        private readonly IQuestionnairePreparer mhPreparer;
        private readonly IQuestionnairePreparer hwPreparer;

        public QuestionnairePreparerFactory(QuestionnaireAdminPreparer adminPreparerV2AndLower, QuestionnaireAdminPreparerV3 adminPreparerV3, QuestionnaireMdsPreparer mdsPreparer, QuestionnaireMdsPreparerV3 mdsPreparerV3, QuestionnaireMhPreparer mhPreparer, QuestionnaireHwPreparer hwPreparer)
        {
            this.adminPreparerV3 = NotNull(adminPreparerV3);
            this.adminPreparer = NotNull(adminPreparerV2AndLower);
            this.mdsPreparer = NotNull(mdsPreparer);
            this.mdsPreparerV3 = NotNull(mdsPreparerV3);
            this.mhPreparer = NotNull(mhPreparer);
            this.hwPreparer = NotNull(hwPreparer);
        }

        /// <summary>
        /// Admin and Mds switch on the version, with 3 or higher getting the V3 preparer, so
        /// (Admin, 2) gives adminPreparer and (Mds, 4) gives mdsPreparerV3. Hw and Mh ignore the
        /// version. Any other type value, such as an undefined enum number, reaches the last arm
        /// and throws InvalidEnumArgumentException.
        /// </summary>
        public IQuestionnairePreparer Get((QuestionnaireType type, int version) parameter)
            => parameter switch
            {
                (QuestionnaireType.Admin, int version) => version >= 3 ? adminPreparerV3 : adminPreparer,
                (QuestionnaireType.Mds, int version) => version >= 3 ? mdsPreparerV3 : mdsPreparer,
                (QuestionnaireType.Hw, _) => hwPreparer,
                (QuestionnaireType.Mh, _) => mhPreparer,
                (QuestionnaireType type, _) => throw new System.ComponentModel.InvalidEnumArgumentException(nameof(type), (int)type, typeof(QuestionnaireType))
            };
    }
}
