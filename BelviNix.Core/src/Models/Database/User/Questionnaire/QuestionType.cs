/*
 * Integer codes that a question's Fragetyp is compared against, one named constant per kind of
 * input or output.
 */
namespace BelviNix.Core.Models.Database.User.Questionnaire
{
    /// <summary>
    /// Values of BasisFrage.Fragetyp.
    /// </summary>
    public static class QuestionType
    {
        public const int Float = 1;
        public const int MultiLineText = 2;
        public const int SingleLineText = 3;
        public const int RadioButton = 4;
        public const int SingleCheckbox = 5;
        public const int TextOutput = 6;
    }
}
