/*
 * Question matchers that select raw questions by the content type derived from each question. The
 * abstract base stores one ContentType and compares against it in Matches. Each subclass only
 * fixes which type, so adding a matcher needs just a parameterless constructor that passes another
 * value.
 */
using BelviNix.Core.Extensions;
using BelviNix.Core.Models.Database.User.Questionnaire;

namespace BelviNix.Core.Preparer.QuestionMatcher.ContentTypeMatcher
{
    /// <summary>
    /// Matches every question of one content type.
    /// </summary>
    public abstract class ContentTypeQuestionMatcher : IQuestionMatcher
    {
        private readonly ContentType _contentType;

        protected ContentTypeQuestionMatcher(ContentType contentType)
        {
            _contentType = contentType;
        }

        /// <summary>
        /// The content type is derived anew from the raw question on every call; nothing is cached.
        /// </summary>
        public bool Matches(BasisFrage rawQuestion)
        {
            return rawQuestion.GetContentType() == _contentType;
        }
    }

    public class LongtextMatcher : ContentTypeQuestionMatcher
    {
        public LongtextMatcher() : base(ContentType.Longtext) { }
    }

    public class DatetimeMatcher : ContentTypeQuestionMatcher
    {
        public DatetimeMatcher() : base(ContentType.DateTime) { }
    }

    public class DateTextMatcher : ContentTypeQuestionMatcher
    {
        public DateTextMatcher() : base(ContentType.DateText) { }
    }

    public class IntegerQuestionMatcher : ContentTypeQuestionMatcher
    {
        public IntegerQuestionMatcher() : base(ContentType.Integer) { }
    }

    public class FloatQuestionMatcher : ContentTypeQuestionMatcher
    {
        public FloatQuestionMatcher() : base(ContentType.Float) { }
    }

    public class RadioButtonAndTextQuestionMatcher : ContentTypeQuestionMatcher
    {
        public RadioButtonAndTextQuestionMatcher() : base(ContentType.RadioButtonAndText) { }
    }
}
