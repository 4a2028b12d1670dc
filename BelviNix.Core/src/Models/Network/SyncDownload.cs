/*
 * Body of one synchronisation response, mapped by Newtonsoft straight onto database entity lists.
 * Questions and answers come in four parallel sets, admin, hw, mds and mh, with one list per set,
 * plus a token string.
 */
using System.Collections.Generic;
using BelviNix.Core.Models.Database;
using BelviNix.Core.Models.Database.User.Questionnaire;
using Newtonsoft.Json;

namespace BelviNix.Core.Models.Network
{
    /// <summary>
    /// What one synchronisation downloads; a list the backend leaves out stays null.
    /// </summary>
    public class SyncDownload
    {
        /// <summary>
        /// Each JsonProperty string must match the backend's field name exactly. Renaming the C#
        /// property is harmless, but changing the string leaves the property unfilled.
        /// </summary>
        [JsonProperty("clients")]
        public List<Client> Clients { get; set; }

        [JsonProperty("staff_members")]
        public List<Staff> StaffMembers { get; set; }

        [JsonProperty("assessments")]
        public List<RaiAssessment> Assessments { get; set; }

        [JsonProperty("questions_admin")]
        public List<RaiAdminFrage> QuestionsAdmin { get; set; }

        [JsonProperty("questions_hw")]
        public List<RaiHwFrage> QuestionsHw { get; set; }

        [JsonProperty("questions_mds")]
        public List<RaiMdsFrage> QuestionsMds { get; set; }

        [JsonProperty("questions_mh")]
        public List<RaiMhFrage> QuestionsMh { get; set; }

        [JsonProperty("answers_admin")]
        public List<RaiAbklaerungAdmin> AnswersAdmin { get; set; }

        [JsonProperty("answers_hw")]
        public List<RaiAbklaerungHw> AnswersHw { get; set; }

        [JsonProperty("answers_mds")]
        public List<RaiAbklaerungMds> AnswersMds { get; set; }

        [JsonProperty("answers_mh")]
        public List<RaiAbklaerungMh> AnswersMh { get; set; }

        /// <summary>
        /// The JSON name must stay character for character as the backend sends it, or the token
        /// stays null.
        /// </summary>
        [JsonProperty("completness_acknowledgement_token")]
        public string CompletnessAcknowledgementToken { get; set; }
    }
}
