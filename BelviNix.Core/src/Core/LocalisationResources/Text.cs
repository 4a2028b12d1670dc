namespace Core.LocalisationResources
{
    /// <summary>
    /// Container for generated string keys.
    /// </summary>
    public sealed class Text
    {
        /// <summary>
        /// Strings related to dialogs.
        /// </summary>
        public sealed class Dialog
        {
            /// <summary>
            /// Each value is a lookup key into the localised text tables, not display text;
            /// changing a value breaks the lookup unless the tables change too.
            /// </summary>
            public const string AreYouSureToSave = "dialog_AreYouSureToSave";
            public const string Attention = "dialog_attention";
            public const string No = "dialog_no";
            public const string Ok = "dialog_ok";
            public const string Yes = "dialog_yes";

            /// <summary>
            /// Strings related to configure dialog.
            /// </summary>
            public sealed class Config
            {
                /// <summary>
                /// Keys are built as the nested class path in lower case joined by underscores, so
                /// "dialog_config_companyhint" sits under Dialog.Config.
                /// </summary>
                public const string Companyhint = "dialog_config_companyhint";
                public const string Failure = "dialog_config_failure";
                public const string Message = "dialog_config_message";
                public const string Staffhint = "dialog_config_staffhint";
                public const string Title = "dialog_config_title";
            }

            /// <summary>
            /// Strings related to save dialog.
            /// </summary>
            public sealed class Save
            {
                /// <summary>
                /// Nested classes only group keys; they are never instantiated.
                /// </summary>
                public const string Questionnaire = "dialog_save_questionnaire";
                public const string Title = "dialog_save_title";
            }
        }

        /// <summary>
        /// Strings related to errors.
        /// </summary>
        public sealed class Error
        {
            /// <summary>
            /// Error keys share the "error_" prefix so they can be told apart from dialog and login
            /// keys that use similar words.
            /// </summary>
            public const string Cancelled = "error_cancelled";
            public const string Database = "error_database";
            public const string Nointernet = "error_nointernet";
            public const string Offlineloginfailed = "error_offlineloginfailed";
            public const string Server = "error_server";
            public const string Staffunknown = "error_staffunknown";
            public const string Timeout = "error_timeout";
            public const string Unauthorized = "error_unauthorized";
            public const string Unknown = "error_unknown";
        }

        /// <summary>
        /// Strings related to logging.
        /// </summary>
        public sealed class Log
        {
            /// <summary>
            /// Severity keys below extend this prefix as "log_severity_".
            /// </summary>
            public const string Title = "log_title";

            /// <summary>
            /// Strings related to log severity.
            /// </summary>
            public sealed class Severity
            {
                /// <summary>
                /// One key per log level; a new level needs a new key here and in every language
                /// table.
                /// </summary>
                public const string Debug = "log_severity_debug";
                public const string Error = "log_severity_error";
                public const string Info = "log_severity_info";
                public const string Trace = "log_severity_trace";
                public const string Warning = "log_severity_warning";
            }
        }

        /// <summary>
        /// Strings related to login.
        /// </summary>
        public sealed class Login
        {
            /// <summary>
            /// Login keys are flat constants while the per-field hints live in the nested classes
            /// below.
            /// </summary>
            public const string Expired = "login_expired";
            public const string Idunknown = "login_idunknown";
            public const string Loginbutton = "login_loginbutton";
            public const string Noinput = "login_noinput";
            public const string Version = "login_version";

            /// <summary>
            /// Strings related to login companyid.
            /// </summary>
            public sealed class Companyid
            {
                /// <summary>
                /// The hint keys follow the pattern "login_&lt;field&gt;_hint"; keep it when adding
                /// a field.
                /// </summary>
                public const string Hint = "login_companyid_hint";
            }

            /// <summary>
            /// Strings related to login password.
            /// </summary>
            public sealed class Password
            {
                public const string Hint = "login_password_hint";
            }

            /// <summary>
            /// Strings related to login userid.
            /// </summary>
            public sealed class Userid
            {
                public const string Hint = "login_userid_hint";
            }

            /// <summary>
            /// Strings related to login username.
            /// </summary>
            public sealed class Username
            {
                public const string Hint = "login_username_hint";
            }
        }

        /// <summary>
        /// Strings related to logout.
        /// </summary>
        public sealed class Logout
        {
            /// <summary>
            /// Strings related to logout warning.
            /// </summary>
            public sealed class Warning
            {
                /// <summary>
                /// Only the nesting adds the "warning" segment; there is no key directly under
                /// Logout.
                /// </summary>
                public const string Message = "logout_warning_message";
            }
        }

        /// <summary>
        /// Strings related to mainsettings.
        /// </summary>
        public sealed class Mainsettings
        {
            /// <summary>
            /// Key names are lower case here, unlike some questionnaire keys that keep mixed case.
            /// </summary>
            public const string Logout = "mainsettings_logout";
            public const string Refresh = "mainsettings_refresh";
        }

        /// <summary>
        /// Strings related to message.
        /// </summary>
        public sealed class Message
        {
            /// <summary>
            /// Loading adds one segment to the "message_" prefix.
            /// </summary>
            public const string Done = "message_done";

            /// <summary>
            /// Strings related to message loading.
            /// </summary>
            public sealed class Loading
            {
                public const string Title = "message_loading_title";
            }
        }

        /// <summary>
        /// Strings related to questionnaire.
        /// </summary>
        public sealed class Questionnaire
        {
            /// <summary>
            /// Strings related to questionnaire admin.
            /// </summary>
            public sealed class Admin
            {
                /// <summary>
                /// Strings related to questionnaire admin title.
                /// </summary>
                public sealed class Title
                {
                    /// <summary>
                    /// Admin titles exist once per questionnaire version, so a new version needs
                    /// both a Title and a TitleShort key.
                    /// </summary>
                    public const string V2 = "questionnaire_admin_title_v2";
                    public const string V3 = "questionnaire_admin_title_v3";
                }

                /// <summary>
                /// Strings related to questionnaire admin titleShort.
                /// </summary>
                public sealed class TitleShort
                {
                    /// <summary>
                    /// The key keeps the mixed-case "titleShort" segment; lookups are exact, so the
                    /// casing must stay.
                    /// </summary>
                    public const string V2 = "questionnaire_admin_titleShort_v2";
                    public const string V3 = "questionnaire_admin_titleShort_v3";
                }

                /// <summary>
                /// Strings related to questionnaire admin validation.
                /// </summary>
                public sealed class Validation
                {
                    /// <summary>
                    /// Validation keys are named after the item they check.
                    /// </summary>
                    public const string Aa1 = "questionnaire_admin_validation_aa1";
                    public const string Bb5 = "questionnaire_admin_validation_bb5";
                    public const string Bb5age = "questionnaire_admin_validation_bb5age";
                }
            }

            /// <summary>
            /// Strings related to questionnaire general.
            /// </summary>
            public sealed class General
            {
                /// <summary>
                /// Some keys in this group keep mixed case such as "CaseNumber" while others are
                /// lower case; each value must match the tables exactly.
                /// </summary>
                public const string CaseNumber = "questionnaire_general_CaseNumber";
                public const string Deleteselection = "questionnaire_general_deleteselection";
                public const string DualPlaceholder = "questionnaire_general_DualPlaceholder";
                public const string FieldMustNotBeEmpty = "questionnaire_general_FieldMustNotBeEmpty";
                public const string FloatFieldContainsInvalidCharError = "questionnaire_general_FloatFieldContainsInvalidCharError";
                public const string FloatFieldTooLongError = "questionnaire_general_FloatFieldTooLongError";
                public const string InsuranceAndCaseNumber = "questionnaire_general_InsuranceAndCaseNumber";
                public const string IntFieldTooLongError = "questionnaire_general_IntFieldTooLongError";
                public const string Lastname = "questionnaire_general_lastname";
                public const string MedicinIntFieldTooLongError = "questionnaire_general_MedicinIntFieldTooLongError";
                public const string NothingToSeeHere = "questionnaire_general_nothingToSeeHere";
                public const string Remarks = "questionnaire_general_Remarks";
                public const string Setdatetext = "questionnaire_general_setdatetext";
                public const string Surname = "questionnaire_general_surname";
            }

            /// <summary>
            /// Strings related to questionnaire hw.
            /// </summary>
            public sealed class Hw
            {
                /// <summary>
                /// Hw has no version split, unlike Admin and Mds.
                /// </summary>
                public const string Title = "questionnaire_hw_title";
                public const string TitleShort = "questionnaire_hw_titleShort";
            }

            /// <summary>
            /// Strings related to questionnaire mds.
            /// </summary>
            public sealed class Mds
            {
                /// <summary>
                /// Strings related to questionnaire mds title.
                /// </summary>
                public sealed class Title
                {
                    /// <summary>
                    /// Mds titles follow the same V2 and V3 split as Admin.
                    /// </summary>
                    public const string V2 = "questionnaire_mds_title_v2";
                    public const string V3 = "questionnaire_mds_title_v3";
                }

                /// <summary>
                /// Strings related to questionnaire mds titleShort.
                /// </summary>
                public sealed class TitleShort
                {
                    public const string V2 = "questionnaire_mds_titleShort_v2";
                    public const string V3 = "questionnaire_mds_titleShort_v3";
                }

                /// <summary>
                /// Strings related to questionnaire mds validation.
                /// </summary>
                public sealed class Validation
                {
                    /// <summary>
                    /// Item-specific validation keys, named after the item they belong to.
                    /// </summary>
                    public const string L1a = "questionnaire_mds_validation_l1a";
                    public const string L1b = "questionnaire_mds_validation_l1b";
                    public const string P1 = "questionnaire_mds_validation_p1";
                }
            }

            /// <summary>
            /// Strings related to questionnaire mh.
            /// </summary>
            public sealed class Mh
            {
                /// <summary>
                /// Mh has one title pair and no version split.
                /// </summary>
                public const string Title = "questionnaire_mh_title";
                public const string TitleShort = "questionnaire_mh_titleShort";

                /// <summary>
                /// Strings related to questionnaire mh validation.
                /// </summary>
                public sealed class Validation
                {
                    /// <summary>
                    /// Validation keys for Mh items.
                    /// </summary>
                    public const string A9 = "questionnaire_mh_validation_a9";
                    public const string B2 = "questionnaire_mh_validation_b2";
                }
            }

            /// <summary>
            /// Strings related to questionnaire pager.
            /// </summary>
            public sealed class Pager
            {
                /// <summary>
                /// Labels for the paging buttons.
                /// </summary>
                public const string Back = "questionnaire_pager_back";
                public const string Finish = "questionnaire_pager_finish";
                public const string Next = "questionnaire_pager_next";
            }

            /// <summary>
            /// Strings related to questionnaire validation.
            /// </summary>
            public sealed class Validation
            {
                /// <summary>
                /// General validation keys, not tied to one questionnaire.
                /// </summary>
                public const string Between = "questionnaire_validation_between";
                public const string Maxlength = "questionnaire_validation_maxlength";
                public const string Novalue = "questionnaire_validation_novalue";
            }
        }

        /// <summary>
        /// Strings related to search.
        /// </summary>
        public sealed class Search
        {
            /// <summary>
            /// Only one key sits under Search.
            /// </summary>
            public const string Hint = "search_hint";
        }

        /// <summary>
        /// Strings related to sync.
        /// </summary>
        public sealed class Sync
        {
            /// <summary>
            /// The three sync message keys below name the upload, download and saving phases.
            /// </summary>
            public const string Cancel = "sync_cancel";

            /// <summary>
            /// Strings related to sync message.
            /// </summary>
            public sealed class Message
            {
                public const string Download = "sync_message_download";
                public const string Saving = "sync_message_saving";
                public const string Upload = "sync_message_upload";
            }
        }
    }
}
