/*
 * Upload body holding one answer list per questionnaire set, under the same JSON names the
 * download uses.
 */
using System.Collections.Generic;
using BelviNix.Core.Models.Database.User.Questionnaire;
using Newtonsoft.Json;

namespace BelviNix.Core.Models.Network
{
    /// <summary>
    /// The completed answers one synchronisation uploads.
    /// </summary>
    public class SyncUpload
    {
        [JsonProperty("answers_admin")]
        public List<RaiAbklaerungAdmin> AnswersAdmin { get; set; }

        [JsonProperty("answers_hw")]
        public List<RaiAbklaerungHw> AnswersHw { get; set; }

        [JsonProperty("answers_mds")]
        public List<RaiAbklaerungMds> AnswersMds { get; set; }

        [JsonProperty("answers_mh")]
        public List<RaiAbklaerungMh> AnswersMh { get; set; }

        /// <summary>
        /// True only when all four lists have no entries. A single answer in any list makes it
        /// false.
        /// </summary>
        public bool isEmpty()
        {
            return AnswersAdmin.Count == 0 && AnswersHw.Count == 0 && AnswersMds.Count == 0 && AnswersMh.Count == 0;
        }
    }
}
