/*
 * Matches a raw question by its exact area, sequence number and sub-sequence number, with the
 * sub-sequence given either as a number or as a letter. The three-argument Matches ignores the
 * answer and the parameter and delegates to the question-only overload.
 */
using BelviNix.Core.Models.Database.User.Questionnaire;
using static Prinonor.Common.SimpleContracts;

namespace BelviNix.Core.Preparer.QuestionMatcher
{
    public class AreaQuestionMatcher : IQuestionMatcher
    {
        private readonly string _area;
        private readonly int _sequenceNumber;
        private readonly int _subSequenceNumber;

        /// <summary>
        /// With the default sub-sequence of 0, this matcher accepts only questions whose SubLaufnr
        /// is 0.
        /// </summary>
        public AreaQuestionMatcher(string area, int sequenceNumber, int subSequenceNumber = 0)
        {
            this._area = area;
            this._sequenceNumber = sequenceNumber;
            this._subSequenceNumber = subSequenceNumber;
        }

        public AreaQuestionMatcher(string area, int sequenceNumber, char subSequenceLetter)
        {
            this._area = area;
            this._sequenceNumber = sequenceNumber;
            // Turns the letter into a 1-based number, so 'a' gives 1 and 'c' gives 3; the check
            // below rejects anything outside 'a' to 'z'.
            this._subSequenceNumber = subSequenceLetter - 'a' + 1;
            Requires(_subSequenceNumber >= 1 && _subSequenceNumber <= 26, "Incorrect value for subSequenceNumber");
        }

        public bool Matches(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            return Matches(rawQuestion);
        }

        public bool Matches(BasisFrage rawQuestion)
        {
            return rawQuestion.Bereich == _area
                && rawQuestion.Laufnr == _sequenceNumber
                && rawQuestion.SubLaufnr == _subSequenceNumber;
        }

        public override string ToString()
        {
            return $"AreaQuestionMatcher({_area}, {_sequenceNumber}, {_subSequenceNumber})";
        }
    }
}
