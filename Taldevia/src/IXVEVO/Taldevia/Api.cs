/*
 * Sets up the process-wide services the API depends on and gives the class shared helpers for
 * error reporting, argument checks and enum mapping. The internal constructor stores the
 * operating-system implementation in OsSpecificGlobal, then obtains the Logger and Settings
 * singletons. The private parameterless constructor refuses to run until all three globals are
 * set, so the internal constructor must run first. Every report and validation helper ends in
 * ReportError, which logs the failure with the caller's member, file and line and returns false.
 * The ToInternal overloads translate each public enum into its internal counterpart one case at a
 * time, throwing on values that have no case.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Taldevia.PCL;
using Taldevia.PCL.Common;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.Utils;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Eventing.EventingTasks;
using Taldevia.PCL.Eventing.SessionTracker;

namespace IXVEVO.Taldevia
{
    public partial class Api
    {
        /// <summary>
        /// ECMAScript matching narrows classes such as \w and \d to their ASCII meanings. .NET
        /// accepts ECMAScript only together with IgnoreCase or Multiline, so adding any other
        /// option to these constants makes Regex construction throw ArgumentOutOfRangeException.
        /// </summary>
        private const RegexOptions RegexOpts = RegexOptions.ECMAScript;
        private const RegexOptions RegexOptsIgnoreCase = RegexOptions.ECMAScript | RegexOptions.IgnoreCase;

        /// <summary>
        /// These strings become the first word group of every logged message built by ReportError,
        /// so changing them changes what log searches match.
        /// </summary>
        private const string ErrTypeException = "Exception";
        private const string ErrTypeUnkException = "Unknown exception";
        private const string ErrTypeValidation = "Validation failed";
        /// <summary>
        /// Placeholder detail used by ReportUnkException, where no exception object is available to
        /// describe.
        /// </summary>
        private const string DetailsUnavailable = "???";

        private static string _globalContext;

        /// <summary>This class provides an interface for consuming applications</summary>
        /// <param name="osSpecific">Provides implementation for abstract operating system specific features</param>
        [SuppressMessage(@"Microsoft.Maintainability", @"CA1502:AvoidExcessiveComplexity")]
        internal Api(IOsSpecific osSpecific)
        {
            // Any exception during setup goes only to debug output, and the constructor still
            // completes. An Api built this way can have some globals left unset, and the private
            // constructor's guard will later reject further use.
            try
            {
                // The assertion runs only in debug builds, so release builds store a null
                // osSpecific without complaint.
                Debug.Assert(osSpecific != null);
                // The OS-specific implementation is stored before the singletons are created, so
                // code that reads OsSpecificGlobal.Instance can use it once setup finishes.
                // ReportError, which calls GetExecutableName on it, is one such reader.
                OsSpecificGlobal.Instance = osSpecific;

                // create singleton instances
                var logger = Singleton<Logger>.GetInstance();
                // Obtaining the Logger singleton is expected to leave LoggerGlobal.Instance
                // populated. The local variable itself is not used further.
                Debug.Assert(LoggerGlobal.Instance != null);

                var lowLevelSettings = Singleton<Settings>.GetInstance();
                // As with the logger, this checks that creating the Settings singleton left
                // SettingsGlobal.Instance set. The private constructor depends on it.
                Debug.Assert(SettingsGlobal.Instance != null);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                if (Debugger.IsAttached) Debugger.Break();
            }
        }

        /// <summary>
        /// Acts as a guard for any other way of creating the class. It throws NotSupportedException
        /// unless the internal constructor has already set all three globals.
        /// </summary>
        private Api()
        {
            if (OsSpecificGlobal.Instance == null || LoggerGlobal.Instance == null || SettingsGlobal.Instance == null)
                throw new NotSupportedException(@"Please create an instance of this class before making any call.");
        }

        #region Private Methods
        /// <summary>
        /// Central sink for every report helper. It formats one line, logs it prefixed with the
        /// executable name, and breaks into an attached debugger. It always returns false so
        /// validators can return its result directly. Example: errorType "Validation failed",
        /// funcName "SetUser", detail "bad", filename "Api.cs", lineNum 42 yields "Validation
        /// failed in SetUser: bad. Api.cs(42)".
        /// </summary>
        private static bool ReportError(string errorType, string detail, string funcName, string filename, int lineNum)
        {
            var message = string.Format("{0} in {1}: {2}. {3}({4})", errorType, funcName, detail, filename, lineNum);

            // This dereferences OsSpecificGlobal.Instance, so reporting only works after the
            // internal constructor has stored it.
            Log.Error("{0}: {1}", OsSpecificGlobal.Instance.GetExecutableName(), message);

            // Only pauses when a debugger is attached. Otherwise execution continues and the
            // caller receives false.
            if (Debugger.IsAttached) Debugger.Break();
            return false;
        }

        /// <summary>
        /// The compiler fills the Caller attributes at the call site of ReportException, so the log
        /// names the API method that caught the exception rather than this helper. The full
        /// ex.ToString() text, including the stack trace, becomes the detail.
        /// </summary>
        private static void ReportException(Exception ex, [CallerMemberName] string funcName = "", [CallerFilePath] string filename = "", [CallerLineNumber] int lineNum = 0)
        {
            ReportError(ErrTypeException, ex.ToString(), funcName, filename, lineNum);
        }

        /// <summary>
        /// Intended for catch paths that have no exception object. The detail is logged as the
        /// "???" placeholder, and the caller's location is still captured.
        /// </summary>
        private static void ReportUnkException([CallerMemberName] string funcName = "", [CallerFilePath] string filename = "", [CallerLineNumber] int lineNum = 0)
        {
            ReportError(ErrTypeUnkException, DetailsUnavailable, funcName, filename, lineNum);
        }

        /// <summary>
        /// Forwards the caller's location unchanged and returns ReportError's false. A caller can
        /// therefore write "return ReportValidationErr(...)" to fail and log in one step.
        /// </summary>
        private static bool ReportValidationErr(string detail, [CallerMemberName] string funcName = "", [CallerFilePath] string filename = "", [CallerLineNumber] int lineNum = 0)
        {
            return ReportError(ErrTypeValidation, detail, funcName, filename, lineNum);
        }

        /// <summary>
        /// An absent optional argument (null) passes without a regex test. An empty string is not
        /// absent and must match the pattern. On failure the caller information captured here is
        /// passed through, so the log points at the public method that called this helper.
        /// </summary>
        private static bool ValidateOptionalArg(string arg, string argName, Regex regexp, [CallerMemberName] string funcName = "", [CallerFilePath] string filename = "", [CallerLineNumber] int lineNum = 0)
        {
            // Regex.IsMatch succeeds when any substring matches, so a pattern constrains the whole
            // value only if it is anchored with ^ and $.
            if (arg == null || regexp.IsMatch(arg))
                return true;

            // SafeEnquote renders the rejected value for the log message. It is also applied when
            // the value is not null, and the result is always false.
            return ReportError(ErrTypeValidation, string.Format("invalid [optional] {0} arg: {1}", argName, SafeEnquote(arg)), funcName, filename, lineNum);
        }

        /// <summary>
        /// Unlike the optional variant, null fails here as well as a non-matching string. Both
        /// cases produce the same "[REQUIRED]" log line and return false.
        /// </summary>
        private static bool ValidateRequiredArg(string arg, string argName, Regex regexp, [CallerMemberName] string funcName = "", [CallerFilePath] string filename = "", [CallerLineNumber] int lineNum = 0)
        {
            if (arg != null && regexp.IsMatch(arg))
                return true;

            // This line is reached with arg possibly null, so SafeEnquote receives null whenever a
            // required argument is missing.
            return ReportError(ErrTypeValidation, string.Format("invalid [REQUIRED] {0} arg: {1}", argName, SafeEnquote(arg)), funcName, filename, lineNum);
        }
        #endregion Private Methods

        #region Enum Conversions
        /// <summary>
        /// Maps each AdType to the CampaignType member with the same name. A value with no case,
        /// for example (AdType)99, throws ArgumentOutOfRangeException with the message "[Undefined
        /// AdType: 99]". A member added to AdType needs a case here too.
        /// </summary>
        private static AdEventDetails.CampaignType ToInternal(AdType value)
        {
            switch (value)
            {
                case AdType.Unknown: return AdEventDetails.CampaignType.Unknown;
                case AdType.Banner: return AdEventDetails.CampaignType.Banner;
                case AdType.Hyperlink: return AdEventDetails.CampaignType.Hyperlink;
                case AdType.Tile: return AdEventDetails.CampaignType.Tile;
                case AdType.VirtualAlert: return AdEventDetails.CampaignType.VirtualAlert;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined AdType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Handles the three ConfigurationSettingType members by name. Any other integer cast to
        /// the enum throws, and the raw number is reported as the actual value.
        /// </summary>
        private static DeviceConfigTaskDetails.ConfigurationSetting ToInternal(ConfigurationSettingType value)
        {
            switch (value)
            {
                case ConfigurationSettingType.Unknown: return DeviceConfigTaskDetails.ConfigurationSetting.Unknown;
                case ConfigurationSettingType.PbutConsentEnable: return DeviceConfigTaskDetails.ConfigurationSetting.PbutConsentEnable;
                case ConfigurationSettingType.WebServicesRegistration: return DeviceConfigTaskDetails.ConfigurationSetting.WebServicesRegistration;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined ConfigurationSettingType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Translates all eleven connection methods plus Unknown one-to-one. The mapping is by
        /// name, not by numeric value, so the two enums may be numbered differently without harm.
        /// </summary>
        private static DeviceConnectTaskDetails.ConnectionMethod ToInternal(ConnectionMethodType value)
        {
            switch (value)
            {
                case ConnectionMethodType.Unknown: return DeviceConnectTaskDetails.ConnectionMethod.Unknown;
                case ConnectionMethodType.AlreadyOnNetwork: return DeviceConnectTaskDetails.ConnectionMethod.AlreadyOnNetwork;
                case ConnectionMethodType.AutoWirelessConnect: return DeviceConnectTaskDetails.ConnectionMethod.AutoWirelessConnect;
                case ConnectionMethodType.Ethernet: return DeviceConnectTaskDetails.ConnectionMethod.Ethernet;
                case ConnectionMethodType.FrontPanelSetupOfWireless: return DeviceConnectTaskDetails.ConnectionMethod.FrontPanelSetupOfWireless;
                case ConnectionMethodType.Later: return DeviceConnectTaskDetails.ConnectionMethod.Later;
                case ConnectionMethodType.PressWirelessButton: return DeviceConnectTaskDetails.ConnectionMethod.PressWirelessButton;
                case ConnectionMethodType.Usb: return DeviceConnectTaskDetails.ConnectionMethod.Usb;
                case ConnectionMethodType.UsbPlusWifi: return DeviceConnectTaskDetails.ConnectionMethod.UsbPlusWifi;
                case ConnectionMethodType.UsbSetupOfWireless: return DeviceConnectTaskDetails.ConnectionMethod.UsbSetupOfWireless;
                case ConnectionMethodType.UsbToWifi: return DeviceConnectTaskDetails.ConnectionMethod.UsbToWifi;
                case ConnectionMethodType.WifiDirect: return DeviceConnectTaskDetails.ConnectionMethod.WifiDirect;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined ConnectionMethodType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Maps ConnectionScenarioType to DeviceConnectTaskDetails.ConnectionScenario by name. An
        /// out-of-range value throws rather than falling back to Unknown.
        /// </summary>
        private static DeviceConnectTaskDetails.ConnectionScenario ToInternal(ConnectionScenarioType value)
        {
            switch (value)
            {
                case ConnectionScenarioType.Unknown: return DeviceConnectTaskDetails.ConnectionScenario.Unknown;
                case ConnectionScenarioType.Add: return DeviceConnectTaskDetails.ConnectionScenario.Add;
                case ConnectionScenarioType.Connect: return DeviceConnectTaskDetails.ConnectionScenario.Connect;
                case ConnectionScenarioType.Convert: return DeviceConnectTaskDetails.ConnectionScenario.Convert;
                case ConnectionScenarioType.Reconfigure: return DeviceConnectTaskDetails.ConnectionScenario.Reconfigure;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined ConnectionScenarioType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Converts the public HowType into OnRamp.HowType, which shares its name. The parameter
        /// type alone selects this overload.
        /// </summary>
        private static OnRamp.HowType ToInternal(HowType value)
        {
            switch (value)
            {
                case HowType.Unknown: return OnRamp.HowType.Unknown;
                case HowType.CdExe: return OnRamp.HowType.CdExe;
                case HowType.DesktopShortcut: return OnRamp.HowType.DesktopShortcut;
                case HowType.DesktopToast: return OnRamp.HowType.DesktopToast;
                case HowType.DxpLink: return OnRamp.HowType.DxpLink;
                case HowType.FolderExe: return OnRamp.HowType.FolderExe;
                case HowType.PnpInf: return OnRamp.HowType.PnpInf;
                case HowType.SmvLink: return OnRamp.HowType.SmvLink;
                case HowType.StartMenuShortcut: return OnRamp.HowType.StartMenuShortcut;
                case HowType.UdcTile: return OnRamp.HowType.UdcTile;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined HowType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Covers Unknown, Msi and Exe. The error text names "InstallType" rather than the
        /// parameter's type name, which matters when searching logs for this failure.
        /// </summary>
        private static SwInstallTaskDetails.InstallType ToInternal(SoftwareInstallType value)
        {
            switch (value)
            {
                case SoftwareInstallType.Unknown: return SwInstallTaskDetails.InstallType.Unknown;
                case SoftwareInstallType.Msi: return SwInstallTaskDetails.InstallType.Msi;
                case SoftwareInstallType.Exe: return SwInstallTaskDetails.InstallType.Exe;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined InstallType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Maps WhyType to OnRamp.WhyType member by member. Like every overload here, it rejects
        /// undefined values instead of returning a default.
        /// </summary>
        private static OnRamp.WhyType ToInternal(WhyType value)
        {
            switch (value)
            {
                case WhyType.Unknown: return OnRamp.WhyType.Unknown;
                case WhyType.AddDevice: return OnRamp.WhyType.AddDevice;
                case WhyType.AddSoftware: return OnRamp.WhyType.AddSoftware;
                case WhyType.ReconfigureDevice: return OnRamp.WhyType.ReconfigureDevice;
                case WhyType.StartApp: return OnRamp.WhyType.StartApp;
                case WhyType.ViewDevice: return OnRamp.WhyType.ViewDevice;
                case WhyType.ViewDeviceError: return OnRamp.WhyType.ViewDeviceError;
                case WhyType.ViewDeviceSupplies: return OnRamp.WhyType.ViewDeviceSupplies;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined WhyType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Maps FileDestinationType to FileSendToTaskDetails.Destination across the cloud, email
        /// and folder destinations by name.
        /// </summary>
        private static FileSendToTaskDetails.Destination ToInternal(FileDestinationType value)
        {
            switch (value)
            {
                case FileDestinationType.Unknown: return FileSendToTaskDetails.Destination.Unknown;
                case FileDestinationType.CloudBox: return FileSendToTaskDetails.Destination.CloudBox;
                case FileDestinationType.CloudDropBox: return FileSendToTaskDetails.Destination.CloudDropBox;
                case FileDestinationType.CloudGoogleDrive: return FileSendToTaskDetails.Destination.CloudGoogleDrive;
                case FileDestinationType.CloudOneDrive: return FileSendToTaskDetails.Destination.CloudOneDrive;
                case FileDestinationType.EmailMapi: return FileSendToTaskDetails.Destination.EmailMapi;
                case FileDestinationType.EmailSmtp: return FileSendToTaskDetails.Destination.EmailSmtp;
                case FileDestinationType.Folder: return FileSendToTaskDetails.Destination.Folder;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined FileDestinationType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// The file MIME mapping is independent of the scan MIME mapping further down. A format
        /// added to both public enums needs a case in each of the two overloads.
        /// </summary>
        private static FileSendToTaskDetails.MimeType ToInternal(FileMimeType value)
        {
            switch (value)
            {
                case FileMimeType.Unknown: return FileSendToTaskDetails.MimeType.Unknown;
                case FileMimeType.ApplicationPdf: return FileSendToTaskDetails.MimeType.ApplicationPdf;
                case FileMimeType.ApplicationRtf: return FileSendToTaskDetails.MimeType.ApplicationRtf;
                case FileMimeType.ApplicationPdfSearchable: return FileSendToTaskDetails.MimeType.ApplicationPdfSearchable;
                case FileMimeType.ImageBmp: return FileSendToTaskDetails.MimeType.ImageBmp;
                case FileMimeType.ImageJpg: return FileSendToTaskDetails.MimeType.ImageJpg;
                case FileMimeType.ImagePng: return FileSendToTaskDetails.MimeType.ImagePng;
                case FileMimeType.ImageTiff: return FileSendToTaskDetails.MimeType.ImageTiff;
                case FileMimeType.TextAnsi: return FileSendToTaskDetails.MimeType.TextAnsi;
                case FileMimeType.TextUnicode: return FileSendToTaskDetails.MimeType.TextUnicode;
                case FileMimeType.TextUtf8: return FileSendToTaskDetails.MimeType.TextUtf8;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined FileMimeType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Maps FileShortcutType to FileSendToTaskDetails.Shortcut by identical names. An unmatched
        /// value throws, reporting its integer.
        /// </summary>
        private static FileSendToTaskDetails.Shortcut ToInternal(FileShortcutType value)
        {
            switch (value)
            {
                case FileShortcutType.Unknown: return FileSendToTaskDetails.Shortcut.Unknown;
                case FileShortcutType.EmailJpg: return FileSendToTaskDetails.Shortcut.EmailJpg;
                case FileShortcutType.EmailPdf: return FileSendToTaskDetails.Shortcut.EmailPdf;
                case FileShortcutType.EveryDayScan: return FileSendToTaskDetails.Shortcut.EveryDayScan;
                case FileShortcutType.SaveJpg: return FileSendToTaskDetails.Shortcut.SaveJpg;
                case FileShortcutType.SavePdf: return FileSendToTaskDetails.Shortcut.SavePdf;
                case FileShortcutType.SaveText: return FileSendToTaskDetails.Shortcut.SaveText;
                case FileShortcutType.SendCloud: return FileSendToTaskDetails.Shortcut.SendCloud;
                case FileShortcutType.User: return FileSendToTaskDetails.Shortcut.User;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined FileShortcutType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Each variance has a one-off counterpart, and both forms are mapped separately. A new
        /// pair therefore needs two new cases.
        /// </summary>
        private static FileSendToTaskDetails.ShortcutVariance ToInternal(FileShortcutVarianceType value)
        {
            switch (value)
            {
                case FileShortcutVarianceType.Unknown: return FileSendToTaskDetails.ShortcutVariance.Unknown;
                case FileShortcutVarianceType.Modified: return FileSendToTaskDetails.ShortcutVariance.Modified;
                case FileShortcutVarianceType.ModifiedOneOff: return FileSendToTaskDetails.ShortcutVariance.ModifiedOneOff;
                case FileShortcutVarianceType.Original: return FileSendToTaskDetails.ShortcutVariance.Original;
                case FileShortcutVarianceType.OriginalOneOff: return FileSendToTaskDetails.ShortcutVariance.OriginalOneOff;
                case FileShortcutVarianceType.User: return FileSendToTaskDetails.ShortcutVariance.User;
                case FileShortcutVarianceType.UserOneOff: return FileSendToTaskDetails.ShortcutVariance.UserOneOff;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined FileShortcutVarianceType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Maps ScanColorModeType to ScanAcquireTaskDetails.ColorMode by name, covering Auto,
        /// BlackAndWhite, Color, Grayscale and Halftone.
        /// </summary>
        private static ScanAcquireTaskDetails.ColorMode ToInternal(ScanColorModeType value)
        {
            switch (value)
            {
                case ScanColorModeType.Unknown: return ScanAcquireTaskDetails.ColorMode.Unknown;
                case ScanColorModeType.Auto: return ScanAcquireTaskDetails.ColorMode.Auto;
                case ScanColorModeType.BlackAndWhite: return ScanAcquireTaskDetails.ColorMode.BlackAndWhite;
                case ScanColorModeType.Color: return ScanAcquireTaskDetails.ColorMode.Color;
                case ScanColorModeType.Grayscale: return ScanAcquireTaskDetails.ColorMode.Grayscale;
                case ScanColorModeType.Halftone: return ScanAcquireTaskDetails.ColorMode.Halftone;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined ScanColorModeType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Only Document and Photo are recognised besides Unknown. Anything else throws with the
        /// value in the message.
        /// </summary>
        private static ScanAcquireTaskDetails.ItemType ToInternal(ScanItemType value)
        {
            switch (value)
            {
                case ScanItemType.Unknown: return ScanAcquireTaskDetails.ItemType.Unknown;
                case ScanItemType.Document: return ScanAcquireTaskDetails.ItemType.Document;
                case ScanItemType.Photo: return ScanAcquireTaskDetails.ItemType.Photo;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined ScanItemType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Scan output MIME types are mapped separately from the file MIME types above, even though
        /// the member names match.
        /// </summary>
        private static ScanAcquireTaskDetails.MimeType ToInternal(ScanMimeType value)
        {
            switch (value)
            {
                case ScanMimeType.Unknown: return ScanAcquireTaskDetails.MimeType.Unknown;
                case ScanMimeType.ApplicationPdf: return ScanAcquireTaskDetails.MimeType.ApplicationPdf;
                case ScanMimeType.ApplicationPdfSearchable: return ScanAcquireTaskDetails.MimeType.ApplicationPdfSearchable;
                case ScanMimeType.ApplicationRtf: return ScanAcquireTaskDetails.MimeType.ApplicationRtf;
                case ScanMimeType.ImageBmp: return ScanAcquireTaskDetails.MimeType.ImageBmp;
                case ScanMimeType.ImageJpg: return ScanAcquireTaskDetails.MimeType.ImageJpg;
                case ScanMimeType.ImagePng: return ScanAcquireTaskDetails.MimeType.ImagePng;
                case ScanMimeType.ImageTiff: return ScanAcquireTaskDetails.MimeType.ImageTiff;
                case ScanMimeType.TextAnsi: return ScanAcquireTaskDetails.MimeType.TextAnsi;
                case ScanMimeType.TextUnicode: return ScanAcquireTaskDetails.MimeType.TextUnicode;
                case ScanMimeType.TextUtf8: return ScanAcquireTaskDetails.MimeType.TextUtf8;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined ScanMimeType: " + (int)value + @"]");
                    }
            }
        }

        /// <summary>
        /// Names match except for the fixed photo sizes, where Size4x6, Size5x7 and Size8x10 map to
        /// internal members spelled with a capital X. This rules out any name-based automatic
        /// conversion.
        /// </summary>
        private static ScanAcquireTaskDetails.PageSize ToInternal(ScanPageSizeType value)
        {
            switch (value)
            {
                case ScanPageSizeType.Unknown: return ScanAcquireTaskDetails.PageSize.Unknown;
                case ScanPageSizeType.A4: return ScanAcquireTaskDetails.PageSize.A4;
                case ScanPageSizeType.Auto: return ScanAcquireTaskDetails.PageSize.Auto;
                case ScanPageSizeType.Custom: return ScanAcquireTaskDetails.PageSize.Custom;
                case ScanPageSizeType.EntireArea: return ScanAcquireTaskDetails.PageSize.EntireArea;
                case ScanPageSizeType.ExtraLong: return ScanAcquireTaskDetails.PageSize.ExtraLong;
                case ScanPageSizeType.Legal: return ScanAcquireTaskDetails.PageSize.Legal;
                case ScanPageSizeType.Letter: return ScanAcquireTaskDetails.PageSize.Letter;
                case ScanPageSizeType.Long: return ScanAcquireTaskDetails.PageSize.Long;
                case ScanPageSizeType.Size4x6: return ScanAcquireTaskDetails.PageSize.Size4X6;
                case ScanPageSizeType.Size5x7: return ScanAcquireTaskDetails.PageSize.Size5X7;
                case ScanPageSizeType.Size8x10: return ScanAcquireTaskDetails.PageSize.Size8X10;
                case ScanPageSizeType.Snap: return ScanAcquireTaskDetails.PageSize.Snap;
                default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), (int)value, @"[Undefined ScanPageSizeType: " + (int)value + @"]");
                    }
            }
        }
        #endregion Enum Conversions
    }
}
