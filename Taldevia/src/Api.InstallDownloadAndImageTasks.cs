/*
 * Reports the start and end of client tasks (image acquisition, software installs, file
 * downloads) as events posted to AutoTracker, and declares the public enums and handle structs
 * that callers use. Each Initiated method checks the optional globalContext, builds a context,
 * creates an eventing task, posts that task's initiated event and returns a handle that carries
 * the task. The matching Completed method takes the handle back and checks that it carries the
 * right task type and that the other arguments pass their checks. Only then does it post the same
 * task's completed event. Every method runs inside a trace scope and catches all exceptions, so a
 * caller never sees a throw from reporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Taldevia.PCL.Tracking;
using RestApiMessage = Taldevia.PCL.Core.RestApi.Message;

namespace Taldevia
{
    public partial class Api
    {
        /// <summary>
        /// Members take the implicit values 0 upward in declared order, so Unknown is 0 and is the
        /// default of an unset field of this type. Inserting a member in the middle renumbers every
        /// member after it.
        /// </summary>
        public enum ConnectionMethodType
        {
            /// <summary>
            /// for backwards compat only; use at your own peril.
            /// </summary>
            Unknown,

            /// <summary>
            /// already attached to an IP (v4 or v6) network.
            /// </summary>
            AlreadyOnNetwork,

            AutoWirelessConnect,

            /// <summary>
            /// for when you can get someone to attach device to a network with an Ethernet cable.
            /// </summary>
            Ethernet,

            FrontPanelSetupOfWireless,

            Later,

            PressWirelessButton,

            /// <summary>
            /// USB connection, but not USB-plus-wifi connect adapter.
            /// </summary>
            Usb,

            UsbPlusWifi,

            UsbSetupOfWireless,

            UsbToWifi,

            WifiDirect,
        };

        /// <summary>
        /// Type of scenario that led up to device connect operation
        /// </summary>
        public enum ConnectionScenarioType
        {
            /// <summary>
            /// for backwards compat only; use at your own peril.
            /// </summary>
            Unknown,

            /// <summary>
            /// more conservative than Connect
            /// </summary>
            Add,

            /// <summary>
            /// more liberal than Add
            /// </summary>
            Connect,

            /// <summary>
            /// convert from one interface to another
            /// </summary>
            Convert,

            /// <summary>
            /// changing a setting on the device
            /// </summary>
            Reconfigure,
        };

        /// <summary>
        /// The field is internal, so code outside this assembly can hold and pass this handle but
        /// cannot set or read its task. default(DeviceConnectTaskHandle) carries a null task.
        /// </summary>
        public struct DeviceConnectTaskHandle
        {
            internal Taldevia.PCL.Eventing.EventingTasks.EventingTask InitiatedEventingTask;
        }

        /// <summary>
        /// Same shape as DeviceConnectTaskHandle: the task is internal, and a default value holds
        /// null.
        /// </summary>
        public struct DeviceConfigTaskHandle
        {
            internal Taldevia.PCL.Eventing.EventingTasks.EventingTask InitiatedEventingTask;
        }

        /// <summary>
        /// An installer happened to discover that installation on a client is needed.  
        /// When the install starts, whoever is going to do the install has to create one of these.
        /// </summary>
        /// <param name="localContext">Local invocation parameters.  Caller must not pass restricted keywords.  Null is OK.</param>
        /// <param name="globalContext">Semicolon-delimited list of key=value invocation parameters.  Caller must not pass restricted keywords.  Null is OK.</param>
        /// <returns></returns>
        public static async Task<SoftwareInstallTaskHandle> SoftwareInstallInitiatedAsync(
            IDictionary<string, string> localContext,
            string globalContext
        )
        {
            using (var method = Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}", SafeSize(localContext), SafeEnquote(globalContext)), "SoftwareInstallInitiatedAsync"))
            {
                var handle = new SoftwareInstallTaskHandle();
                try
                {
                    if (ValidateOptionalArg(globalContext, "globalContext", Api.RegexGlobalContext, "SoftwareInstallInitiatedAsync"))
                    {
                        var context = CreateContext(localContext, globalContext);
                        // The steps match ScanAcquireInitiatedAsync, but this creates an
                        // SwInstallTask, which is the type SoftwareInstallCompletedAsync later
                        // requires in the handle.
                        var t = new Taldevia.PCL.Eventing.EventingTasks.SwInstallTask(context);
                        var initiatedEvent = t.Initiated();
                        await AutoTracker.Instance.PostEventAsync(initiatedEvent).ConfigureAwait(false);
                        handle.InitiatedEventingTask = t;
                    }
                }
                catch (Exception e)
                {
                    ReportException(e, "SoftwareInstallInitiatedAsync");
                }
                return handle;
            }
        }

        /// <summary>
        /// Posts the completed event for a software install that SoftwareInstallInitiatedAsync
        /// started. Every argument is checked first, and nothing is posted if any check fails.
        /// </summary>
        public static async Task SoftwareInstallCompletedAsync(
            SoftwareInstallTaskHandle taskHandle,
            string taskResult,
            SoftwareInstallType installerType,
            string name,
            string version
        )
        {
            using (var method = Log.TraceMethod(string.Format("taskHandle: {0}, taskResult: {1}, installerType: {2}, name: {3}, version: {4}",
                    taskHandle, SafeEnquote(taskResult), installerType, SafeEnquote(name), SafeEnquote(version)), "SoftwareInstallCompletedAsync"))
            {
                try
                {
                    // Every check below runs even after an earlier one has failed, because each
                    // result is folded into valid with &= rather than returning early. One call
                    // therefore reports all of its bad arguments.
                    var valid = true;
                    // The as cast yields null both for a default or empty handle and for a handle
                    // whose task is not an SwInstallTask, so the single null check covers both
                    // cases.
                    var t = taskHandle.InitiatedEventingTask as Taldevia.PCL.Eventing.EventingTasks.SwInstallTask;
                    if (t == null)
                    {
                        valid &= ReportValidationErr("null or invalid taskHandle arg", "SoftwareInstallCompletedAsync");
                    }
                    // taskResult, name and version each go through ValidateRequiredArg against
                    // their own pattern.
                    valid &= ValidateRequiredArg(taskResult, "taskResult", Api.RegexTaskResult, "SoftwareInstallCompletedAsync");
                    // Enum.IsDefined rejects values cast from integers that match no declared
                    // member, such as (SoftwareInstallType)99, so ToInternal only ever receives
                    // declared members.
                    if (!Enum.IsDefined(typeof(SoftwareInstallType), installerType))
                    {
                        valid &= ReportValidationErr("invalid installerType arg: " + installerType, "SoftwareInstallCompletedAsync");
                    }
                    valid &= ValidateRequiredArg(name, "name", Api.RegexInstallerName, "SoftwareInstallCompletedAsync");
                    valid &= ValidateRequiredArg(version, "version", Api.RegexInstallerVersion, "SoftwareInstallCompletedAsync");
                    // Returning here skips the post; each failure was already reported by the
                    // calls above.
                    if (!valid)
                    {
                        return;
                    }
                    // ToInternal converts the public installerType into the form that
                    // SwInstallTaskDetails takes.
                    var taskDetails = new PCL.Eventing.EventingTasks.SwInstallTaskDetails(ToInternal(installerType), name, version);
                    // The completed event comes from the same task object that produced the
                    // initiated event when the install started.
                    var completedEvent = t.Completed(taskResult, taskDetails);
                    await AutoTracker.Instance.PostEventAsync(completedEvent).ConfigureAwait(false);
                    taskHandle.InitiatedEventingTask = null;
                }
                catch (Exception e)
                {
                    ReportException(e, "SoftwareInstallCompletedAsync");
                }
            }
        }

        /// <summary>
        /// an installer or plugin downloaded a resource from somewhere on the internet.  When
        /// the download starts, whoever is going to do the download needs to create one of these.
        /// </summary>
        /// <param name="localContext">Local invocation parameters.  Caller must not pass restricted keywords.  Null is OK.</param>
        /// <param name="globalContext">Semicolon-delimited list of key=value invocation parameters.  Caller must not pass restricted keywords.  Null is OK.</param>
        /// <returns></returns>
        public static async Task<FileDownloadTaskHandle> FileDownloadInitiatedAsync(
            IDictionary<string, string> localContext,
            string globalContext
        )
        {
            using (var method = Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}", SafeSize(localContext), SafeEnquote(globalContext)), "FileDownloadInitiatedAsync"))
            {
                var handle = new FileDownloadTaskHandle();
                try
                {
                    if (ValidateOptionalArg(globalContext, "globalContext", Api.RegexGlobalContext, "FileDownloadInitiatedAsync"))
                    {
                        var context = CreateContext(localContext, globalContext);
                        // The handle carries a FileDownloadTask, which is the type
                        // FileDownloadCompletedAsync casts for.
                        var t = new Taldevia.PCL.Eventing.EventingTasks.FileDownloadTask(context);
                        var initiatedEvent = t.Initiated();
                        await AutoTracker.Instance.PostEventAsync(initiatedEvent).ConfigureAwait(false); // send event
                        handle.InitiatedEventingTask = t;
                    }
                }
                catch (Exception e)
                {
                    ReportException(e, "FileDownloadInitiatedAsync");
                }
                return handle;
            }
        }

        /// <summary>
        /// a client app has finished downloading a file from the internet and uses this method to report
        /// the completed download.
        /// </summary>
        /// <param name="taskHandle">Return value from InitiatedAsync.</param>
        /// <param name="taskResult">one of Api::TaskResult.</param>
        /// <param name="downloadName">The value from the FileDownload::filename field or "" if not known.</param>
        /// <param name="downloadUrl">The value from the FileDownload::url field.</param>
        /// <param name="downloadSize">The value from the FileDownload::length field or 0 if not known.</param>
        /// <returns></returns>
        public static async Task FileDownloadCompletedAsync(
            FileDownloadTaskHandle taskHandle,
            string taskResult,
            string downloadName,
            string downloadUrl,
            double downloadSize
        )
        {
            // downloadSize is turned into a string before SafeEnquote, so it is logged in the same
            // quoted form as the string arguments.
            using (var method = Log.TraceMethod(string.Format("taskHandle: {0}, taskResult: {1}, downloadName: {2}, downloadUrl: {3}, downloadSize: {4}",
                    taskHandle, SafeEnquote(taskResult), SafeEnquote(downloadName), SafeEnquote(downloadUrl), SafeEnquote(downloadSize.ToString())), "FileDownloadCompletedAsync"))
            {
                try
                {
                    var valid = true;
                    // A handle from a different Initiated method, or a default one, casts to null
                    // here and fails validation.
                    var t = taskHandle.InitiatedEventingTask as Taldevia.PCL.Eventing.EventingTasks.FileDownloadTask;
                    if (t == null)
                    {
                        valid &= ReportValidationErr("null or invalid taskHandle arg", "FileDownloadCompletedAsync");
                    }
                    valid &= ValidateRequiredArg(taskResult, "taskResult", Api.RegexTaskResult, "FileDownloadCompletedAsync");
                    // downloadName is only null-checked, so an empty string is accepted for an
                    // unknown name; downloadUrl, in contrast, must match RegexFileDownloadUrl.
                    if (downloadName == null)
                    {
                        valid &= ReportValidationErr("Download file name must not be null", "FileDownloadCompletedAsync");
                    }
                    valid &= ValidateRequiredArg(downloadUrl, "downloadUrl", Api.RegexFileDownloadUrl, "FileDownloadCompletedAsync");
                    if (!valid)
                    {
                        return;
                    }
                    // downloadSize reaches the details without a check, so 0 for an unknown
                    // length, or any other double, is passed on as given.
                    var taskDetails = new PCL.Eventing.EventingTasks.FileDownloadTaskDetails(downloadName, downloadUrl, downloadSize);
                    var completedEvent = t.Completed(taskResult, taskDetails); // create event
                    await AutoTracker.Instance.PostEventAsync(completedEvent).ConfigureAwait(false); // send event
                    taskHandle.InitiatedEventingTask = null;
                }
                catch (Exception e)
                {
                    ReportException(e, "FileDownloadCompletedAsync");
                }
            }
        }

        /// <summary>
        /// a printer/scanner/other accessory uses this to tell the control flow that
        /// it's done acquiring data.
        /// </summary>
        /// <param name="taskHandle">Return value from InitiatedAsync.</param>
        /// <param name="itemType">one of Api.ImageItemType</param>
        /// <param name="megapixels">The size of the acquired image, or 0 if size cannot be easily calculated.</param>
        /// <param name="source">one of Api.ImageSource</param>
        /// <param name="mimeType">one of Api.ImageMimeType</param>
        /// <param name="numPages">the number of pages available or 0 if unknown quantity </param>
        /// <param name="taskResult">one of Api::TaskResult</param>
        /// <returns></returns>
        public static async Task ImageAcquireCompletedAsync(
            ImageAcquireTaskHandle taskHandle,
            ImageItemType itemType,
            float megapixels,
            ImageSource source,
            ImageMimeType mimeType,
            int numPages,
            string taskResult
        )
        {
            using (var method = Log.TraceMethod(string.Format("taskHandle: {0}, itemType: {1}, megapixels: {2}, source: {3}, mimeType: {4}, numPages: {5}, ",
                taskHandle, itemType, megapixels, source, mimeType, numPages), "ImageAcquireCompletedAsync"))
            {
                try
                {
                    // As in the other Completed methods, every check runs, and the event is posted
                    // only when all of them passed.
                    var valid = true;
                    var t = taskHandle.InitiatedEventingTask as Taldevia.PCL.Eventing.EventingTasks.ImageAcquireTask;
                    if (t == null)
                    {
                        valid &= ReportValidationErr("null or invalid taskHandle arg", "ImageAcquireCompletedAsync");
                    }
                    valid &= ValidateRequiredArg(taskResult, nameof(taskResult), RegexTaskResult, "ImageAcquireCompletedAsync");
                    // itemType and mimeType must be declared members of their enums; an integer
                    // cast to either type that matches no member fails here.
                    if (!Enum.IsDefined(typeof(ImageItemType), itemType))
                    {
                        valid &= ReportValidationErr("invalid itemType arg: " + itemType, "ImageAcquireCompletedAsync");
                    }
                    if (!Enum.IsDefined(typeof(ImageMimeType), mimeType))
                    {
                        valid &= ReportValidationErr("invalid mimeType arg: " + mimeType, "ImageAcquireCompletedAsync");
                    }
                    // Zero pages passes, standing for an unknown count; only a negative count such
                    // as -1 fails.
                    if (numPages < 0)
                    {
                        valid &= ReportValidationErr("invalid pages arg: " + numPages, "ImageAcquireCompletedAsync");
                    }
                    if (!valid)
                    {
                        return;
                    }

                    // ToInternal maps each public enum to its internal form before the details
                    // object is built.
                    var attributes = new PCL.Eventing.EventingTasks.ImageAcquireTaskDetails(ToInternal(itemType), megapixels, ToInternal(source), ToInternal(mimeType), numPages);
                    var completedEvent = t.Completed(taskResult, attributes); // create event
                    await AutoTracker.Instance.PostEventAsync(completedEvent).ConfigureAwait(false); // send event
                    taskHandle.InitiatedEventingTask = null;
                }
                catch (Exception e)
                {
                    ReportException(e, "ImageAcquireCompletedAsync");
                }
            }
        }

        /// <summary>
        /// a printer/scanner/other accessory uses this before it potentially takes a long time to acquire an image.
        /// </summary>
        /// <param name="localContext">Local invocation parameters.  Caller must not pass restricted keywords.  Null is OK.</param>
        /// <param name="globalContext">Semicolon-delimited list of key=value invocation parameters.  Caller must not pass restricted keywords.  Null is OK.</param>
        /// <returns></returns>
        public static async Task<ImageAcquireTaskHandle> ImageAcquireInitiatedAsync(
            IDictionary<string, string> localContext,
            string globalContext
        )
        {
            using (var method = Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}", SafeSize(localContext), SafeEnquote(globalContext)), "ImageAcquireInitiatedAsync"))
            {
                var handle = new ImageAcquireTaskHandle();
                try
                {
                    if (ValidateOptionalArg(globalContext, "globalContext", Api.RegexGlobalContext, "ImageAcquireInitiatedAsync"))
                    {
                        var context = CreateContext(localContext, globalContext);
                        // The ImageAcquireTask stored in the handle is the type
                        // ImageAcquireCompletedAsync requires when the handle comes back.
                        var t = new Taldevia.PCL.Eventing.EventingTasks.ImageAcquireTask(context);
                        var initiatedEvent = t.Initiated();
                        await AutoTracker.Instance.PostEventAsync(initiatedEvent).ConfigureAwait(false);
                        handle.InitiatedEventingTask = t;
                    }
                }
                catch (Exception e)
                {
                    ReportException(e, "ImageAcquireInitiatedAsync");
                }
                return handle;
            }
        }

        /// <summary>
        /// Unknown is the first member, so it has value 0 and is the default; the other members
        /// follow in declared order.
        /// </summary>
        public enum AdType
        {
            /// <summary>
            /// for backwards compat only; use at your own peril.
            /// </summary>
            Unknown,

            /// <summary>
            /// rectangular or square ad that fits next to a print tile
            /// </summary>
            Banner,

            /// <summary>
            /// For when the entire UI is completely forfeit to an outside website creator
            /// </summary>
            Hyperlink,

            /// <summary>
            /// typically a logo ad that is clickable or not that is intended to fit in a tile in the print screen
            /// </summary>
            Tile,

            /// <summary>
            /// For printing on a device, web content is converted to a bitmap for display and printing
            /// </summary>
            VirtualAlert,
        }

        /// <summary>
        /// Unknown, as the first member, has value 0 and is what an unset field of this type holds.
        /// </summary>
        public enum ConfigurationSettingType
        {
            Unknown,
            PbutConsentEnable, // the user may have changed the status of PBUT permission consent.
            WebServicesRegistration // the user has registered the printer with cloud print services by some means.
        }

        /// <summary>
        /// Unknown is 0 and the default, and each later member's value depends on its position in
        /// this list.
        /// </summary>
        public enum FileDestinationType
        {
            Unknown,
            // save to Box
            CloudBox,
            // save to DropBox.com using AuthToken
            CloudDropBox,
            // save to drive.google.com using AuthToken
            CloudGoogleDrive,
            CloudOneDrive,
            // save as MAPI email and launch Windows mail.  this is for Win32 Ev apps
            EmailMapi,
            // save as smtp email and launch Windows mail. this is for Win32 Ev apps
            EmailSmtp,
            Folder // The file has been saved to a local file folder
        };
    }
}
