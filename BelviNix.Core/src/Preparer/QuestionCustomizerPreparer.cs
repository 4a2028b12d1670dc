/*
 * Holds an ordered list of matcher and preparer pairs, and hands each raw question to the preparer
 * of the first pair whose matcher accepts it. Every Add overload and indexer setter ends by
 * appending to that one list, with string and tuple keys wrapped in a SpecialCaseQuestionMatcher.
 * Implementing IEnumerable alongside Add lets callers fill it with collection and index
 * initializers.
 */
using System.Collections;
using System.Collections.Generic;
using BelviNix.Core.Models.Database.User.Questionnaire;
using Prinonor.Questionnaire.Blueprint;
using BelviNix.Core.Preparer.QuestionMatcher;

namespace BelviNix.Core.Preparer
{
    class QuestionCustomizerPreparer : IQuestionPreparer, IEnumerable<(IQuestionMatcher Matcher, IQuestionPreparer Preparer)>
    {
        public void Add((IQuestionMatcher matcher, IQuestionPreparer preparer) entry)
        {
            _matchers.Add(entry);
        }

        // The two-argument forms let the preparers use "{ matcher, preparer }" initializers.
        public void Add(IQuestionMatcher matcher, IQuestionPreparer preparer) => this[matcher] = preparer;
        public void Add((string item, string icode) matcher, IQuestionPreparer preparer) => this[matcher] = preparer;
        public void Add(string matcher, IQuestionPreparer preparer) => this[matcher] = preparer;

        /// <summary>
        /// The setter only appends, so assigning the same matcher a second time adds another entry
        /// instead of replacing the first, and the earlier entry keeps winning.
        /// </summary>
        public IQuestionPreparer this[IQuestionMatcher matcher] {
            set => Add((matcher, value));
        }

        public IQuestionPreparer this[(string item, string icode) matcher] {
            set => Add((new SpecialCaseQuestionMatcher(matcher.item, matcher.icode), value));
        }

        public IQuestionPreparer this[string matcher] {
            set => Add((new SpecialCaseQuestionMatcher(matcher), value));
        }

        public IEnumerator<(IQuestionMatcher Matcher, IQuestionPreparer Preparer)> GetEnumerator() => _matchers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _matchers.GetEnumerator();
        
        public IEnumerable<IQuestionnaireEntryBlueprint> Prepare(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            // Scanning stops at the first match, so entries listed earlier take precedence; when
            // nothing matches, Prepare returns null.
            foreach (var (matcher, preparer) in _matchers)
                if (matcher.Matches(rawQuestion))
                    return preparer.Prepare(rawQuestion, rawAnswer, parameter);

            return null;
        }

        private readonly List<(IQuestionMatcher, IQuestionPreparer)> _matchers = new List<(IQuestionMatcher, IQuestionPreparer)>();
    }
}
