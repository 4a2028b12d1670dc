using System;
using System.Globalization;
using System.Linq;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using Prinonor.Common.Debugging;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.Questionnaire.Validation;
using BelviNix.Core;
using BelviNix.Core.Services.Questionnaire;

namespace BelviNix.Droid.Converter
{
    public class BooleanInverterValueConverter : MvxValueConverter<bool, bool>
    {
        protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture) => !value;

        protected override bool ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture) => !value;
    }

    /// <summary>
    /// Shows a date in the backend's format. The parameter is a date input's Format: the date
    /// format ("…_Date") gives the date alone, the date-time format or none date and time.
    /// </summary>
    public class DateTimeToStringConverter : MvxValueConverter<DateTime, string>
    {
        internal static string Format(object parameter) => parameter is string format && format.EndsWith("_Date") ? Constants.TallevioDateFormat : Constants.TallevioDateTimeFormat;

        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
            => value.ToString(Format(parameter), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Like DateTimeToString; no date gives an empty text.
    /// </summary>
    public class NullableDateTimeToStringConverter : MvxValueConverter<DateTime?, string>
    {
        protected override string Convert(DateTime? value, Type targetType, object parameter, CultureInfo culture)
            => value?.ToString(DateTimeToStringConverter.Format(parameter), CultureInfo.InvariantCulture) ?? string.Empty;
    }

    public class LogSeverityToStringConverter : MvxValueConverter<LogSeverity, string>
    {
        protected override string Convert(LogSeverity value, Type targetType, object parameter, CultureInfo culture)
            => EventedLanguageBinder.Default.GetText("log_severity_" + value.ToString().ToLowerInvariant());
    }

    /// <summary>
    /// The name of the icon that marks a questionnaire's state in the selection list.
    /// </summary>
    public class QuestionnaireStateToIconConverter : MvxValueConverter<QuestionnaireState, string>
    {
        protected override string Convert(QuestionnaireState value, Type targetType, object parameter, CultureInfo culture)
            => "ic_questionnaire_" + value.ToString().ToLowerInvariant();
    }

    /// <summary>
    /// Numbers sub-entries with letters: 1 gives "a", 26 "z", 27 "aa"; 0 or less gives nothing.
    /// </summary>
    public class SubSequentialNumberConverter : MvxValueConverter<int, string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = string.Empty;
            for (; value > 0; value = (value - 1) / 26)
            {
                text = (char)('a' + (value - 1) % 26) + text;
            }
            return text;
        }
    }

    /// <summary>
    /// A validation error as the text of its key, formatted with its parameters.
    /// </summary>
    public class ValidationErrorToStringConverter : MvxValueConverter<ValidationError, string>
    {
        private readonly EventedLanguageBinder _languageBinder;

        public ValidationErrorToStringConverter(EventedLanguageBinder languageBinder)
        {
            _languageBinder = languageBinder;
        }

        protected override string Convert(ValidationError value, Type targetType, object parameter, CultureInfo culture)
            => value == null ? string.Empty : _languageBinder.GetText(value.Key, value.Params);
    }

    /// <summary>
    /// Of several validation errors bound to one view, the first that is set.
    /// </summary>
    public class ValidationErrorCombiner : MvxValueCombiner
    {
        public override bool TryGetValue(System.Collections.Generic.IEnumerable<object> values, out object value)
        {
            value = values.OfType<ValidationError>().FirstOrDefault();
            return true;
        }
    }
}
