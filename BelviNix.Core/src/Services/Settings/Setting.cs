/*
 * Defines settings as a key with a typed default. Each subclass parses a stored string into its
 * own type and returns the boxed default whenever parsing fails. ToDbAppSettings yields a row
 * holding the default as text, which callers then overwrite with the value they want to save.
 */
using BelviNix.Core.Models.Database.Main;

namespace BelviNix.Core.Services.Settings {
    /// <summary>
    /// Abstract class to represent a setting.
    /// </summary>
    public abstract class Setting {
        internal abstract object Get(string value);

        protected Setting(string key, object defaultValue = null) {
            Key = key;
            Default = defaultValue;
        }

        public string Key { get; }
        public object Default { get; }

        public DbAppSettings ToDbAppSettings() {
            return new DbAppSettings {
                Key = Key,
                Value = Default.ToString()
            };
        }
    }

    /// <summary>
    /// Represents a double setting.
    /// </summary>
    public class DoubleSetting : Setting {
        public DoubleSetting(string key, double defaultValue = 0) : base(key, defaultValue) {
        }

        internal override object Get(string value) {
            // Null, empty or unparseable text returns Default, so a stored "abc" for the log
            // retain setting reads as 7.
            if (double.TryParse(value, out double result)) {
                return result;
            }

            return Default;
        }
    }

    /// <summary>
    /// Represents a boolean setting.
    /// </summary>
    public class BoolSetting : Setting {
        public BoolSetting(string key, bool defaultValue = true) : base(key, defaultValue) {
        }

        /// <summary>
        /// bool.TryParse ignores case, so the "True" and "False" written by bool.ToString read back
        /// correctly.
        /// </summary>
        internal override object Get(string value) {
            if (bool.TryParse(value, out bool result)) {
                return result;
            }

            return Default;
        }
    }

    /// <summary>
    /// Represents an integer setting.
    /// </summary>
    public class IntSetting : Setting {
        public IntSetting(string key, int defaultValue = 0) : base(key, defaultValue) {
        }

        internal override object Get(string value) {
            if (int.TryParse(value, out int result)) {
                return result;
            }

            return Default;
        }
    }
}
