/*
 * Holds the app's fixed values: identifiers, the date formats used with the backend, HTTP header
 * names and the authorization value, and the timings and limits for patient search and
 * questionnaires.
 */
using Core.LocalisationResources;
using System;
using Text = Core.LocalisationResources.Text;

namespace BelviNix.Core
{
    public static class Constants
    {
        // app infos
        public const string AppId = "BELVINIX-Mobile";

        public const string AppName = "TALLEVIO® RAI 8 Mobile";

        // DateTime format in TALLEVIO
        public const string TallevioDateFormat = "dd.M.yyyy";

        /// <summary>
        /// The day is two digits, the month has no padding, and hours use the 24-hour clock.
        /// </summary>
        public const string TallevioDateTimeFormat = "dd.M.yyyy HH:mm";

        public static class Network
        {
            /// <summary>
            /// The portal that names a company's backend; the environment variable
            /// BELVINIX_PORTAL_URL overrides it.
            /// </summary>
            public const string PortalUrl = "http://localhost:5080/portal";

            public static class HeaderValues
            {
                /// <summary>
                /// Wraps the token in double quotes after the scheme word; a null token gives an
                /// empty pair of quotes, because string concatenation treats null as empty.
                /// </summary>
                public static string AuthValue(string accessToken) => "Accesstoken token=\"" + accessToken + "\"";
            }

            public static class Header
            {
                public const string DeviceId = "X-TALLEVIO-Device-ID";

                public const string AppVersion = "X-TALLEVIO-AppVersion";

                public const string Authorization = "Authorization";
            }
        }

        public static class Patient
        {
            public static readonly TimeSpan SearchDelay = TimeSpan.FromMilliseconds(100);
        }

        public static class Questionnaire
        {
            public const int AssessmentIdForFirstAssessment = 1;
            public const string ItemEndingForDetailedDefinition = "I";
            public const int DetailedDefinitionMaxLength = 255;
            public static readonly TimeSpan SaveDelay = TimeSpan.FromSeconds(1);
        }
        /// <summary>
        /// Values are set explicitly from 1 to 6, so default(AssessmentType), which is 0, matches
        /// no named member.
        /// </summary>
        public enum AssessmentType
        {
            ErstAssessment = 1,
            KorrekturAssessment = 2,
            SignifikanteStatusaenderung = 3,
            ReAssessment = 4,
            AustrittsAssessment = 5,
            Andere = 6
        }
    }
}
