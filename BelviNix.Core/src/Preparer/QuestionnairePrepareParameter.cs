/*
 * Bundles what a preparer needs for one questionnaire: the raw questions, the raw answers, the
 * patient, the active staff, a staff record and an update callback.
 */
using BelviNix.Core.Models.Database;
using BelviNix.Core.Models.Database.Projections;
using BelviNix.Core.Services;
using BelviNix.Core.Services.Questionnaire;
using System;
using static Prinonor.Common.SimpleContracts;

namespace BelviNix.Core.Preparer
{
    public class QuestionnairePrepareParameter
    {
        public QuestionnairePrepareParameter(RawQuestionnaire rawQuestionnaire, RawQuestionnaireAnswers answers, PatientListEntryProjection patient, ActiveStaff staff, Action updateAction, Staff staffObject)
        {
            // Every argument passes through NotNull before it is assigned, and the properties have
            // no setters, so each value is fixed here for the object's lifetime.
            RawQuestionnaire = NotNull(rawQuestionnaire);
            Answers = NotNull(answers);
            Patient = NotNull(patient);
            Staff = NotNull(staff);
            UpdateAction = NotNull(updateAction);
            StaffObject = NotNull(staffObject);
        }

        public RawQuestionnaire RawQuestionnaire { get; }
        public RawQuestionnaireAnswers Answers { get; }
        public PatientListEntryProjection Patient { get; }
        public ActiveStaff Staff { get; }
        public Action UpdateAction { get; }
        public Staff StaffObject { get; }

    }
}
