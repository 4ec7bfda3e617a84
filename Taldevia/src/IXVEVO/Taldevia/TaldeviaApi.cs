using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Taldevia.PCL;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.RestApi;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Properties;
using Taldevia.PCL.Subsystem.Print;
using Taldevia.PCL.Subsystem.Scan;
using Taldevia.PCL.Tracking;
using Taldevia.PCL.Tracking.Internal;

namespace IXVEVO.Taldevia
{
    /// <summary>
    /// Handles various DHP user activities within an IXVEVO app via several conventions, such as <c>Task&lt;bool&gt; ScanAcquireInitiatedAsync();</c>.
    /// </summary>
    public partial class Api
    {
        //
        // Public Api types
        //

        /// <summary>
        /// The kinds of advertisement shown to the user.
        /// </summary>
        public enum AdType
        {
            /// <summary>
            /// Unspecified advertisement type.
            /// </summary>
            Unknown,

            /// <summary>
            /// A banner advertisement
            /// </summary>
            Banner,

            /// <summary>
            /// A hyperlink advertisement
            /// </summary>
            Hyperlink,

            /// <summary>
            /// A tile advertisement
            /// </summary>
            Tile,

            /// <summary>
            /// A virtual alert advertisement
            /// </summary>
            VirtualAlert,
        }

        /// <summary>
        /// The device configuration settings.
        /// </summary>
        public enum ConfigurationSettingType
        {
            /// <summary>
            /// Unspecified setting.
            /// </summary>
            Unknown,

            /// <summary>
            /// Enables consent to product usage tracking
            /// </summary>
            PbutConsentEnable,

            /// <summary>
            /// Registers the device for web services
            /// </summary>
            WebServicesRegistration,
        }

        /// <summary>
        /// The methods used to connect a device.
        /// </summary>
        public enum ConnectionMethodType
        {
            /// <summary>
            /// Unspecified connection method.
            /// </summary>
            Unknown,

            /// <summary>
            /// Device is already on the network
            /// </summary>
            AlreadyOnNetwork,

            /// <summary>
            /// Automatic wireless connection
            /// </summary>
            AutoWirelessConnect,

            /// <summary>
            /// Wired network connection
            /// </summary>
            Ethernet,

            /// <summary>
            /// Wireless set up from the device front panel
            /// </summary>
            FrontPanelSetupOfWireless,

            /// <summary>
            /// Connection deferred until later
            /// </summary>
            Later,

            /// <summary>
            /// Connection by pressing the wireless button
            /// </summary>
            PressWirelessButton,

            /// <summary>
            /// USB connection
            /// </summary>
            Usb,

            /// <summary>
            /// USB plus wireless connection
            /// </summary>
            UsbPlusWifi,

            /// <summary>
            /// Wireless set up over USB
            /// </summary>
            UsbSetupOfWireless,

            /// <summary>
            /// Conversion from USB to wireless
            /// </summary>
            UsbToWifi,

            /// <summary>
            /// Wireless direct connection
            /// </summary>
            WifiDirect,
        }

        /// <summary>
        /// The scenarios in which a device connection happens.
        /// </summary>
        public enum ConnectionScenarioType
        {
            /// <summary>
            /// Unspecified scenario.
            /// </summary>
            Unknown,

            /// <summary>
            /// Adding a device
            /// </summary>
            Add,

            /// <summary>
            /// Connecting a device
            /// </summary>
            Connect,

            /// <summary>
            /// Converting a device's connection
            /// </summary>
            Convert,

            /// <summary>
            /// Reconfiguring a device
            /// </summary>
            Reconfigure,
        }

        /// <summary>
        /// Handle from individual Task object for a device configuration.
        /// </summary>
        public struct DeviceConfigTaskHandle
        {
            /// <summary>
            /// A null value here marks a handle that was never initiated or that failed to
            /// initiate.
            /// </summary>
            internal EventingTasks.EventingTask InitiatedEventingTask;
        };

        /// <summary>
        /// Handle from individual Task object for a device connection.
        /// </summary>
        public struct DeviceConnectTaskHandle
        {
            /// <summary>
            /// This holds the task from the initiation call and is the only link to it for the
            /// matching completion call.
            /// </summary>
            internal EventingTasks.EventingTask InitiatedEventingTask;
        };

        /// <summary>
        /// Represents the role which a file object plays in its containing parent scan task.
        /// </summary>
        public enum FileDestinationType
        {
            /// <summary>
            /// Defaults to <see cref="Folder"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// A file sent to the IXVEVO cloud
            /// </summary>
            CloudBox,

            /// <summary>
            /// A file sent to the Dropbox cloud service
            /// </summary>
            CloudDropBox,

            /// <summary>
            /// A file sent to the Google Drive cloud service
            /// </summary>
            CloudGoogleDrive,

            /// <summary>
            /// A file sent to the Microsoft OneDrive cloud service
            /// </summary>
            CloudOneDrive,

            /// <summary>
            /// A file sent to emailMAPI service
            /// </summary>
            EmailMapi,

            /// <summary>
            /// A file sent to emailSMTP service
            /// </summary>
            EmailSmtp,

            /// <summary>
            /// A file stored in folder
            /// </summary>
            Folder,
        };

        /// <summary>
        /// Specifies the format of a file's contents
        /// </summary>
        public enum FileMimeType
        {
            /// <summary>
            /// Defaults to <see cref="ApplicationPdf"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// PDF file without text content
            /// </summary>
            ApplicationPdf,

            /// <summary>
            /// PDF file with text content
            /// </summary>
            ApplicationPdfSearchable,

            /// <summary>
            /// JPG file
            /// </summary>
            ImageJpg,

            /// <summary>
            /// BMP file
            /// </summary>
            ImageBmp,

            /// <summary>
            /// TIFF file
            /// </summary>
            ImageTiff,

            /// <summary>
            /// PNG file
            /// </summary>
            ImagePng,

            /// <summary>
            /// RTF file
            /// </summary>
            ApplicationRtf,

            /// <summary>
            /// Text file
            /// </summary>
            TextUnicode,

            /// <summary>
            /// Text file
            /// </summary>
            TextAnsi,

            /// <summary>
            /// Text file
            /// </summary>
            TextUtf8,
        };

        /// <summary>
        /// Handle to individual Task object for SendTo by File
        /// </summary>
        public struct FileSendToTaskHandle
        {
            /// <summary>
            /// This is internal, so callers can only obtain a non-null value through an initiation
            /// call.
            /// </summary>
            internal EventingTasks.EventingTask InitiatedEventingTask;
        };

        /// <summary>
        /// The canonical shortcut types
        ///  <para/>
        /// <seealso cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum FileShortcutType
        {
            /// <summary>
            /// Defaults to <see cref="User"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// An email jpeg shortcut
            /// </summary>
            EmailJpg,

            /// <summary>
            /// An email PDF shortcut
            /// </summary>
            EmailPdf,

            /// <summary>
            /// Every day scan
            /// </summary>
            EveryDayScan,

            /// <summary>
            /// A save jpeg shortcut
            /// </summary>
            SaveJpg,

            /// <summary>
            /// A save PDF shortcut
            /// </summary>
            SavePdf,

            /// <summary>
            /// A save text shortcut
            /// </summary>
            SaveText,

            /// <summary>
            /// A scan to cloud shortcut
            /// </summary>
            SendCloud,

            /// <summary>
            /// A user created shortcut
            /// </summary>
            User,
        }

        /// <summary>
        /// The canonical file shortcut variance types
        ///  <para/>
        /// <seealso cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum FileShortcutVarianceType
        {
            /// <summary>
            /// Defaults to <see cref="User"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// Modified version of a scan shortcut
            /// </summary>
            Modified,

            /// <summary>
            /// Modified version of a scan shortcut, for one off use
            /// </summary>
            ModifiedOneOff,

            /// <summary>
            /// Original form of a scan shortcut
            /// </summary>
            Original,

            /// <summary>
            /// Original version of a scan shortcut, for one off use
            /// </summary>
            OriginalOneOff,

            /// <summary>
            /// Created by printer user
            /// </summary>
            User,

            /// <summary>
            /// Created by printer user, for one off use
            /// </summary>
            UserOneOff,
        }

        /// <summary>
        /// How something happened or should happen.
        ///  <para/>
        /// <seealso cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum HowType
        {
            /// <summary>
            /// Defaults to <see cref="DesktopShortcut"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// Invoked directly to a executable home on CD or DVD
            /// </summary>
            CdExe,

            /// <summary>
            /// Invoked from a simple Windows desktop shortcut, or a mobile OS brand equivalent, by the user.
            /// </summary>
            DesktopShortcut,

            /// <summary>
            /// Invoked from a Windows desktop toast (WPF MS.Toolkit.Uwp.Notifications).
            /// </summary>
            DesktopToast,

            /// <summary>
            /// Invoked from an DXP link, generated in Doc Factory e.g.
            /// </summary>
            DxpLink,

            /// <summary>
            /// Invoked directly to a executable home in a folder
            /// </summary>
            FolderExe,

            /// <summary>
            /// Invoked from a Windows P&amp;S INF add-printer mechanism.
            /// </summary>
            PnpInf,

            /// <summary>
            /// Invoked from a mobile/desktop web link, generated in cloud service (SMV) e.g.
            /// </summary>
            SmvLink,

            /// <summary>
            /// Invoked from an explicit Windows start menu shortcut by the user.
            /// </summary>
            StartMenuShortcut,

            /// <summary>
            /// Invoked from a WP icon tile.
            /// </summary>
            UdcTile,
        };

        /// <summary>
        /// Handle from individual Task object for Basic Print calls
        /// </summary>
        public struct PrintBasicTaskHandle
        {
            /// <summary>
            /// A default-constructed handle has a null task.
            /// </summary>
            internal EventingTasks.EventingTask InitiatedEventingTask;
        }

        /// <summary>
        /// The canonical print item types
        ///  <para/>
        /// <see cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum PrintItemType
        {
            /// <summary>
            /// Defaults to <see cref="Document"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// Document
            /// </summary>
            Document,

            /// <summary>
            /// Multiple photos
            /// </summary>
            PhotoMulti,

            /// <summary>
            /// A single photo
            /// </summary>
            PhotoSingle,
        }

        /// <summary>
        /// The canonical print document  MIME types
        ///  <para/>
        /// <see cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum PrintMimeType
        {
            /// <summary>
            /// Defaults to <see cref="ApplicationPdf"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// PDF document
            /// </summary>
            ApplicationPdf,

            /// <summary>
            /// Image (JPEG) Image document
            /// </summary>
            Image
        }

        /// <summary>
        /// The canonical page size types
        ///  <para/>
        /// <see cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum PrintPageSizeType
        {
            /// <summary>
            /// Defaults to <see cref="Full"/>.
            /// </summary>
            Unknown,
            /// <summary>
            /// Scan full scan area
            /// </summary>
            Full,

            /// <summary>
            /// Page size of 3.5x5 inches
            /// </summary>
            Size3p5x5,

            /// <summary>
            /// Page size of 4x6 inches
            /// </summary>
            Size4x6,

            /// <summary>
            /// Page size of 5x7 inches
            /// </summary>
            Size5x7,

            /// <summary>
            /// Page size of 8x10 inches
            /// </summary>
            Size8x10,

            /// <summary>
            /// Page size of 9x13 centimeters
            /// </summary>
            Size9x13Cm,

            /// <summary>
            /// Page size of 10x15 centimeters
            /// </summary>
            Size10x15Cm,

            /// <summary>
            /// Page size of 13x18 centimeters
            /// </summary>
            Size13x18Cm,
        }

        /// <summary>
        /// The JetAdvantage print subsystem types.
        /// </summary>
        public enum PrintSubsystemType
        {
            /// <summary>
            /// Defaults to <see cref="Native"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// IPP print subsystem
            /// </summary>
            Ipp,

            /// <summary>
            /// IXVEVO native print subsystem
            /// </summary>
            Native,
        }

        /// <summary>
        /// Handle to individual Task object for basic Scan calls
        /// </summary>
        public struct ScanAcquireTaskHandle
        {
            /// <summary>
            /// The handle is a value type, so copies share the task reference, but clearing one
            /// copy's field leaves the others unchanged.
            /// </summary>
            internal EventingTasks.EventingTask InitiatedEventingTask;
        }

        /// <summary>
        /// Color mode
        /// </summary>
        public enum ScanColorModeType
        {
            /// <summary>
            /// Defaults to <see cref="Auto"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// Color stated per page
            /// </summary>
            Auto,

            /// <summary>
            /// Black and white
            /// </summary>
            BlackAndWhite,

            /// <summary>
            /// Color
            /// </summary>
            Color,

            /// <summary>
            /// 256 gray
            /// </summary>
            Grayscale,

            /// <summary>
            /// Halftone
            /// </summary>
            Halftone,
        }

        /// <summary>
        /// The canonical scan item types
        ///  <para/>
        /// <see cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum ScanItemType
        {
            /// <summary>
            /// Defaults to <see cref="Document"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// Document
            /// </summary>
            Document,

            /// <summary>
            /// Photo
            /// </summary>
            Photo,
        }

        /// <summary>
        /// The canonical scanned document MIME types
        ///  <para/>
        /// <see cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum ScanMimeType
        {
            /// <summary>
            /// Defaults to <see cref="ApplicationPdf"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// PDF file without text content
            /// </summary>
            ApplicationPdf,

            /// <summary>
            /// PDF file with text content
            /// </summary>
            ApplicationPdfSearchable,

            /// <summary>
            /// RTF file
            /// </summary>
            ApplicationRtf,

            /// <summary>
            /// BMP file
            /// </summary>
            ImageBmp,

            /// <summary>
            /// JPG file
            /// </summary>
            ImageJpg,

            /// <summary>
            /// PNG file
            /// </summary>
            ImagePng,

            /// <summary>
            /// TIFF file
            /// </summary>
            ImageTiff,

            /// <summary>
            /// Text file
            /// </summary>
            TextAnsi,

            /// <summary>
            /// Text file
            /// </summary>
            TextUnicode,

            /// <summary>
            /// Text file
            /// </summary>
            TextUtf8,
        }

        /// <summary>
        /// The canonical scan page sizes
        ///  <para/>
        /// <seealso cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum ScanPageSizeType
        {
            /// <summary>
            /// Defaults to <see cref="EntireArea"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// International metric standard
            /// </summary>
            A4,

            /// <summary>
            /// Scanner chooses page size
            /// </summary>
            Auto,

            /// <summary>
            /// Custom page size
            /// </summary>
            Custom,

            /// <summary>
            /// Scan full scan area
            /// </summary>
            EntireArea,

            /// <summary>
            /// Standard length
            /// </summary>
            ExtraLong,

            /// <summary>
            /// 8.5 x 14 inches
            /// </summary>
            Legal,

            /// <summary>
            /// 8.5 x 11 inches
            /// </summary>
            Letter,

            /// <summary>
            /// Standard length
            /// </summary>
            Long,

            /// <summary>
            /// Page size of 4x6 inches
            /// </summary>
            Size4x6,

            /// <summary>
            /// Page size of 5x7 inches
            /// </summary>
            Size5x7,

            /// <summary>
            /// Page size of 8x10 inches
            /// </summary>
            Size8x10,

            /// <summary>
            /// Snap to page size matching selection
            /// </summary>
            Snap,
        }

        /// <summary>
        /// The canonical scan resolutions
        ///  <para/>
        /// <seealso cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum ScanResolutionType
        {
            /// <summary>
            /// Defaults to <see cref="Dpi200"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// 75 dots per inch
            /// </summary>
            Dpi75,

            /// <summary>
            /// 100 dots per inch
            /// </summary>
            Dpi100,

            /// <summary>
            /// 200 dots per inch
            /// </summary>
            Dpi200,

            /// <summary>
            /// 240 dots per inch
            /// </summary>
            Dpi240,

            /// <summary>
            /// 300 dots per inch
            /// </summary>
            Dpi300,

            /// <summary>
            /// 400 dots per inch
            /// </summary>
            Dpi400,

            /// <summary>
            /// 500 dots per inch
            /// </summary>
            Dpi500,

            /// <summary>
            /// 600 dots per inch
            /// </summary>
            Dpi600,

            /// <summary>
            /// 1200 dots per inch
            /// </summary>
            Dpi1200,

            /// <summary>
            /// 2400 dots per inch
            /// </summary>
            Dpi2400,

            /// <summary>
            /// 4800 dots per inch
            /// </summary>
            Dpi4800,
        }

        /// <summary>
        /// The canonical scan shortcut types
        ///  <para/>
        /// <seealso cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum ScanShortcutType
        {
            /// <summary>
            /// Defaults to <see cref="User"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// An email jpeg shortcut
            /// </summary>
            EmailJpg,

            /// <summary>
            /// An email PDF shortcut
            /// </summary>
            EmailPdf,

            /// <summary>
            /// Every day scan
            /// </summary>
            EveryDayScan,

            /// <summary>
            /// A save jpeg shortcut
            /// </summary>
            SaveJpg,

            /// <summary>
            /// A save PDF shortcut
            /// </summary>
            SavePdf,

            /// <summary>
            /// A save text shortcut
            /// </summary>
            SaveText,

            /// <summary>
            /// A scan to cloud shortcut
            /// </summary>
            SendCloud,

            /// <summary>
            /// A user created shortcut
            /// </summary>
            User,
        }

        /// <summary>
        /// The canonical scan shortcut variance types
        ///  <para/>
        /// <seealso cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum ScanShortcutVarianceType
        {
            /// <summary>
            /// Defaults to <see cref="User"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// Modified version of a scan shortcut
            /// </summary>
            Modified,

            /// <summary>
            /// Modified version of a scan shortcut, for one off use
            /// </summary>
            ModifiedOneOff,

            /// <summary>
            /// Original form of a scan shortcut
            /// </summary>
            Original,

            /// <summary>
            /// Original version of a scan shortcut, for one off use
            /// </summary>
            OriginalOneOff,

            /// <summary>
            /// Created by printer user
            /// </summary>
            User,

            /// <summary>
            /// Created by printer user, for one off use
            /// </summary>
            UserOneOff,
        }

        /// <summary>
        /// The canonical scan source types
        ///  <para/>
        /// <seealso cref="PCL.Eventing.EventingConstants"/>
        /// </summary>
        public enum ScanSourceType
        {
            /// <summary>
            /// Defaults to <see cref="AdfSimplex"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// Automatic document feeder scanning both sides of a page, and single side of other pages
            /// </summary>
            AdfDuplexBook,

            /// <summary>
            /// Automatic document feeder scanning both sides of a page assuming pages are different sizes
            /// </summary>
            AdfDuplexTablet,

            /// <summary>
            /// Automatic document feeder scanning single side of the page
            /// </summary>
            AdfSimplex,

            /// <summary>
            /// Manual flatbed scanning
            /// </summary>
            Flatbed,
        }

        /// <summary>
        /// Handle to individual Task object for software installer calls
        /// </summary>
        public struct SoftwareInstallTaskHandle
        {
            /// <summary>
            /// This must hold an EventingTasks.SwInstallTask for SoftwareInstallCompletedAsync to
            /// accept the handle.
            /// </summary>
            internal EventingTasks.EventingTask InitiatedEventingTask;
        }

        /// <summary>
        /// Enumerates the installer technology types
        /// </summary>
        public enum SoftwareInstallType
        {
            /// <summary>
            /// Defaults to <see cref="Exe"/>.
            /// </summary>
            Unknown,

            /// <summary>
            /// EXE (InstallAnywhere) installer per Symphony
            /// </summary>
            Exe,

            /// <summary>
            /// MSI installer
            /// </summary>
            Msi,
        };

        /// <summary>
        /// The reason that something is being asked to happen.
        /// </summary>
        public enum WhyType
        {
            /// <summary>Unspecified reason.</summary>
            Unknown,

            /// <summary><seealso cref="Api.AddDeviceStartAsync"/>.</summary>
            AddDevice,

            /// <summary>Because a user has selected a set of software to be installed.</summary>
            AddSoftware,

            /// <summary><seealso cref="Api.ReconfigureDeviceStartAsync"/></summary>
            ReconfigureDevice,

            /// <summary>Because the user has allowed a IXVEVO-connected application to start.</summary>
            StartApp,

            /// <summary>Because the user has navigated to the device, either local or remote.</summary>
            ViewDevice,

            /// <summary>Because the user has received an alert notification about a device with an error condition.</summary>
            ViewDeviceError,

            /// <summary>Because the user has navigated to the device's supplies information.</summary>
            ViewDeviceSupplies,
        }

        //
        // Public (and internal) Api Methods
        //

        #region Exposes side effect async methods for overlay advertisement tracking.

        #region Methods: SoftwareInstallCompletedAsync

        /// <summary>
        /// Creates and posts AddSoftware completion tracking event on EventingTask initiated.
        /// </summary>
        /// <param name="taskHandle">Required. Non-null handle from a previous invocation of <see cref="SoftwareInstallInitiatedAsync(IDictionary{string, string}, string)"/>.</param>
        /// <param name="taskResult">Required. Value must be one of: "incomplete", "success", "cancel", "fail", "fail-insufficient-resources", "fail-validation". Defaults to "incomplete".</param>
        /// <param name="installerType">Required. The type of installer technology used to initiate the software installation. May be an enumerand of <see cref="SoftwareInstallType"/>; defaults to <see cref="SoftwareInstallType.Unknown"/>.</param>
        /// <param name="name">Required. The <see cref="DiscoveredDeviceInfo.SchemaNameAndVersion"/> conformant name of the installer, minus version attribute e.g. "av_installtype_hptoolbox_prsasetup". Defaults to "av_installtype_generic_unspecified".</param>
        /// <param name="version">Required. The <see cref="DiscoveredDeviceInfo.SchemaNameAndVersion"/> conformant version of the installer e.g. "1.2.3.456-relnotes". Defaults to "av_installtype_generic_unspecified".</param>
        public static async Task SoftwareInstallCompletedAsync(SoftwareInstallTaskHandle taskHandle, string taskResult,
                                                               SoftwareInstallType installerType, string name, string version)
        {
            // Every exception, including one thrown while logging or posting, is reported and
            // swallowed, so callers never see a failure from this method.
            try
            {
                // The trace scope is disposed when the block ends, so the method exit is logged on
                // both the success and failure paths.
                using (Log.TraceMethod(string.Format("taskHandle: {0}, taskResult: {1}, installerType: {2}, name: {3}, version: {4}",
                                                     taskHandle, SafeEnquote(taskResult), installerType, SafeEnquote(name), SafeEnquote(version))))
                {
                    //
                    // Validate args.
                    //

                    var validatedArgs = true;

                    // The handle is a struct, so a default or never-initiated handle carries a
                    // null task; the "as" cast also yields null when the task was started by a
                    // different kind of initiation, and both cases are reported as the same
                    // validation error instead of throwing.
                    var task = taskHandle.InitiatedEventingTask as EventingTasks.SwInstallTask;
                    // A null task does not stop the remaining checks, so every bad argument is
                    // reported in one pass rather than only the first.
                    if (task == null)
                        validatedArgs &= ReportValidationErr("null or invalid taskHandle arg");

                    // Each validation call reports its own failure and returns false; combining
                    // with &= keeps validatedArgs false once any check fails while still running
                    // all later checks.
                    validatedArgs &= ValidateRequiredArg(taskResult,
                                                         "taskResult", RegexTaskResult);

                    // Enum.IsDefined rejects integers cast to SoftwareInstallType that match no
                    // member, so ToInternal below only ever receives a named member.
                    if (!Enum.IsDefined(typeof(SoftwareInstallType), installerType))
                        validatedArgs &= ReportValidationErr(
                                          string.Format("invalid installerType arg: {0}", installerType));

                    // The name and version checks are both required, so null or empty values fail
                    // here rather than being posted.
                    validatedArgs &= ValidateRequiredArg(name,
                                                         "name", RegexInstallerName);
                    validatedArgs &= ValidateRequiredArg(version,
                                                         "version", RegexInstallerVersion);

                    // The completion event is posted only when every check passed; on any failure
                    // nothing is sent, but the handle is still cleared below.
                    if (validatedArgs)
                    {
                        // Assertion: Safe to cast non-null 'taskHandle.EventTask' after previous checks.

                        var details = new EventingTasks.SwInstallTaskDetails(ToInternal(installerType), name, version);
                        // The completion event is built from the same task object that produced
                        // the initiated event, which ties the two events together.
                        var completedEvent = task.Completed(taskResult, details);

                        // Awaiting the post means an exception thrown by the tracker is caught by
                        // the outer handler rather than lost on an unobserved task.
                        await AutoTracker.Instance.PostEventAsync(completedEvent, null, null);

                        // Rely on garbage collection to dispose 'details' object once it falls out of scope.
                    }

                    // This clears only the local copy of the struct, because the handle is passed
                    // by value; the caller's handle still refers to the task.
                    taskHandle.InitiatedEventingTask = null; // all done with task.
                    task = null;
                } // parameter logging
            }
            catch (Exception e)
            {
                // Reporting instead of rethrowing keeps tracking failures from interrupting the
                // calling app's own workflow.
                ReportException(e);
            }
        }

        #endregion // Methods: SoftwareInstallCompletedAsync

        #region Methods: SoftwareInstallInitiatedAsync

        /// <summary>
        /// Creates and posts software install initiation tracking event for overlay advertisement workflow.
        /// </summary>
        /// <param name="localContext">Optional. Null or Empty Dictionary. A current global context dictionary (URLs etc.) local to the control advertisement.</param>
        /// <param name="globalContext">Optional. Null, Empty, or <see cref="EventingConstants.ValueContextGlobalOptional"/>. App's underlying overlay ad web content code.</param>
        public async Task<SoftwareInstallTaskHandle> SoftwareInstallInitiatedAsync(IDictionary<string, string> localContext, string globalContext)
        {
            // A default handle is the failure result: validation failure or an exception returns a
            // handle whose task is null, and passing that handle to the completion method is then
            // reported as invalid.
            var handle = default(SoftwareInstallTaskHandle);

            // Like the completion method, this swallows all exceptions, so callers must tell
            // success apart by the handle rather than by catching.
            try
            {
                // SafeSize is used to log the dictionary, so its contents are not written to the
                // trace.
                using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}", SafeSize(localContext), SafeEnquote(globalContext))))
                {
                    //
                    // Validate args.
                    //

                    var validatedArgs = true;

                    // The global context is optional, so null or empty values pass; only a
                    // non-empty value is checked against the pattern.
                    validatedArgs &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
                    // The local context is not validated here and is handed straight to
                    // CreateContext.
                    if (validatedArgs)
                    {
                        // The context is captured once, when the task is created, and the task
                        // holds it for the later completion event.
                        var context = CreateContext(localContext, globalContext);

                        // The task is a SwInstallTask, which is the exact type the completion
                        // method's cast requires.
                        var task = new EventingTasks.SwInstallTask(context);

                        // The initiated event comes from the same task object that the handle will
                        // hold.
                        var initiatedEvent = task.Initiated();

                        // The handle is filled in only after the post completes, so if posting
                        // throws, the caller gets the default, null-task handle.
                        await AutoTracker.Instance.PostEventAsync(initiatedEvent, null, null);

                        // return the non-null handle assuming valid params.
                        handle.InitiatedEventingTask = task;

                        // Clearing the locals has no effect on the returned handle, which already
                        // holds its own reference to the task.
                        task = null;
                        initiatedEvent = null;
                    }
                }
            }
            catch (Exception e)
            {
                ReportException(e);
            }

            // The handle is returned whether or not an event was posted; a null task inside it
            // signals that nothing was recorded.
            return handle;
        }

        #endregion // Methods: SoftwareInstallInitiatedAsync

        #endregion // Exposes side effect async methods for overlay advertisement tracking.
    } // class Api
}


namespace IXVEVO.TaldeviaManaged.Extra.Collection
{
    /// <summary>
    /// A collection of values to log <see cref="DiscoveredDeviceInfo.SchemaNameAndVersion"/>-conformant data on a discovered device.
    /// </summary>
    public class DiscoveredDeviceInfo
    {
        /// <summary>
        /// There is one logger per type, shared across all instances.
        /// </summary>
        private static readonly LogHelper Log = new LogHelper(typeof(DiscoveredDeviceInfo).FullName);

        //
        // Enums
        //

        /// <summary>
        /// Named constants for 'connection_type' element of event 'sys_printer_discovery_state' in <see cref="SchemaNameAndVersion"/>.
        /// </summary>
        public enum SysPrinterDiscoveryConnectionType
        {
            /// <summary>
            /// Defaults to "unknown".
            /// </summary>
            Unknown,

            /// <summary>
            /// Bluetooth Printer
            /// </summary>
            Bluetooth,

            /// <summary>
            /// Wired printer
            /// </summary>
            Network,

            /// <summary>
            /// USB attached printer
            /// </summary>
            Usb,
        };

        /// <summary>
        /// Named constants for 'discovery_method' element of event 'sys_printer_discovery_state' in <see cref="SchemaNameAndVersion"/>.
        /// </summary>
        public enum SysPrinterDiscoveryDiscoveryMethod
        {
            /// <summary>
            /// Defaults to "unknown".
            /// </summary>
            Unknown,

            /// <summary>
            /// JetAdvantage Workspace Client BLE
            /// </summary>
            Awc,

            /// <summary>
            /// Wired printer
            /// </summary>
            Bonjour,

            /// <summary>
            /// Web Service for Devices device
            /// </summary>
            Wsd,
        };

        //
        // Constants
        //
        public const string SchemaNameAndVersion = "sys_printer_discoverylist/1.1.0";

        //
        // Properties
        //

        /// <summary>
        /// Gets the (required) biid of the discovered device. For example, "EEySCnNDY3K06G1".
        /// </summary>
        public string Biid
        {
            // This throws KeyNotFoundException if "dev_biid" was removed from Properties, because
            // Properties is a mutable dictionary.
            get { return Properties["dev_biid"]; }
        }

        /// <summary>
        /// Gets a dictionary filled with the currently set properties.
        /// </summary>
        public IDictionary<string, string> Properties { get; private set; }

        //
        // Constructors
        //

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveredDeviceInfo"/> class.
        /// </summary>
        /// <param name="devBiid">dev_biid. Unique IR assigned device identifier.</param>
        /// <param name="modelName">sys_printer_discovery_modelname. The peripheral's marketing name</param>
        /// <param name="manufacturer">sys_printer_discovery_manufacturer. The peripheral manufacturer</param>
        /// <param name="connectionType">sys_printer_discovery_connectiontype. The connection method to establish communication with the device.</param>
        /// <param name="discoveryMethod">sys_printer_discovery_discoverymethod. The discovery method used to find the peripheral.</param>
        // ReSharper disable RedundantTypeArgumentsOfMethod
        public DiscoveredDeviceInfo(string devBiid = "unknown",
                                    string modelName = "unknown",
                                    string manufacturer = "unknown",
                                    SysPrinterDiscoveryConnectionType connectionType = SysPrinterDiscoveryConnectionType.Unknown,
                                    SysPrinterDiscoveryDiscoveryMethod discoveryMethod = SysPrinterDiscoveryDiscoveryMethod.Unknown)
        {
            // The debug scope brackets construction only, so it logs when the instance is created.
            using (Log.DebugMethod())
            {
                // The keys are fixed schema element names. Each argument is stored as passed, so a
                // null model name, for example, ends up as a null value rather than "unknown". The
                // defaults apply only when an argument is omitted.
                Properties = new Dictionary<string, string>
                {
                    {"schema", SchemaNameAndVersion},
                    {"dev_biid", devBiid},
                    {"sys_printer_discovery_modelname", modelName},
                    {"sys_printer_discovery_manufacturer", manufacturer},
                    {"sys_printer_discovery_connectiontype", connectionType.ToSchemaString()},
                    {"sys_printer_discovery_discoverymethod", discoveryMethod.ToSchemaString()},
                };
            }
        }
        // ReSharper restore RedundantTypeArgumentsOfMethod
    }

    //
    // Private extensions
    //

    static class DiscoveredDeviceInfoExtensions
    {
        //
        // public methods
        //

        /// <summary>
        /// Transforms a <see cref="DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType"/> enumerand to its valid <see cref="DiscoveredDeviceInfo.SchemaNameAndVersion"/> string equivalent.
        /// </summary>
        /// <param name="value">any member of <see cref="DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType"/></param>
        /// <returns>a valid <see cref="DiscoveredDeviceInfo.SchemaNameAndVersion"/> value</returns>
        public static String ToSchemaString(this DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType value)
        {
            // This assertion runs only in debug builds; in release builds an undefined value
            // reaches the default branch and throws there.
            Debug.Assert(Enum.IsDefined(typeof(DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType), value),
                          "'value' parameter is not a defined SysPrinterDiscoveryConnectionType enumerand");

            // The returned strings are lowercase schema tokens; Enum.ToString would give "Usb"
            // rather than "usb".
            switch (value)
            {
                // Unknown maps to "unknown", which matches the constructor's string defaults.
                case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Unknown:
                    return "unknown";

                case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Bluetooth:
                    return "bluetooth";

                case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network:
                    return "network";

                case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Usb:
                    return "usb";

                // A new enum member without a matching case throws here, so every member added
                // must also get a case.
                default:
                    // The exception is thrown inside the DiscoveredDeviceInfo constructor's
                    // logging scope and propagates to whoever creates the object.
                    throw new ArgumentOutOfRangeException("value", string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Transforms a <see cref="DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod"/> enumerand to its valid <see cref="DiscoveredDeviceInfo.SchemaNameAndVersion"/> string equivalent.
        /// </summary>
        /// <param name="value">any member of <see cref="DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod"/></param>
        /// <returns>a valid <see cref="DiscoveredDeviceInfo.SchemaNameAndVersion"/> value</returns>
        public static String ToSchemaString(this DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod value)
        {
            // The same rule applies here: the assertion is debug-only and the switch default is
            // the release-build guard.
            Debug.Assert(Enum.IsDefined(typeof(DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod), value),
                          "'value' parameter is not a defined SysPrinterDiscoveryDiscoveryMethod enumerand");

            // Each discovery method is mapped to its fixed lowercase schema token.
            switch (value)
            {
                case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Unknown:
                    return "unknown";

                case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Awc:
                    return "awc";

                case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour:
                    return "bonjour";

                case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Wsd:
                    return "wsd";

                // Any unlisted member, for example a value cast from an integer, throws instead of
                // writing an unknown token into the schema.
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }
}
