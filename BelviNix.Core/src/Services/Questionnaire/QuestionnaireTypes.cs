namespace BelviNix.Core.Services.Questionnaire
{
    public enum QuestionnaireType
    {
        Admin,
        Hw,
        Mds,
        Mh
    }

    /// <summary>
    /// New: no answers; Unfinished: saved answers ("2"); Locked: uploaded answers ("0");
    /// Existing: completed answers waiting for upload ("4").
    /// </summary>
    public enum QuestionnaireState
    {
        New,
        Unfinished,
        Locked,
        Existing
    }

    public class SelectableQuestionnaire
    {
        public QuestionnaireState State { get; set; }
        public QuestionnaireType Type { get; set; }
        public int Version { get; set; }
    }
}
