// Stand-in for MvvmCross converters, binding combiners and the Visibility plugin (not served by NuGet here): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        /// <summary>
        /// MvvmCross's base converter returns MvxBindingConstant.UnsetValue from Convert and
        /// ConvertBack when they are not overridden. In this stub both throw NotSupportedException.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"{GetType().Name} does not convert.");
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"{GetType().Name} does not convert back.");
        }
    }

    /// <summary>
    /// Typed converter: a value that is not a TFrom (null included) arrives as default(TFrom).
    /// </summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // MvvmCross casts the value to TFrom and returns MvxBindingConstant.UnsetValue when
            // the cast or the conversion throws. This stub passes default(TFrom) on, so an
            // override sees 0 or null for a value of another type, and its exceptions propagate.
            return Convert(value is TFrom from ? from : default, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBack(value is TTo to ? to : default, targetType, parameter, culture);
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"{GetType().Name} does not convert.");
        }

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"{GetType().Name} does not convert back.");
        }
    }

    public abstract class MvxValueConverter<TFrom> : MvxValueConverter<TFrom, object>
    {
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
        IMvxValueConverter Find(string name);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            lock (_converters)
            {
                _converters[name] = converter;
            }
        }

        /// <summary>
        /// The converter registered under the name, or null.
        /// </summary>
        public IMvxValueConverter Find(string name)
        {
            lock (_converters)
            {
                return _converters.TryGetValue(name, out var converter) ? converter : null;
            }
        }
    }
}

namespace MvvmCross.Binding.Combiners
{
    /// <summary>
    /// Combines the current values of several binding sources into one value.
    /// </summary>
    public interface IMvxValueCombiner
    {
        bool TryGetValue(IEnumerable<object> values, out object value);
    }

    public abstract class MvxValueCombiner : IMvxValueCombiner
    {
        public virtual bool TryGetValue(IEnumerable<object> values, out object value)
        {
            value = null;
            return false;
        }
    }

    public interface IMvxValueCombinerRegistry
    {
        void AddOrOverwrite(string name, IMvxValueCombiner combiner);
        IMvxValueCombiner Find(string name);
    }

    public class MvxValueCombinerRegistry : IMvxValueCombinerRegistry
    {
        private readonly Dictionary<string, IMvxValueCombiner> _combiners = new Dictionary<string, IMvxValueCombiner>();

        public void AddOrOverwrite(string name, IMvxValueCombiner combiner)
        {
            lock (_combiners)
            {
                _combiners[name] = combiner;
            }
        }

        /// <summary>
        /// The combiner registered under the name, or null.
        /// </summary>
        public IMvxValueCombiner Find(string name)
        {
            lock (_combiners)
            {
                return _combiners.TryGetValue(name, out var combiner) ? combiner : null;
            }
        }
    }
}

namespace MvvmCross.UI
{
    public enum MvxVisibility
    {
        Visible,
        Collapsed,
        Hidden
    }
}

namespace MvvmCross.Plugin.Visibility
{
    /// <summary>
    /// Visible for a true value (true, a non-empty string, a positive number, any other object),
    /// Collapsed for false, null, an empty string or a number not above zero.
    /// </summary>
    public class MvxVisibilityValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IsTrue(value) ? MvxVisibility.Visible : MvxVisibility.Collapsed;
        }

        private static bool IsTrue(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool flag:
                    return flag;
                case string text:
                    return text.Length > 0;
                case IConvertible number when number is int || number is long || number is double || number is float || number is decimal:
                    return number.ToDouble(CultureInfo.InvariantCulture) > 0;
                default:
                    return true;
            }
        }
    }
}
