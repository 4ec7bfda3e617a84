using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL.Core.Anonymization;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Tracking;

// ReSharper disable All

namespace Taldevia
{

    public partial class Api
    {

        private static readonly LogHelper Log = new LogHelper(typeof(Api).FullName);

        /// <summary>
        /// Accepts a string that neither starts nor ends with a space or control character; inner
        /// spaces are allowed, but C0 and C1 control characters are refused everywhere. ECMAScript
        /// mode makes the character classes byte-range based, so "My App" matches and " My App"
        /// does not.
        /// </summary>
        private static readonly Regex RegexAppName = new Regex("^[^\\x00-\\x20\\x80-\\x9f]+([^\\x00-\\x1f\\x80-\\x9f]+[^\\x00-\\x20\\x80-\\x9f])*$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        /// <summary>
        /// Only the literal "unknown" or exactly 64 lowercase hex characters pass. There is no
        /// IgnoreCase, so uppercase hex is refused.
        /// </summary>
        private static readonly Regex RegexBiid = new Regex("^(unknown|[a-f0-9]{64})$", RegexOptions.ECMAScript);

        /// <summary>
        /// Same shape as RegexAppName, but the whole body is optional, so an empty string matches
        /// here.
        /// </summary>
        private static readonly Regex RegexCampaignName = new Regex("^([^\\x00-\\x20\\x80-\\x9f]+([^\\x00-\\x1f\\x80-\\x9f]+[^\\x00-\\x20\\x80-\\x9f])*)?$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        private static readonly Regex RegexCampaignProductName = new Regex("^([^\\x00-\\x20\\x80-\\x9f]+([^\\x00-\\x1f\\x80-\\x9f]+[^\\x00-\\x20\\x80-\\x9f])*)?$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        private static readonly Regex RegexCampaignVariant = new Regex("^([^\\x00-\\x20\\x80-\\x9f]+([^\\x00-\\x1f\\x80-\\x9f]+[^\\x00-\\x20\\x80-\\x9f])*)?$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        private static readonly Regex RegexCodeName = new Regex("^[a-z]+$", RegexOptions.ECMAScript);

        /// <summary>
        /// Must start and end with a letter or digit; hyphens and word characters may appear only
        /// inside. For example "btn-ok_1" matches and "-ok" does not.
        /// </summary>
        private static readonly Regex RegexControlName = new Regex("^[a-z0-9]([-\\w]*[a-z0-9])?$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        /// <summary>
        /// Between 1 and 128 characters with no C0 or C1 control characters. Spaces are allowed
        /// anywhere, including at the ends.
        /// </summary>
        private static readonly Regex RegexGlobalContext = new Regex("^[^\\x00-\\x1f\\x80-\\x9f]{1,128}$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        /// <summary>
        /// Optional as a whole, so an empty flow matches. When present, it has no hyphens and must
        /// not begin or end with an underscore.
        /// </summary>
        private static readonly Regex RegexFlow = new Regex("^([a-z0-9](\\w*[a-z0-9])?)?$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        private static readonly Regex RegexFormName = new Regex("^[a-z]+(_[a-z]+)?$", RegexOptions.ECMAScript);

        /// <summary>
        /// Refuses control characters, DEL and the characters Windows forbids in file names, so a
        /// path with '/' or '\' never matches. The same pattern also checks download names.
        /// </summary>
        private static readonly Regex RegexInstallerName = new Regex("^[^\\x00-\\x1f\"*/:<>?\\\\|\\x7f-\\x9f]+$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        private static readonly Regex RegexInstallerVersion = new Regex("^[0-9]+\\.[0-9]+\\.[0-9]+(\\.[0-9]+)?$", RegexOptions.ECMAScript);

        /// <summary>
        /// Backslash-separated segments with optional leading and trailing backslashes. Forward
        /// slashes and drive colons are refused, so only relative Windows-style subpaths match.
        /// </summary>
        private static readonly Regex RegexLocalSettingsSubpath = new Regex("^(\\\\?[^\\x00-\\x1f\"*/:<>?\\\\|\\x7f-\\x9f]+(\\\\[^\\x00-\\x1f\"*/:<>?\\\\|\\x7f-\\x9f]+)*\\\\?)$", RegexOptions.ECMAScript);

        /// <summary>
        /// Groups joined by single underscores; "a_b_c" passes, "a__b" and "_a" do not.
        /// </summary>
        private static readonly Regex RegexMode = new Regex("^([a-z0-9]+)((_[a-z0-9]+)?)*$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        private static readonly Regex RegexOrgName = new Regex("^[a-z]+$", RegexOptions.ECMAScript);

        private static readonly Regex RegexPaperSize = new Regex("^[^\\x00-\\x20\\x80-\\x9f]+([^\\x00-\\x1f\\x80-\\x9f]+[^\\x00-\\x20\\x80-\\x9f])*$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        private static readonly Regex RegexReportName = new Regex("^[a-z]+(_[a-z]+)?$", RegexOptions.ECMAScript);

        private static readonly Regex RegexScreenName = new Regex("^[a-z0-9](\\w*[a-z0-9])?$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        /// <summary>
        /// Slash-separated segments, each starting with a letter or digit. The whole is optional,
        /// so an empty path matches, while a leading or trailing '/' does not.
        /// </summary>
        private static readonly Regex RegexScreenPath = new Regex("^([a-z0-9]\\w*(/[a-z0-9]\\w*)*)?$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        /// <summary>
        /// Accepted results are "success", "unknown", "error", "error_&lt;digits&gt;" or
        /// "error_&lt;identifier&gt;". For example "error_404" and "error_Timeout" pass, "error_"
        /// and "Success" do not.
        /// </summary>
        private static readonly Regex RegexTaskResult = new Regex("^(success|unknown|error(_(\\d+|[a-zA-Z][a-zA-Z0-9]*))?)$", RegexOptions.ECMAScript);

        /// <summary>
        /// The query string is refused because '?' is excluded after the host, so URLs carrying
        /// parameters never match.
        /// </summary>
        private static readonly Regex RegexUrlNoQuery = new Regex("^(file|https?)://[^/]+(/[^\\s?]*)?$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        /// <summary>
        /// Unlike RegexUrlNoQuery, ftp is allowed and the scheme is optional, so "://host/x"
        /// matches; file URLs do not.
        /// </summary>
        private static readonly Regex RegexFileDownloadUrl = new Regex("^(ftp|https|http)?://[^/]+(/[^\\s?]*)?$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        private static readonly Regex RegexVersion1Dot = new Regex("^\\d+\\.\\d+$", RegexOptions.ECMAScript | RegexOptions.IgnoreCase);

        // -----------------------------------------------------------------------------------------------------

        public async Task FlushAsync(int timeoutMsec)
        {
            try
            {
                using (Log.TraceMethod(string.Format("timeoutMsec: {0}", timeoutMsec)))
                {
                    // A negative timeout is reported and replaced with 10000 ms rather than passed
                    // on, so the flush still runs with a bounded wait.
                    if (timeoutMsec < 0)
                    {
                        ReportValidationErr(string.Format("invalid timeoutMsec arg: {0}", timeoutMsec));
                        timeoutMsec = 10000;
                    }
                    await AutoTracker.Instance.FlushAsync(timeoutMsec, CancellationToken.None);
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task<bool> GetUserOptInAsync()
        {
            // Stays false when the lookup throws, so a failure reads as "not opted in".
            bool result = false;

            try
            {
                using (Log.TraceMethod(null))
                {
                    result = await AutoTracker.Instance.GetUserOptInAsync();
                    Log.Trace(string.Format("...returns: {0}", result));
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return result;
        }

        public async Task SetUserOptInAsync(bool userHasOptedIn)
        {
            try
            {
                using (Log.TraceMethod(string.Format("userHasOptedIn: {0}", userHasOptedIn)))
                {
                    await AutoTracker.Instance.SetUserOptInAsync(userHasOptedIn);
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task ShutdownAsync(int timeoutMsec)
        {
            try
            {
                using (Log.TraceMethod(string.Format("timeoutMsec: {0}", timeoutMsec)))
                {
                    // Same negative-timeout fallback as FlushAsync: 10000 ms.
                    if (timeoutMsec < 0)
                    {
                        ReportValidationErr(string.Format("invalid timeoutMsec arg: {0}", timeoutMsec));
                        timeoutMsec = 10000;
                    }
                    await AutoTracker.Instance.ShutdownAsync(timeoutMsec, CancellationToken.None);
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task DeviceConfigCompletedAsync(DeviceConfigTaskHandle taskHandle, string taskResult, ConfigurationSettingType settingType)
        {
            try
            {
                // A null handle is only reported; validation of the other arguments still goes on.
                if (taskHandle == null) ReportValidationErr("taskHandle arg is empty");
                // An empty or malformed result falls back to "unknown", one of the values
                // RegexTaskResult accepts, so the replacement always passes the same check.
                if (string.IsNullOrEmpty(taskResult) || !RegexTaskResult.IsMatch(taskResult))
                {
                    ReportValidationErr(string.Format("invalid taskResult arg: {0}", taskResult));
                    taskResult = "unknown";
                }
                // Enum.IsDefined catches integers cast to the enum that have no named member. The
                // raw number and the name both go into the report, because such a value prints as
                // its number.
                if (!Enum.IsDefined(typeof(ConfigurationSettingType), settingType))
                {
                    ReportValidationErr(string.Format("invalid settingType arg: ({0}) {1}", (int)settingType, settingType));
                    settingType = ConfigurationSettingType.Unspecified;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task<DeviceConfigTaskHandle> DeviceConfigInitiatedAsync(IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            DeviceConfigTaskHandle result = null;

            try
            {
                // A null global context is left as is; only a non-null value that fails the
                // pattern is replaced with "unknown".
                if (globalContext != null && !RegexGlobalContext.IsMatch(globalContext))
                {
                    ReportValidationErr(string.Format("invalid globalContext arg: {0}", globalContext));
                    globalContext = "unknown";
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return result;
        }

        public async Task DeviceConnectCompletedAsync(DeviceConnectTaskHandle taskHandle, string taskResult,
            ConnectionScenarioType scenarioType, ConnectionMethodType methodType)
        {
            try
            {
                if (taskHandle == null) ReportValidationErr("taskHandle arg is empty");
                if (string.IsNullOrEmpty(taskResult) || !RegexTaskResult.IsMatch(taskResult))
                {
                    ReportValidationErr(string.Format("invalid taskResult arg: {0}", taskResult));
                    taskResult = "unknown";
                }
                if (!Enum.IsDefined(typeof(ConnectionScenarioType), scenarioType))
                {
                    ReportValidationErr(string.Format("invalid scenarioType arg: ({0}) {1}", (int)scenarioType, scenarioType));
                    scenarioType = ConnectionScenarioType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(ConnectionMethodType), methodType))
                {
                    ReportValidationErr(string.Format("invalid methodType arg: ({0}) {1}", (int)methodType, methodType));
                    methodType = ConnectionMethodType.Unspecified;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task<DeviceConnectTaskHandle> DeviceConnectInitiatedAsync(IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            DeviceConnectTaskHandle result = null;

            try
            {
                if (globalContext != null && !RegexGlobalContext.IsMatch(globalContext))
                {
                    ReportValidationErr(string.Format("invalid globalContext arg: {0}", globalContext));
                    globalContext = "unknown";
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return result;
        }

        public async Task FileSendToCompletedAsync(FileSendToTaskHandle taskHandle, string taskResult,
            FileShortcutType shortcutType, FileShortcutVarianceType shortcutVarianceType, FileMimeType mimeType,
            FileDestinationType destinationType, int pages)
        {
            try
            {
                if (taskHandle == null) ReportValidationErr("taskHandle arg is empty");
                if (string.IsNullOrEmpty(taskResult) || !RegexTaskResult.IsMatch(taskResult))
                {
                    ReportValidationErr(string.Format("invalid taskResult arg: {0}", taskResult));
                    taskResult = "unknown";
                }
                if (!Enum.IsDefined(typeof(FileShortcutType), shortcutType))
                {
                    ReportValidationErr(string.Format("invalid shortcutType arg: ({0}) {1}", (int)shortcutType, shortcutType));
                    shortcutType = FileShortcutType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(FileShortcutVarianceType), shortcutVarianceType))
                {
                    ReportValidationErr(string.Format("invalid shortcutVarianceType arg: ({0}) {1}", (int)shortcutVarianceType, shortcutVarianceType));
                    shortcutVarianceType = FileShortcutVarianceType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(FileMimeType), mimeType))
                {
                    ReportValidationErr(string.Format("invalid mimeType arg: ({0}) {1}", (int)mimeType, mimeType));
                    mimeType = FileMimeType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(FileDestinationType), destinationType))
                {
                    ReportValidationErr(string.Format("invalid destinationType arg: ({0}) {1}", (int)destinationType, destinationType));
                    destinationType = FileDestinationType.Unspecified;
                }
                // A negative page count is clamped to 0; zero itself is accepted.
                if (pages < 0)
                {
                    ReportValidationErr(string.Format("invalid pages arg: {0}", pages));
                    pages = 0;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task<FileSendToTaskHandle> FileSendToInitiatedAsync(IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            FileSendToTaskHandle result = null;

            try
            {
                if (globalContext != null && !RegexGlobalContext.IsMatch(globalContext))
                {
                    ReportValidationErr(string.Format("invalid globalContext arg: {0}", globalContext));
                    globalContext = "unknown";
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return result;
        }

        public async Task PrintBasicCompletedAsync(PrintBasicTaskHandle taskHandle, string taskResult,
            PrintSubsystemType subsystemType, PrintItemType itemType, PrintMimeType mimeType,
            PrintPageSizeType pageSizeType, string paperSize, int pages)
        {
            try
            {
                if (taskHandle == null) ReportValidationErr("taskHandle arg is empty");
                if (string.IsNullOrEmpty(taskResult) || !RegexTaskResult.IsMatch(taskResult))
                {
                    ReportValidationErr(string.Format("invalid taskResult arg: {0}", taskResult));
                    taskResult = "unknown";
                }
                if (!Enum.IsDefined(typeof(PrintSubsystemType), subsystemType))
                {
                    ReportValidationErr(string.Format("invalid subsystemType arg: ({0}) {1}", (int)subsystemType, subsystemType));
                    subsystemType = PrintSubsystemType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(PrintItemType), itemType))
                {
                    ReportValidationErr(string.Format("invalid itemType arg: ({0}) {1}", (int)itemType, itemType));
                    itemType = PrintItemType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(PrintMimeType), mimeType))
                {
                    ReportValidationErr(string.Format("invalid mimeType arg: ({0}) {1}", (int)mimeType, mimeType));
                    mimeType = PrintMimeType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(PrintPageSizeType), pageSizeType))
                {
                    ReportValidationErr(string.Format("invalid pageSizeType arg: ({0}) {1}", (int)pageSizeType, pageSizeType));
                    pageSizeType = PrintPageSizeType.Unspecified;
                }
                // A null or empty paper size is optional and skips both checks. A value that fails
                // the pattern becomes null, not "unknown".
                if (!string.IsNullOrEmpty(paperSize))
                {
                    // Truncation comes before the pattern check, so an overlong but well-formed
                    // value is kept as its first 1024 characters. The cut can leave a trailing
                    // space, which then fails the pattern and turns the value into null. The
                    // message says "bytes" but counts UTF-16 chars.
                    if (paperSize.Length > 1024)
                    {
                        ReportValidationErr(string.Format("paperSize arg is too long: {0} bytes", paperSize.Length));
                        paperSize = paperSize.Substring(0, 1024);
                    }
                    if (!RegexPaperSize.IsMatch(paperSize))
                    {
                        ReportValidationErr(string.Format("invalid paperSize arg: {0}", paperSize));
                        paperSize = null;
                    }
                }
                if (pages < 0)
                {
                    ReportValidationErr(string.Format("invalid pages arg: {0}", pages));
                    pages = 0;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task<PrintBasicTaskHandle> PrintBasicInitiatedAsync(IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            PrintBasicTaskHandle result = null;

            try
            {
                if (globalContext != null && !RegexGlobalContext.IsMatch(globalContext))
                {
                    ReportValidationErr(string.Format("invalid globalContext arg: {0}", globalContext));
                    globalContext = "unknown";
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return result;
        }

        public async Task ScanAcquireCompletedAsync(ScanAcquireTaskHandle taskHandle, string taskResult,
            ScanShortcutType shortcutType, ScanShortcutVarianceType shortcutVarianceType, ScanItemType itemType,
            ScanResolutionType resolutionType, ScanColorModeType colorModeType, ScanPageSizeType pageSizeType,
            ScanSourceType sourceType, ScanMimeType mimeType, IDictionary<string, bool> features, int pages)
        {
            try
            {
                if (taskHandle == null) ReportValidationErr("taskHandle arg is empty");
                if (string.IsNullOrEmpty(taskResult) || !RegexTaskResult.IsMatch(taskResult))
                {
                    ReportValidationErr(string.Format("invalid taskResult arg: {0}", taskResult));
                    taskResult = "unknown";
                }
                if (!Enum.IsDefined(typeof(ScanShortcutType), shortcutType))
                {
                    ReportValidationErr(string.Format("invalid shortcutType arg: ({0}) {1}", (int)shortcutType, shortcutType));
                    shortcutType = ScanShortcutType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(ScanShortcutVarianceType), shortcutVarianceType))
                {
                    ReportValidationErr(string.Format("invalid shortcutVarianceType arg: ({0}) {1}", (int)shortcutVarianceType, shortcutVarianceType));
                    shortcutVarianceType = ScanShortcutVarianceType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(ScanItemType), itemType))
                {
                    ReportValidationErr(string.Format("invalid itemType arg: ({0}) {1}", (int)itemType, itemType));
                    itemType = ScanItemType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(ScanResolutionType), resolutionType))
                {
                    ReportValidationErr(string.Format("invalid resolutionType arg: ({0}) {1}", (int)resolutionType, resolutionType));
                    resolutionType = ScanResolutionType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(ScanColorModeType), colorModeType))
                {
                    ReportValidationErr(string.Format("invalid colorModeType arg: ({0}) {1}", (int)colorModeType, colorModeType));
                    colorModeType = ScanColorModeType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(ScanPageSizeType), pageSizeType))
                {
                    ReportValidationErr(string.Format("invalid pageSizeType arg: ({0}) {1}", (int)pageSizeType, pageSizeType));
                    pageSizeType = ScanPageSizeType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(ScanSourceType), sourceType))
                {
                    ReportValidationErr(string.Format("invalid sourceType arg: ({0}) {1}", (int)sourceType, sourceType));
                    sourceType = ScanSourceType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(ScanMimeType), mimeType))
                {
                    ReportValidationErr(string.Format("invalid mimeType arg: ({0}) {1}", (int)mimeType, mimeType));
                    mimeType = ScanMimeType.Unspecified;
                }
                if (pages < 0)
                {
                    ReportValidationErr(string.Format("invalid pages arg: {0}", pages));
                    pages = 0;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task<ScanAcquireTaskHandle> ScanAcquireInitiatedAsync(IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            ScanAcquireTaskHandle result = null;

            try
            {
                if (globalContext != null && !RegexGlobalContext.IsMatch(globalContext))
                {
                    ReportValidationErr(string.Format("invalid globalContext arg: {0}", globalContext));
                    globalContext = "unknown";
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return result;
        }

        public async Task SoftwareInstallCompletedAsync(SoftwareInstallTaskHandle taskHandle, string taskResult,
            SoftwareInstallType installerType, string name, string version)
        {
            try
            {
                if (taskHandle == null) ReportValidationErr("taskHandle arg is empty");
                if (string.IsNullOrEmpty(taskResult) || !RegexTaskResult.IsMatch(taskResult))
                {
                    ReportValidationErr(string.Format("invalid taskResult arg: {0}", taskResult));
                    taskResult = "unknown";
                }
                if (!Enum.IsDefined(typeof(SoftwareInstallType), installerType))
                {
                    ReportValidationErr(string.Format("invalid installerType arg: ({0}) {1}", (int)installerType, installerType));
                    installerType = SoftwareInstallType.Unspecified;
                }
                // Name and version are optional: empty values skip checking, and invalid ones
                // become null.
                if (!string.IsNullOrEmpty(name))
                {
                    if (name.Length > 255)
                    {
                        ReportValidationErr(string.Format("name arg is too long: {0} bytes", name.Length));
                        name = name.Substring(0, 255);
                    }
                    if (!RegexInstallerName.IsMatch(name))
                    {
                        ReportValidationErr(string.Format("invalid name arg: {0}", name));
                        name = null;
                    }
                }
                if (!string.IsNullOrEmpty(version))
                {
                    // Truncating to 255 characters rarely saves a version, since any longer value
                    // usually still breaks the strict numeric pattern after the cut.
                    if (version.Length > 255)
                    {
                        ReportValidationErr(string.Format("version arg is too long: {0} bytes", version.Length));
                        version = version.Substring(0, 255);
                    }
                    if (!RegexInstallerVersion.IsMatch(version))
                    {
                        ReportValidationErr(string.Format("invalid version arg: {0}", version));
                        version = null;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task<SoftwareInstallTaskHandle> SoftwareInstallInitiatedAsync(IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            SoftwareInstallTaskHandle result = null;

            try
            {
                if (globalContext != null && !RegexGlobalContext.IsMatch(globalContext))
                {
                    ReportValidationErr(string.Format("invalid globalContext arg: {0}", globalContext));
                    globalContext = "unknown";
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return result;
        }

        public async Task FileDownloadCompletedAsync(FileDownloadTaskHandle taskHandle, string taskResult,
            string downloadName, string downloadUrl, double downloadSize = 0d)
        {
            try
            {
                if (taskHandle == null) ReportValidationErr("taskHandle arg is empty");
                if (string.IsNullOrEmpty(taskResult) || !RegexTaskResult.IsMatch(taskResult))
                {
                    ReportValidationErr(string.Format("invalid taskResult arg: {0}", taskResult));
                    taskResult = "unknown";
                }
                // Unlike the installer name, the download name is required. Empty and invalid
                // values both become "unknown" rather than null.
                if (string.IsNullOrEmpty(downloadName))
                {
                    ReportValidationErr("downloadName arg is empty");
                    downloadName = "unknown";
                }
                else
                {
                    // Truncate first, then match, so a long valid name keeps its first 255
                    // characters.
                    if (downloadName.Length > 255)
                    {
                        ReportValidationErr(string.Format("downloadName arg is too long: {0} bytes", downloadName.Length));
                        downloadName = downloadName.Substring(0, 255);
                    }
                    if (!RegexInstallerName.IsMatch(downloadName))
                    {
                        ReportValidationErr(string.Format("invalid downloadName arg: {0}", downloadName));
                        downloadName = "unknown";
                    }
                }
                if (string.IsNullOrEmpty(downloadUrl))
                {
                    ReportValidationErr("downloadUrl arg is empty");
                    downloadUrl = "unknown";
                }
                else
                {
                    // A URL over 1024 characters is cut before matching. The cut can land inside
                    // the path, and the truncated URL is still accepted if it matches.
                    if (downloadUrl.Length > 1024)
                    {
                        ReportValidationErr(string.Format("downloadUrl arg is too long: {0} bytes", downloadUrl.Length));
                        downloadUrl = downloadUrl.Substring(0, 1024);
                    }
                    if (!RegexFileDownloadUrl.IsMatch(downloadUrl))
                    {
                        ReportValidationErr(string.Format("invalid downloadUrl arg: {0}", downloadUrl));
                        downloadUrl = "unknown";
                    }
                }
                // Only negative sizes are clamped to 0. NaN is not less than zero, so a NaN size
                // passes through unchanged.
                if (downloadSize < 0)
                {
                    ReportValidationErr(string.Format("invalid downloadSize arg: {0}", downloadSize));
                    downloadSize = 0d;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task<FileDownloadTaskHandle> FileDownloadInitiatedAsync(IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            FileDownloadTaskHandle result = null;

            try
            {
                if (globalContext != null && !RegexGlobalContext.IsMatch(globalContext))
                {
                    ReportValidationErr(string.Format("invalid globalContext arg: {0}", globalContext));
                    globalContext = "unknown";
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return result;
        }

        public async Task ImageAcquireCompletedAsync(ImageAcquireTaskHandle taskHandle, string taskResult,
            ImageItemType itemType, float megapixels, ImageSource source, ImageMimeType mimeType, int numPages)
        {
            try
            {
                if (taskHandle == null) ReportValidationErr("taskHandle arg is empty");
                if (string.IsNullOrEmpty(taskResult) || !RegexTaskResult.IsMatch(taskResult))
                {
                    ReportValidationErr(string.Format("invalid taskResult arg: {0}", taskResult));
                    taskResult = "unknown";
                }
                if (!Enum.IsDefined(typeof(ImageItemType), itemType))
                {
                    ReportValidationErr(string.Format("invalid itemType arg: ({0}) {1}", (int)itemType, itemType));
                    itemType = ImageItemType.Unspecified;
                }
                if (!Enum.IsDefined(typeof(ImageSource), source))
                {
                    ReportValidationErr(string.Format("invalid source arg: ({0}) {1}", (int)source, source));
                    source = ImageSource.Unspecified;
                }
                if (!Enum.IsDefined(typeof(ImageMimeType), mimeType))
                {
                    ReportValidationErr(string.Format("invalid mimeType arg: ({0}) {1}", (int)mimeType, mimeType));
                    mimeType = ImageMimeType.Unspecified;
                }
                // A negative count is clamped to 0, as with pages in the other completion calls.
                if (numPages < 0)
                {
                    ReportValidationErr(string.Format("invalid numPages arg: {0}", numPages));
                    numPages = 0;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }

        public async Task<ImageAcquireTaskHandle> ImageAcquireInitiatedAsync(IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            ImageAcquireTaskHandle result = null;

            try
            {
                if (globalContext != null && !RegexGlobalContext.IsMatch(globalContext))
                {
                    ReportValidationErr(string.Format("invalid globalContext arg: {0}", globalContext));
                    globalContext = "unknown";
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return result;
        }

        /// <summary>
        /// Static, so it works without an Api instance. Any exception from the conversion is
        /// reported, and "unknown" is returned instead, which is itself a value RegexBiid accepts.
        /// </summary>
        public static string ToBiid(Guid guid)
        {
            try
            {
                return Biid.ToBiid(guid);
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }

            return "unknown";
        }

    }

}
