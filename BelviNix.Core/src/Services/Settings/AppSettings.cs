using System;

namespace BelviNix.Core.Services.Settings {
    /// <summary>
    /// Contains a set of known settings keys and their default values.
    /// </summary>
    public static class AppSettings {
        /// <summary>
        /// Values are read through AppSettingsService; keys are the primary keys of stored
        /// DbAppSettings rows.
        /// </summary>
        public static class Log {
            /// <summary>
            /// Type: Double - Default value: one week
            /// </summary>
            public static readonly Setting RetainTimespan = new DoubleSetting("log.retainTimespan.days", 7);
        }

        public static class Network {
            /// <summary>
            /// Type: Double - Default value: 1000 seconds
            /// </summary>
            public static readonly Setting Timeout = new DoubleSetting("network.timeout.seconds", 1000);
        }
        
        public static class Storage {
            /// <summary>
            /// Type: Boolean - Default value: true
            /// </summary>
            public static readonly Setting FullSync = new BoolSetting("storage.fullsync", true);
            
            /// <summary>
            /// Type: Int - Default value: 1
            /// </summary>
            public static readonly Setting AbklaerungsIdCounter = new IntSetting("storage.abklaerungscounter", 1);
        }

        public static class General {
            /// <summary>
            /// Type: Bool - Default value: True
            /// </summary>
            public static readonly Setting IsFirstAppStart = new BoolSetting("general.firstStart");
        }
    }
}
