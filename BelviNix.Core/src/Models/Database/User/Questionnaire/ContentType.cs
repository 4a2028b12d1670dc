namespace BelviNix.Core.Models.Database.User.Questionnaire
{
    /// <summary>
    /// Values of BasisFrage.Type (null counts as None).
    /// </summary>
    public enum ContentType
    {
        None = 0,
        Date = 1,
        DateTime = 2,
        DateText = 3,
        Longtext = 4,
        Integer = 5,
        Float = 6,
        IntAndText = 7,
        RasterAndText = 8,
        RadioButtonAndText = 9,
    }
}
