/*
 * Shared string keys and numeric defaults. The nested SysInfo class holds the property names used
 * for machine and operating-system information. The outer class adds a schema identifier, text
 * forms for booleans and unknown values, and timeout values.
 */
namespace Taldevia.PCL.Common
{
    internal static class Constants
    {
        // Constants for system information about the machine.
        public static class SysInfo
        {
            // Properties
            public const string Schema = "schema";
            /// <summary>
            /// Keys are lowercase snake_case. A pc_ prefix marks hardware properties and os_ marks
            /// operating-system properties.
            /// </summary>
            public const string PcTouchenabled = "pc_touchenabled";
            public const string PcBattery = "pc_battery";
            public const string PcArchitecture = "pc_architecture";
            public const string OsName = "os_name";
            public const string OsVersion = "os_version";
            public const string OsArchitecture = "os_architecture";
            public const string OsScreenresolution = "os_screenresolution";
            public const string OsLanguage = "os_language";
            public const string OsCountry = "os_country";
            public const string PcManufacturer = "pc_manufacturer";
            public const string PcModelname = "pc_modelname";
            public const string PcCategory = "pc_category";
            public const string PcSku = "pc_sku";
        }

        /// <summary>
        /// Schema identifier written as a name and a version joined by a slash.
        /// </summary>
        public const string SysInfoBaseWithSchema = "sys_info_base/1.2.1";

        // Strings that frequently appear on the log or chained to string properties
        public const string True = "true";
        public const string False = "false";
        public const string Unknown = "unknown";

        // Misc
        public const int    DefaultApiTimeout = 10000;
        public const int    HttpRequestDefaultTimeout = 10000;
    }
}
