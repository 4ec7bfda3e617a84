/*
 * Sets up the shared process state for the Api class and gives it common helpers for reporting
 * errors, validating arguments and converting enums. The internal constructor stores the platform
 * implementation in OsSpecificGlobal.Instance and creates the Logger and Settings singletons. The
 * private constructor then refuses to run unless those globals are already set. The Report*
 * helpers log a message built from compile-time caller information and always return false, so
 * validation can be written as short-circuit boolean chains. The ToInternal overloads convert each
 * public enum to its internal eventing equivalent by matching member names one by one, and they
 * throw on any value that is not listed.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

using Taldevia.PCL;
using Taldevia.PCL.Common;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.Serialization;
using Taldevia.PCL.Core.Utils;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Eventing.EventingTasks;
using SessionTracker = Taldevia.PCL.Eventing.SessionTracker;

namespace Taldevia
{
    public partial class Api
    {
        /// <summary>
        /// ECMAScript mode narrows regex semantics, so \d matches only ASCII 0-9 and \w only
        /// [a-zA-Z0-9_]. .NET allows this option only with IgnoreCase, Multiline and Compiled;
        /// adding any other option makes the Regex constructor throw ArgumentOutOfRangeException.
        /// </summary>
        const RegexOptions RegexOpts = RegexOptions.ECMAScript;
        /// <summary>
        /// This is the same ECMAScript mode, plus case-insensitive matching for patterns where
        /// letter case should not matter.
        /// </summary>
        const RegexOptions RegexOptsIgnoreCase = RegexOptions.ECMAScript | RegexOptions.IgnoreCase;

        /// <summary>
        /// This label becomes the first segment of the logged message, as in "Exception in Foo:
        /// ...".
        /// </summary>
        const string ErrTypeException = "Exception";
        /// <summary>
        /// This label is used when a failure is reported without any exception object to describe
        /// it.
        /// </summary>
        const string ErrTypeUnkException = "Unknown exception";
        const string ErrTypeValidation = "Validation failed";
        /// <summary>
        /// This is the detail text logged for unknown exceptions, because nothing else is available
        /// to print.
        /// </summary>
        const string DetailsUnavailable = "???";

        static string _globalContext;

        
        /// <summary>
        /// Takes the platform-specific implementation and must run before any other Api member.
        /// ReportError reads OsSpecificGlobal.Instance, and the private constructor checks all
        /// three globals.
        /// </summary>
        internal Api(IOsSpecific osSpecific)
        {
            try
            {
                // This is assigned before the singletons are created, so anything they touch
                // during construction can already see the platform implementation.
                OsSpecificGlobal.Instance = osSpecific;
                Singleton<Logger>.GetInstance();
                Singleton<Settings>.GetInstance();
            }
            catch (Exception)
            {
                // Every failure is swallowed here; it only halts execution when a debugger is
                // attached. The constructor still returns normally, so missing globals show up
                // later, when the private constructor throws NotSupportedException.
                if (Debugger.IsAttached) Debugger.Break();
            }
        }


        /// <summary>
        /// This constructor is reachable only from inside Api, including its other partial parts.
        /// It acts as a guard that the internal constructor has already initialised the
        /// process-wide state.
        /// </summary>
        private Api()
        {
            // If any one of the three globals is null, the constructor throws instead of letting a
            // later call fail with a NullReferenceException.
            if (OsSpecificGlobal.Instance == null || LoggerGlobal.Instance == null || SettingsGlobal.Instance == null)
                throw new NotSupportedException("Please create an instance of this class before making any call.");
        }


        /// <summary>
        /// Builds one log line from the error type, the detail and the caller location, and logs it
        /// at error level. It always returns false, so callers can write "ok || ReportError(...)"
        /// and get false whenever the check fails.
        /// </summary>
        static bool ReportError(string errorType, string detail,
            string funcName,
            string filename,
            int lineNum)
        {
            // For example, ("Validation failed", "bad id", "SetId", "Api.cs", 96) produces
            // "Validation failed in SetId: bad id. Api.cs(96)".
            string message = string.Format("{0} in {1}: {2}. {3}({4})", errorType, funcName, detail, filename, lineNum);
            // The message is prefixed with the executable name. This requires
            // OsSpecificGlobal.Instance to be set; if it is null, this line throws
            // NullReferenceException.
            Log.Error("{0}: {1}", OsSpecificGlobal.Instance.GetExecutableName(), message);
            // The debugger break lets a developer inspect the failing call at once; when no
            // debugger is attached it does nothing.
            if (Debugger.IsAttached) Debugger.Break();
            // The constant false is what allows this method to end a short-circuit validation
            // expression.
            return false;
        }


        /// <summary>
        /// The compiler fills the Caller* parameters from the call site, so callers pass only the
        /// exception. Passing them explicitly would overwrite the recorded location.
        /// </summary>
        static void ReportException(Exception ex,
            [CallerMemberName] string funcName = "",
            [CallerFilePath] string filename = "",
            [CallerLineNumber] int lineNum = 0)
        {
            // ex.ToString() includes the exception type, its message and its stack trace. A null
            // ex would throw NullReferenceException here.
            ReportError(ErrTypeException, ex.ToString(), funcName, filename, lineNum);
        }


        /// <summary>
        /// Covers failures that have no exception object; it logs the fixed placeholder detail
        /// together with the caller's location.
        /// </summary>
        static void ReportUnkException(
            [CallerMemberName] string funcName = "",
            [CallerFilePath] string filename = "",
            [CallerLineNumber] int lineNum = 0)
        {
            ReportError(ErrTypeUnkException, DetailsUnavailable, funcName, filename, lineNum);
        }

        /// <summary>
        /// Returns ReportError's false, so a caller can write "return ReportValidationErr(...)" to
        /// reject its input in a single statement.
        /// </summary>
        static bool ReportValidationErr(string detail,
            [CallerMemberName] string funcName = "",
            [CallerFilePath] string filename = "",
            [CallerLineNumber] int lineNum = 0)
        {
            return ReportError(ErrTypeValidation, detail, funcName, filename, lineNum);
        }


        /// <summary>
        /// A null argument counts as absent and passes; any non-null value, including an empty
        /// string, must match regexp. IsMatch succeeds on a match anywhere in the string, so a
        /// pattern needs ^ and $ to validate the whole value.
        /// </summary>
        static bool ValidateOptionalArg(string arg, string argName, Regex regexp,
            [CallerMemberName] string funcName = "",
            [CallerFilePath] string filename = "",
            [CallerLineNumber] int lineNum = 0)
        {
            // Because of short-circuiting, the error is reported only when arg is non-null and
            // does not match. The Caller* values received by this method are passed on unchanged,
            // so the log names the public method that called the validator, not the validator
            // itself.
            return (arg == null) || regexp.IsMatch(arg) || ReportError(ErrTypeValidation, "invalid [optional] " + argName + " arg: " + SafeEnquote(arg), funcName, filename, lineNum);
        }


        /// <summary>
        /// A required argument fails when it is null and when it does not match. Both cases are
        /// reported with the "[REQUIRED]" label and return false.
        /// </summary>
        static bool ValidateRequiredArg(string arg, string argName, Regex regexp,
            [CallerMemberName] string funcName = "",
            [CallerFilePath] string filename = "",
            [CallerLineNumber] int lineNum = 0)
        {
            // && binds tighter than ||, so this reads as "(arg != null && match) || report". A
            // null arg skips IsMatch, which would otherwise throw on null, and goes straight to
            // reporting.
            return (arg != null) && regexp.IsMatch(arg) || ReportError(ErrTypeValidation, "invalid [REQUIRED] " + argName + " arg: " + SafeEnquote(arg), funcName, filename, lineNum);
        }


        /// <summary>
        /// Converts by listing each member name instead of casting, so the public and internal
        /// enums do not need matching numeric values. A value with no case, such as (AdType)99,
        /// throws ArgumentOutOfRangeException with the message "[Undefined AdType: 99]". Adding a
        /// public member therefore requires a new case here.
        /// </summary>
        static AdEventDetails.CampaignType ToInternal(AdType value)
        {
            switch (value)
            {
                case AdType.Unknown: return AdEventDetails.CampaignType.Unknown;
                case AdType.Banner: return AdEventDetails.CampaignType.Banner;
                case AdType.Hyperlink: return AdEventDetails.CampaignType.Hyperlink;
                case AdType.Tile: return AdEventDetails.CampaignType.Tile;
                case AdType.VirtualAlert: return AdEventDetails.CampaignType.VirtualAlert;
                default:
                    // The raw integer appears both as the exception's ActualValue and in its
                    // message, so an unlisted value can be identified from the log.
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined AdType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps the three configuration settings by name; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        static DeviceConfigTaskDetails.ConfigurationSetting ToInternal(ConfigurationSettingType value)
        {
            switch (value)
            {
                case ConfigurationSettingType.Unknown: return DeviceConfigTaskDetails.ConfigurationSetting.Unknown;
                case ConfigurationSettingType.PbutConsentEnable: return DeviceConfigTaskDetails.ConfigurationSetting.PbutConsentEnable;
                case ConfigurationSettingType.WebServicesRegistration: return DeviceConfigTaskDetails.ConfigurationSetting.WebServicesRegistration;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined ConfigurationSettingType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps every listed connection method to the internal member with the same name. A member
        /// added to the public enum but not listed here reaches the default case and throws.
        /// </summary>
        static DeviceConnectTaskDetails.ConnectionMethod ToInternal(ConnectionMethodType value)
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
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined ConnectionMethodType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps the connection scenarios Unknown, Add, Connect, Convert and Reconfigure by name;
        /// any other value throws.
        /// </summary>
        static DeviceConnectTaskDetails.ConnectionScenario ToInternal(ConnectionScenarioType value)
        {
            switch (value)
            {
                case ConnectionScenarioType.Unknown: return DeviceConnectTaskDetails.ConnectionScenario.Unknown;
                case ConnectionScenarioType.Add: return DeviceConnectTaskDetails.ConnectionScenario.Add;
                case ConnectionScenarioType.Connect: return DeviceConnectTaskDetails.ConnectionScenario.Connect;
                case ConnectionScenarioType.Convert: return DeviceConnectTaskDetails.ConnectionScenario.Convert;
                case ConnectionScenarioType.Reconfigure: return DeviceConnectTaskDetails.ConnectionScenario.Reconfigure;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined ConnectionScenarioType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Converts how a session was launched into SessionTracker.OnRamp's nested HowType. The
        /// alias at the top of the file means SessionTracker here refers to the eventing type, not
        /// to anything in the other imported namespaces.
        /// </summary>
        static SessionTracker.OnRamp.HowType ToInternal(HowType value)
        {
            switch (value)
            {
                case HowType.Unknown: return SessionTracker.OnRamp.HowType.Unknown;
                case HowType.CdExe: return SessionTracker.OnRamp.HowType.CdExe;
                case HowType.DesktopShortcut: return SessionTracker.OnRamp.HowType.DesktopShortcut;
                case HowType.DesktopToast: return SessionTracker.OnRamp.HowType.DesktopToast;
                case HowType.DxpLink: return SessionTracker.OnRamp.HowType.DxpLink;
                case HowType.FolderExe: return SessionTracker.OnRamp.HowType.FolderExe;
                case HowType.PnpInf: return SessionTracker.OnRamp.HowType.PnpInf;
                case HowType.SmvLink: return SessionTracker.OnRamp.HowType.SmvLink;
                case HowType.StartMenuShortcut: return SessionTracker.OnRamp.HowType.StartMenuShortcut;
                case HowType.UdcTile: return SessionTracker.OnRamp.HowType.UdcTile;
                case HowType.HP123: return SessionTracker.OnRamp.HowType.HP123;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined HowType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps the installer kinds Unknown, Msi and Exe. The exception text uses the label
        /// "InstallType" rather than the public enum's name, so that is the string to search for in
        /// logs.
        /// </summary>
        static SwInstallTaskDetails.InstallType ToInternal(SoftwareInstallType value)
        {
            switch (value)
            {
                case SoftwareInstallType.Unknown: return SwInstallTaskDetails.InstallType.Unknown;
                case SoftwareInstallType.Msi: return SwInstallTaskDetails.InstallType.Msi;
                case SoftwareInstallType.Exe: return SwInstallTaskDetails.InstallType.Exe;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined InstallType: " + (int)value + "]");
            }
        }



        /// <summary>
        /// Converts the reason a session was started into SessionTracker.OnRamp's nested WhyType.
        /// This pairs with the HowType conversion above.
        /// </summary>
        static SessionTracker.OnRamp.WhyType ToInternal(WhyType value)
        {
            switch (value)
            {
                case WhyType.Unknown: return SessionTracker.OnRamp.WhyType.Unknown;
                case WhyType.AddDevice: return SessionTracker.OnRamp.WhyType.AddDevice;
                case WhyType.AddSoftware: return SessionTracker.OnRamp.WhyType.AddSoftware;
                case WhyType.ReconfigureDevice: return SessionTracker.OnRamp.WhyType.ReconfigureDevice;
                case WhyType.StartApp: return SessionTracker.OnRamp.WhyType.StartApp;
                case WhyType.ViewDevice: return SessionTracker.OnRamp.WhyType.ViewDevice;
                case WhyType.ViewDeviceError: return SessionTracker.OnRamp.WhyType.ViewDeviceError;
                case WhyType.ViewDeviceSupplies: return SessionTracker.OnRamp.WhyType.ViewDeviceSupplies;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined WhyType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps where a file was sent, including the cloud, email and folder destinations, to
        /// FileSendToTaskDetails.Destination by member name.
        /// </summary>
        static FileSendToTaskDetails.Destination ToInternal(FileDestinationType value)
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
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined FileDestinationType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps file formats for send-to events. It is kept separate from the scan MIME conversion
        /// because the internal target types are different, even though the member names are the
        /// same.
        /// </summary>
        static FileSendToTaskDetails.MimeType ToInternal(FileMimeType value)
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
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined FileMimeType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps the shortcut used for a file send; the "User" member here belongs to the shortcut
        /// enum, not to the variance enum below.
        /// </summary>
        static FileSendToTaskDetails.Shortcut ToInternal(FileShortcutType value)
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
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined FileShortcutType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps how a shortcut differed from its default. Each base variant has a OneOff
        /// counterpart, and the two are kept as distinct internal values.
        /// </summary>
        static FileSendToTaskDetails.ShortcutVariance ToInternal(FileShortcutVarianceType value)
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
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined FileShortcutVarianceType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps scan colour modes; Auto is a separate member, not a fallback for unlisted values,
        /// which still throw.
        /// </summary>
        static ScanAcquireTaskDetails.ColorMode ToInternal(ScanColorModeType value)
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
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined ScanColorModeType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Only Unknown, Document and Photo are accepted; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        static ScanAcquireTaskDetails.ItemType ToInternal(ScanItemType value)
        {
            switch (value)
            {
                case ScanItemType.Unknown: return ScanAcquireTaskDetails.ItemType.Unknown;
                case ScanItemType.Document: return ScanAcquireTaskDetails.ItemType.Document;
                case ScanItemType.Photo: return ScanAcquireTaskDetails.ItemType.Photo;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined ScanItemType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps the output format of a scan to ScanAcquireTaskDetails.MimeType, listing each format
        /// by name.
        /// </summary>
        static ScanAcquireTaskDetails.MimeType ToInternal(ScanMimeType value)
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
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined ScanMimeType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps scan page sizes by name.
        /// </summary>
        static ScanAcquireTaskDetails.PageSize ToInternal(ScanPageSizeType value)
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
                // The internal names use an uppercase X (Size4X6), so a plain name-based lookup
                // such as Enum.Parse would fail for these three sizes. That is one reason the
                // mapping is written out case by case.
                case ScanPageSizeType.Size4x6: return ScanAcquireTaskDetails.PageSize.Size4X6;
                case ScanPageSizeType.Size5x7: return ScanAcquireTaskDetails.PageSize.Size5X7;
                case ScanPageSizeType.Size8x10: return ScanAcquireTaskDetails.PageSize.Size8X10;
                case ScanPageSizeType.Snap: return ScanAcquireTaskDetails.PageSize.Snap;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined ScanPageSizeType: " + (int)value + "]");
            }
        }


        /// <summary>
        /// Maps each supported scan resolution from 75 to 4800 dpi to the internal member of the
        /// same name. A resolution missing from this list, for example 450 dpi, has no case and
        /// throws.
        /// </summary>
        static ScanAcquireTaskDetails.Resolution ToInternal(ScanResolutionType value)
        {
            switch (value)
            {
                case ScanResolutionType.Unknown: return ScanAcquireTaskDetails.Resolution.Unknown;
                case ScanResolutionType.Dpi75: return ScanAcquireTaskDetails.Resolution.Dpi75;
                case ScanResolutionType.Dpi100: return ScanAcquireTaskDetails.Resolution.Dpi100;
                case ScanResolutionType.Dpi150: return ScanAcquireTaskDetails.Resolution.Dpi150;
                case ScanResolutionType.Dpi200: return ScanAcquireTaskDetails.Resolution.Dpi200;
                case ScanResolutionType.Dpi240: return ScanAcquireTaskDetails.Resolution.Dpi240;
                case ScanResolutionType.Dpi300: return ScanAcquireTaskDetails.Resolution.Dpi300;
                case ScanResolutionType.Dpi400: return ScanAcquireTaskDetails.Resolution.Dpi400;
                case ScanResolutionType.Dpi500: return ScanAcquireTaskDetails.Resolution.Dpi500;
                case ScanResolutionType.Dpi600: return ScanAcquireTaskDetails.Resolution.Dpi600;
                case ScanResolutionType.Dpi1200: return ScanAcquireTaskDetails.Resolution.Dpi1200;
                case ScanResolutionType.Dpi2400: return ScanAcquireTaskDetails.Resolution.Dpi2400;
                case ScanResolutionType.Dpi4800: return ScanAcquireTaskDetails.Resolution.Dpi4800;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), (int)value, "[Undefined ScanResolutionType: " + (int)value + "]");
            }
        }

    }
}
