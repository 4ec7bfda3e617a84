using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IXVEVO.Taldevia.PCL.Properties;
using Newtonsoft.Json;
using PCLStorage;
using Taldevia.PCL.Core.Exceptions;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Exceptions;
using Taldevia.PCL.Services;
using Taldevia.PCL.Tracking;
using Taldevia.PCL.Utils;

namespace IXVEVO.Taldevia
{
    /// <summary>
    /// Methods for emitting telemetry events.
    /// 
    /// Client code should use these methods instead of the
    /// platform-specific PDSM/Q APIs directly.
    /// </summary>
    public partial class Api
    {
        // Symbols
        // ---------------------------------------------------------------------

        private static readonly LogHelper Log = new LogHelper(typeof(Api).FullName);

        /// <summary>
        /// The first and last characters must not be controls or a space, while inner characters
        /// may include spaces. So "My App" matches, but " My App" and "My App " do not. The C1
        /// control range 0x80-0x9f is excluded as well as ASCII controls.
        /// </summary>
        private static readonly Regex RegexAppName = new Regex(
            @"^[^\x00-\x20\x80-\x9f]([^\x00-\x1f\x80-\x9f]*[^\x00-\x20\x80-\x9f])?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Either the literal "unknown" or exactly 64 lowercase hex digits. With no IgnoreCase,
        /// uppercase hex digits are rejected.
        /// </summary>
        private static readonly Regex RegexBiid = new Regex(
            @"^(unknown|[a-f0-9]{64})$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Same shape as RegexAppName, but the outer optional group also lets an empty string
        /// match.
        /// </summary>
        private static readonly Regex RegexCampaignName = new Regex(
            @"^([^\x00-\x20\x80-\x9f]([^\x00-\x1f\x80-\x9f]*[^\x00-\x20\x80-\x9f])?)?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Identical to RegexCampaignName: an empty string matches, and any non-empty value may not
        /// start or end with a space.
        /// </summary>
        private static readonly Regex RegexCampaignProductName = new Regex(
            @"^([^\x00-\x20\x80-\x9f]([^\x00-\x1f\x80-\x9f]*[^\x00-\x20\x80-\x9f])?)?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Identical to RegexCampaignName: an empty string matches, and any non-empty value may not
        /// start or end with a space.
        /// </summary>
        private static readonly Regex RegexCampaignVariant = new Regex(
            @"^([^\x00-\x20\x80-\x9f]([^\x00-\x1f\x80-\x9f]*[^\x00-\x20\x80-\x9f])?)?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Lowercase ASCII letters only, with no IgnoreCase, so "abc" matches and "Abc" does not.
        /// </summary>
        private static readonly Regex RegexCodeName = new Regex(
            @"^[a-z]+$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// The value must start and end with an alphanumeric, and hyphens or word characters are
        /// allowed in between. So "ok-button" matches, while "-ok" and "ok_" do not. A single
        /// character such as "a" matches because the inner group is optional.
        /// </summary>
        private static readonly Regex RegexControlName = new Regex(
            @"^[a-z0-9]([-\w]*[a-z0-9])?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Between 1 and 128 characters, with no C0 or C1 controls. An empty string fails this
        /// pattern, so callers that accept an empty value pass emptyStringOk.
        /// </summary>
        private static readonly Regex RegexGlobalContext = new Regex(
            @"^[^\x00-\x1f\x80-\x9f]{1,128}$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Empty is allowed. Otherwise the value must start and end with an alphanumeric, with word
        /// characters in between, so hyphens are not accepted here, unlike RegexControlName.
        /// </summary>
        private static readonly Regex RegexFlow = new Regex(
            @"^([a-z0-9](\w*[a-z0-9])?)?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// One or two lowercase words joined by a single underscore, such as "setup" or
        /// "setup_wizard". "a_b_c" does not match.
        /// </summary>
        private static readonly Regex RegexFormName = new Regex(
            @"^[a-z]+(_[a-z]+)?$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Rejects controls and the characters " * / : &lt; &gt; ? \ |, so any other non-empty
        /// text, including spaces, matches.
        /// </summary>
        private static readonly Regex RegexInstallerName = new Regex(
            @"^[^\x00-\x1f""*/:<>?\\|\x7f-\x9f]+$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private static readonly Regex RegexInstallerVersion = new Regex(
            @"^[0-9]+\.[0-9]+\.[0-9]+(\.[0-9]+)?$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Backslash-separated segments, each using the same character set as RegexInstallerName. A
        /// single leading backslash and a single trailing backslash are both optional, so "\a\b\"
        /// matches, but "a\\b" does not because it contains an empty segment.
        /// </summary>
        private static readonly Regex RegexLocalSettingsSubpath = new Regex(
            @"^(\\?[^\x00-\x1f""*/:<>?\\|\x7f-\x9f]+(\\[^\x00-\x1f""*/:<>?\\|\x7f-\x9f]+)*\\?)$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Empty, or a run of letters and digits with no separators.
        /// </summary>
        private static readonly Regex RegexMode = new Regex(
            @"^([a-z0-9]+)?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Lowercase ASCII letters only, with no IgnoreCase.
        /// </summary>
        private static readonly Regex RegexOrgName = new Regex(
            @"^[a-z]+$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Same shape as RegexAppName: the value must be non-empty and may not start or end with a
        /// space.
        /// </summary>
        private static readonly Regex RegexPaperSize = new Regex(
            @"^[^\x00-\x20\x80-\x9f]([^\x00-\x1f\x80-\x9f]*[^\x00-\x20\x80-\x9f])?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// One or two lowercase words joined by a single underscore, with the same rule as
        /// RegexFormName.
        /// </summary>
        private static readonly Regex RegexReportName = new Regex(
            @"^[a-z]+(_[a-z]+)?$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Non-empty. The value must start and end with an alphanumeric, with word characters in
        /// between.
        /// </summary>
        private static readonly Regex RegexScreenName = new Regex(
            @"^[a-z0-9](\w*[a-z0-9])?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Empty, or slash-separated segments that each start with an alphanumeric, such as
        /// "main/settings". Leading, trailing and doubled slashes are rejected.
        /// </summary>
        private static readonly Regex RegexScreenPath = new Regex(
            @"^([a-z0-9]\w*(/[a-z0-9]\w*)*)?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Accepts "success", "unknown", "error", "error_" followed by digits, or "error_" followed
        /// by an identifier that starts with a letter. For example, "error_404" and "error_Timeout"
        /// match, but "error_4a" does not.
        /// </summary>
        private static readonly Regex RegexTaskResult = new Regex(
            @"^(success|unknown|error(_(\d+|[a-zA-Z][a-zA-Z0-9]*))?)$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Only file, http or https schemes are accepted. Because '?' is excluded after the host,
        /// any URL that carries a query string fails, as do URLs containing whitespace in the path.
        /// </summary>
        private static readonly Regex RegexUrlNoQuery = new Regex(
            @"^(file|https?)://[^/]+(/[^\s?]*)?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Exactly two numeric parts, such as "10.0". "10" and "10.0.1" do not match.
        /// </summary>
        private static readonly Regex RegexVersion1Dot = new Regex(
            @"^\d+\.\d+$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        // Helper Methods
        // ---------------------------------------------------------------------

        /// <summary>
        /// Asynchronously delay and flush telemetry payloads.
        /// </summary>
        /// <param name="timeoutMsec">Milliseconds to delay.
        /// 
        /// If negative and not -1, this value will be clamped to
        /// -1.
        /// </param>
        /// 
        /// <returns>Task.</returns>
        public async Task FlushAsync(int timeoutMsec = TelemetryActivity.DefaultDelayMsec)
        {
            using (Log.TraceMethod($"timeoutMsec: {timeoutMsec}"))
            {

                try
                {
                    // -1 is kept as the "no limit" value. Any other negative value is reported and
                    // then treated as -1, so for example -5 becomes -1 instead of being passed on.
                    if (timeoutMsec < 0 && timeoutMsec != -1)
                    {
                        ReportValidationErr(
                            $"invalid timeoutMsec arg: {timeoutMsec}");
                        timeoutMsec = -1;
                    }
                    // Exceptions from the tracker are reported instead of being rethrown, so a
                    // telemetry failure never faults the caller's task.
                    await AutoTracker.Instance.FlushAsync(timeoutMsec);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Asynchronously get PDSM/Q opt-in status.
        /// </summary>
        /// 
        /// <returns>Task with result that is True if the user has opted-in
        /// to telemetry data collection, False otherwise.</returns>
        public async Task<bool> GetUserOptInAsync()
        {

            // If the tracker throws, the exception is reported and false is returned, so a failure
            // reads as "not opted in".
            bool returnValue = false;

            using (Log.TraceMethod())
            {

                try
                {
                    // The value is read from AutoTracker each time and is not cached here.
                    returnValue = await AutoTracker.Instance.GetUserOptInAsync();
                    Log.Trace($"...returns: {returnValue}");
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Asynchronously set PDSM/Q opt-in status.
        /// </summary>
        /// <param name="userHasOptedIn">New opt-in status for the current
        /// user.</param>
        /// 
        /// <returns>Task.</returns>
        public async Task SetUserOptInAsync(bool userHasOptedIn)
        {
            using (Log.TraceMethod($"userHasOptedIn: {userHasOptedIn}"))
            {

                try
                {
                    // Failures are reported and swallowed, so the caller cannot tell whether the
                    // new opt-in value was actually stored.
                    await AutoTracker.Instance.SetUserOptInAsync(userHasOptedIn);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Asynchronously delay and shutdown the PDSM/Q queue.
        /// 
        /// After this method is called, PDSM/Q will emit no additional
        /// events until it is restarted.
        /// </summary>
        /// <param name="timeoutMsec">Maximum milliseconds to delay, or -1
        /// to delay forever.
        /// 
        /// If negative and not -1, this value will be clamped to
        /// -1.
        /// </param>
        /// 
        /// <returns>Task.</returns>
        public async Task ShutdownAsync(int timeoutMsec = TelemetryActivity.DefaultDelayMsec)
        {
            using (Log.TraceMethod($"timeoutMsec: {timeoutMsec}"))
            {

                try
                {
                    // Same clamping as FlushAsync: -1 passes through unchanged, and any other
                    // negative value is reported and replaced by -1.
                    if (timeoutMsec < 0 && timeoutMsec != -1)
                    {
                        ReportValidationErr(
                            $"invalid timeoutMsec arg: {timeoutMsec}");
                        timeoutMsec = -1;
                    }
                    // Once this completes, the tracker emits no further events until it is
                    // restarted.
                    await AutoTracker.Instance.ShutdownAsync(
                        timeoutMsec);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        // Lifecycle Event: TileOpened (When)
        // ---------------------------------------------------------------------

        /// <summary>
        /// Asynchronously report a PDSM/Q lifecycle.when_opened event.
        /// </summary>
        /// <param name="appName">Name of the app package (optional).
        /// 
        /// Used to associate this event with its matching 
        /// lifecycle.tile_opened event and nested events together
        /// within an app install.</param>
        /// <param name="whyType">See description in WhyType.</param>
        /// <param name="howType">See description in HowType.</param>
        /// <param name="trackSystemInfo">Include optional system data column.</param>
        /// <param name="trackPrintQueueInfo">Include optional print queue info column.</param>
        /// 
        /// <returns>Task.</returns>
        public async Task WhenTileOpenedAsync(
            string appName = null,
            WhyType whyType = WhyType.UsageFrequency,
            HowType howType = HowType.Taskbar,
            bool trackSystemInfo = true,
            bool trackPrintQueueInfo = true)
        {
            using (Log.TraceMethod())
            {

                try
                {
                    // Track optional args, possibly available from calling assembly
                    if (appName == null)
                    {
                        // A null appName falls back to the stored app setting. An explicit empty
                        // string is not replaced here and goes straight to validation, where
                        // RegexAppName rejects it.
                        appName = AppSettings.Instance.GetValueOrDefault<string>(
                                    AppSettings.Keys.AppName);
                    }
                    ValidateMethodArg(nameof(appName), appName, RegexAppName);

                    // The session GUID from this on-ramp links the tracking record and both events
                    // built below.
                    SessionTracker.OnRamp onRamp = new SessionTracker.OnRamp(appName);

                    // Tracking should only happen within <appName>.main.home_tile events,
                    // however, this may not always be the case for subsequent
                    // versions of the app
                    await AutoTracker.Instance.StartTrackingAsync(TrackerRecord.CreateAppRecord(
                        onRamp.SessionGuid,
                        appName,
                        TrackerRecord.DefaultAppMode,
                        TrackerRecord.DefaultMainScreenName,
                        TrackerRecord.DefaultAppControlName));

                    var events = new List<TelemetryEvent>();

                    // System info and print queue info are collected only when the flags are set.
                    // Otherwise null is passed, which leaves those optional columns out.
                    events.Add(Contracts.LifecycleWhenTileOpened(
                        onRamp.SessionGuid,
                        appName,
                        whyType,
                        howType,
                        trackSystemInfo ? SystemInfo.Instance.Get() : null,
                        trackPrintQueueInfo ? PrintQueueInfo.Instance.Get() : null));

                    // The control name is left empty here and filled in later by TileClicked.
                    events.Add(Contracts.ParamsAuto(
                        onRamp.SessionGuid,
                        appName,
                        TrackerRecord.DefaultAppMode,
                        TrackerRecord.DefaultMainScreenName,
                        "", // wait for TileClicked to fill in control
                        null));
                    
                    // The events are handed off without awaiting EmitEvents, so this method can
                    // complete before they are sent.
                    EmitEvents(events, TelemetryActivity.DefaultDelayMsec);
                }
                catch (Exception ex)
                {
                    // Any exception, whether from validation, tracking or emission, is reported
                    // and not rethrown.
                    ReportException(ex);
                }
            }
        }

        // Lifecycle/Ui/Ux Events
        // ---------------------------------------------------------------------

        /// <summary>
        /// Asynchronously report a PDSM/Q lifecycle.tile_opened
        /// event.
        /// </summary>
        /// <param name="flow">Flow-level user intention that
        /// took place immediately prior to this event (optional).
        /// 
        /// Leave this value blank if None, do not use "n/a",
        /// nor "none" for example.</param>        
        /// <param name="screenPath">Current path of screens in
        /// the navigation stack (optional).
        /// 
        /// An empty string will be serialized to {"n/a"}.
        /// null will be ignored.
        /// </param>
        /// <param name="screenName">Current visible screen
        /// (optional).</param>
        /// <param name="mode">Mode of current visible screen
        /// (optional).</param>
        /// <param name="localContext">State information for the
        /// current screen, par-entity (optional).</param>
        /// <param name="globalContext">Global state information
        /// (optional).
        /// 
        /// If no globalContext argument was passed, use the
        /// globalContext from previous.flow.screen_path.control_name
        /// events from the current app install.
        /// 
        /// If globalContext argument was passed as empty string,
        /// then use empty string as global context in events.
        /// </param>
        /// <param name="controlName">Control Name (optional).
        /// </param>
        /// 
        /// <returns>Task.</returns>
        public async Task TileClickedAsync(
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<String, String> localContext = null,
            string globalContext = null)
        {

            // This check runs before tracing, and its result is not used here, so validation still
            // runs afterward.
            await CheckAppNotCleanedUp();

            using (Log.TraceMethod())
            {

                try
                {
                    // A null localContext is replaced with an empty dictionary so that
                    // ValidateDict always receives a collection.
                    if (localContext == null)
                    {
                        localContext = new Dictionary<String, String>();
                    }

                    ValidateMethodArg(nameof(flow), flow, RegexFlow);
                    ValidateMethodArg(nameof(screenPath), screenPath,
                        RegexScreenPath);
                    ValidateMethodArg(nameof(screenName), screenName,
                        RegexScreenName);
                    ValidateMethodArg(nameof(mode), mode, RegexMode);
                    ValidateMethodArg(nameof(controlName), controlName,
                        RegexControlName);
                    // An empty globalContext is accepted explicitly, even though
                    // RegexGlobalContext requires at least one character. Null means that no value
                    // was supplied.
                    ValidateMethodArg(nameof(globalContext), globalContext,
                        RegexGlobalContext, emptyStringOk: true);
                    // Keys are checked against RegexControlName and values against
                    // RegexGlobalContext.
                    ValidateDict(nameof(localContext), localContext,
                        RegexControlName, RegexGlobalContext);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        // Event: Url Launched
        // ---------------------------------------------------------------------

        /// <summary>
        /// Asynchronously report a PDSM/Q event.
        /// </summary>
        /// <param name="url">Destination Url.</param>
        /// <param name="localContext">State information for the
        /// current screen, par-entity (optional).</param>
        /// <param name="globalContext">Global state information
        /// (optional).</param>
        /// 
        /// <returns>Task.</returns>
        public async Task UrlLaunchedAsync(
            Uri url,
            IDictionary<String, String> localContext = null,
            string globalContext = null)
        {

            await CheckAppNotCleanedUp();

            using (Log.TraceMethod())
            {

                try
                {
                    if (localContext == null)
                    {
                        localContext = new Dictionary<String, String>();
                    }

                    // Uri is validated against a pattern that rejects query strings and any scheme
                    // other than file, http or https.
                    ValidateMethodArg(nameof(url), url, RegexUrlNoQuery);
                    ValidateMethodArg(nameof(globalContext), globalContext,
                        RegexGlobalContext, emptyStringOk: true);
                    ValidateDict(nameof(localContext), localContext,
                        RegexControlName, RegexGlobalContext);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        // UsePattern: Device Config
        // ---------------------------------------------------------------------

        /// <summary>
        /// Asynchronously report a PDSM/Q event.
        /// </summary>
        /// <param name="taskHandle">Telemetry task handle.</param>
        /// <param name="taskResult">Task result.</param>
        /// <param name="settingType">Text configuration type
        /// for setting.config_result event.description column</param>
        /// 
        /// <returns>Task.</returns>
        public async Task DeviceConfigCompletedAsync(
            DeviceConfigTaskHandle taskHandle,
            string taskResult,
            ConfigurationSettingType settingType)
        {

            // The result of this check is ignored, so validation still runs afterward.
            await CheckAppNotCleanedUp();

            using (Log.TraceMethod())
            {

                try
                {
                    ValidateMethodArg(nameof(taskResult), taskResult,
                        RegexTaskResult);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        // UsePattern: Device Config
        // ---------------------------------------------------------------------

        /// <summary>
        /// Asynchronously report a PDSM/Q event.
        /// </summary>
        /// <param name="localContext">State information for the
        /// current screen, par-entity (optional).</param>
        /// <param name="globalContext">Global state information
        /// (optional).</param>
        /// 
        /// <returns>Task with result a newly create DeviceConfigTaskHandle
        /// object.</returns>
        public async Task<DeviceConfigTaskHandle> DeviceConfigInitiatedAsync(
            IDictionary<String, String> localContext = null,
            string globalContext = null)
        {

            // When CheckAppNotCleanedUp yields true, no handle is created and the caller receives
            // null; the validation below is skipped because it is guarded by that null check.
            DeviceConfigTaskHandle returnValue = await CheckAppNotCleanedUp()
                ? null : new DeviceConfigTaskHandle();

            // If nothing passed, use most-recent global context of app
            if (globalContext == null)
            {
                // This fallback is applied before the null check on the handle, so it runs even
                // when no handle is created.
                globalContext = Impl.LastGlobalContext;
            }

            using (Log.TraceMethod())
            {

                try
                {
                    // Validation runs only when a handle was created, so a null result skips it
                    // entirely.
                    if (returnValue != null)
                    {
                        if (localContext == null)
                        {
                            localContext = new Dictionary<String, String>();
                        }

                        ValidateMethodArg(nameof(globalContext), globalContext,
                            RegexGlobalContext, emptyStringOk: true);
                        ValidateDict(nameof(localContext), localContext,
                            RegexControlName, RegexGlobalContext);
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }

            // This may be null. Callers must handle a null handle before passing it to the
            // Completed method.
            return returnValue;
        }

        // UsePattern: Device Connect
        // ---------------------------------------------------------------------

        /// <summary>
        /// Asynchronously report a PDSM/Q event.
        /// </summary>
        /// <param name="taskHandle">Telemetry task handle.</param>
        /// <param name="taskResult">Task result.</param>
        /// <param name="scenarioType">Scenario type for use in device_connect.connect_result
        /// event description column</param>
        /// <param name="methodType">Method type for use in device_connect.connect_result
        /// event description column</param>
        /// 
        /// <returns>Task.</returns>
        public async Task DeviceConnectCompletedAsync(
            DeviceConnectTaskHandle taskHandle,
            string taskResult,
            ConnectionScenarioType scenarioType,
            ConnectionMethodType methodType)
        {

            await CheckAppNotCleanedUp();

            using (Log.TraceMethod())
            {

                try
                {
                    ValidateMethodArg(nameof(taskResult), taskResult,
                        RegexTaskResult);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        // Device Connect
        // ---------------------------------------------------------------------

        /// <summary>
        /// Asynchronously report a PDSM/Q event.
        /// </summary>
        /// <param name="localContext">State information for the
        /// current screen, par-entity (optional).</param>
        /// <param name="globalContext">Global state information
        /// (optional).</param>
        /// 
        /// <returns>Task with result a newly create DeviceConnectTaskHandle
        /// object.</returns>
        public async Task<DeviceConnectTaskHandle> DeviceConnectInitiatedAsync(
            IDictionary<String, String> localContext = null,
            string globalContext = null)
        {

            // When CheckAppNotCleanedUp yields true, no handle is created and null is returned.
            // The rest of the method mirrors DeviceConfigInitiatedAsync.
            DeviceConnectTaskHandle returnValue = await CheckAppNotCleanedUp()
                ? null : new DeviceConnectTaskHandle();

            // If nothing passed, use most-recent global context of app
            if (globalContext == null)
            {
                // A null globalContext falls back to the app's most recent global context. An
                // empty string is kept as it is.
                globalContext = Impl.LastGlobalContext;
            }

            using (Log.TraceMethod())
            {

                try
                {
                    if (returnValue != null)
                    {
                        if (localContext == null)
                        {
                            localContext = new Dictionary<String, String>();
                        }

                        ValidateMethodArg(nameof(globalContext), globalContext,
                            RegexGlobalContext, emptyStringOk: true);
                        ValidateDict(nameof(localContext), localContext,
                            RegexControlName, RegexGlobalContext);
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }

            return returnValue;
        }

        // Use Pattern: Send To
        // ---------------------------------------------------------------------

        /// <summary>
        /// Asynchronously report a PDSM/Q event.
        /// </summary>
        /// <param name="taskHandle">Telemetry task handle.</param>
        /// <param name="taskResult">Task result.</param>
        /// <param name="shortcutType">Shortcut type to use in defining a custom
        /// shortcut in the description column of file_site.destination_result
        /// events.</param>
        /// <param name="shortcutVarianceType">Shortcut type to use in completing
        /// a custom shortcut in the description column of file_site.destination_result
        /// events.</param>
        /// <param name="mimeType">Shortcut type to use in defining a custom
        /// shortcut in the description column of file_site.destination_result
        /// events.</param>
        /// <param name="destinationType">Shortcut destination to use in
        /// defining a custom shortcut in the description column of
        /// file_site.destination_result events.</param>
        /// <param name="pages">Count of artifact pages.
        /// 
        /// If negative or zero, this value will be clamped to -1.
        /// </param>
        /// 
        /// <returns>Task.</returns>
        public async Task FileSendToCompletedAsync(
            FileSendToTaskHandle taskHandle,
            string taskResult,
            FileShortcutType shortcutType,
            FileShortcutVarianceType shortcutVarianceType,
            FileMimeType mimeType,
            FileDestinationType destinationType,
            int pages)
        {
            await CheckAppNotCleanedUp();

            using (Log.TraceMethod())
            {

                try
                {
                    ValidateMethodArg(nameof(taskResult), taskResult,
                        RegexTaskResult);
                    // This overload checks the page count. Values of zero or below are documented
                    // as clamping to -1.
                    ValidateMethodArg(nameof(pages), pages);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        // Use Pattern: Send To
        // ---------------------------------------------------------------------

        /// <summary>
        /// Asynchronously report a PDSM/Q event.
        /// </summary>
        /// <param name="localContext">State information for the
        /// current screen, par-entity (optional).</param>
        /// <param name="globalContext">Global state information
        /// (optional).</param>
        /// 
        /// <returns>Task with result a newly created FileSendToTaskHandle
        /// object.</returns>
        public async Task<FileSendToTaskHandle> FileSendToInitiatedAsync(
            IDictionary<String, String> localContext = null,
            string globalContext = null)
        {
            // When CheckAppNotCleanedUp yields true, no handle is created and null is returned.
            FileSendToTaskHandle returnValue = await CheckAppNotCleanedUp()
                    ? null : new FileSendToTaskHandle();

            // If nothing passed, use most-recent global context of app
            if (globalContext == null)
            {
                globalContext = Impl.LastGlobalContext;
            }

            using (Log.TraceMethod())
            {

                try
                {
                    if (returnValue != null)
                    {
                        if (localContext == null)
                        {
                            localContext = new Dictionary<String, String>();
                        }

                        ValidateMethodArg(nameof(globalContext), globalContext,
                            RegexGlobalContext, emptyStringOk: true);
                        ValidateDict(nameof(localContext), localContext,
                            RegexControlName, RegexGlobalContext);
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }

            return returnValue;
        }

        #region Print Pattern Basic

        /// <summary>
        /// Asynchronously report a PDSM/Q event.
        /// </summary>
        /// <param name="taskHandle">Telemetry task handle.</param>
        /// <param name="taskResult">Task result.</param>
        /// <param name="subsystemType">Subsystem type to use in defining a custom
        /// subsystem in the description column of print.file_write_basic
        /// events.</param>
        /// <param name="itemType">Print item type to use in defining artifacts
        /// in the description column of print.file_write_basic events.</param>
        /// <param name="mimeType">Print mime type to use in defining
        /// artifacts in the description column of print.file_write_basic
        /// events.</param>
        /// <param name="pageSizeType">Page size to use in defining a standard
        /// paper size in the description column of print.file_write_basic
        /// events.</param>
        /// <param name="paperSize">Residual paper size.</param>
        /// <param name="pages">Count of artifact pages.
        /// 
        /// If negative or zero, this value will be clamped to -1.
        /// </param>
        /// 
        /// <returns>Task.</returns>
        public async Task PrintBasicCompletedAsync(
            PrintBasicTaskHandle taskHandle,
            string taskResult,
            PrintSubsystemType subsystemType,
            PrintItemType itemType,
            PrintMimeType mimeType,
            PrintPageSizeType pageSizeType,
            string paperSize,
            int pages
            )
        {
            await CheckAppNotCleanedUp();

            using (Log.TraceMethod())
            {

                try
                {
                    ValidateMethodArg(nameof(taskResult), taskResult,
                        RegexTaskResult);
                    // paperSize is optional: null skips validation, but an empty string does not
                    // and fails RegexPaperSize.
                    if (paperSize != null)
                    {
                        ValidateMethodArg(nameof(paperSize), paperSize,
                            RegexPaperSize);
                    }
                    ValidateMethodArg(nameof(pages), pages);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        #endregion

        #region Print Pattern Basic

        /// <summary>
        /// Asynchronously report a PDSM/Q event.
        /// </summary>
        /// <param name="localContext">State information for the
        /// current screen, par-entity (optional).</param>
        /// <param name="globalContext">Global state information
        /// (optional).</param>
        /// 
        /// <returns>Task with result a newly created PrintBasicTaskHandle
        /// object.</returns>
        public async Task<PrintBasicTaskHandle> PrintBasicInitiatedAsync(
            IDictionary<String, String> localContext = null,
            string globalContext = null)
        {
            // When CheckAppNotCleanedUp yields true, no handle is created and null is returned.
            PrintBasicTaskHandle returnValue = await CheckAppNotCleanedUp()
                ? null : new PrintBasicTaskHandle();

            // If nothing passed, use most-recent global context of app
            if (globalContext == null)
            {
                globalContext = Impl.LastGlobalContext;
            }

            using (Log.TraceMethod())
            {

                try
                {
                    if (returnValue != null)
                    {
                        if (localContext == null)
                        {
                            localContext = new Dictionary<String, String>();
                        }

                        ValidateMethodArg(nameof(globalContext), globalContext,
                            RegexGlobalContext, emptyStringOk: true);
                        ValidateDict(nameof(localContext), localContext,
                            RegexControlName, RegexGlobalContext);
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }

            return returnValue;
        }

        #endregion

        // Use Pattern: Scan Acquire
        // ---------------------------------------------------------------------
     
        /// <summary>
        /// Asynchronously report a PDSM/Q event.
        /// </summary>
        /// <param name="taskHandle">Telemetry task handle.</param>
        /// <param name="taskResult">Task result.</param>
        /// <param name="shortcutType">The kind of shortcut the user used to
        /// initiate this event.</param>
        /// <param name="shortcutVarianceType">Shortcut type to use in defining a custom
        /// shortcut in the description column of scan.file_acquire_result
        /// events.</param>
        /// <param name="itemType">Scan item type to use in defining a custom
        /// item in the description column of scan.file_acquire_adf_result
        /// events.</param>
        /// <param name="resolutionType">Scan resolution type to use in defining a custom
        /// item in the description column of scan.file_acquire_adf_result
        /// events.</param>
        /// <param name="colorModeType">Scan color mode suffix to use in defining a custom
        /// item in the description column of scan.file_acquire_adf_result
        /// events.</param>
        /// <param name="pageSizeType">Scan page size to use in defining a custom
        /// item in the description column of scan.file_acquire_adf_result
        /// events.</param>
        /// <param name="sourceType">Scan source to use in defining a custom
        /// item in the description column of scan.file_acquire_adf_result
        /// events.</param>
        /// <param name="mimeType">Scan mime type to use in defining a custom
        /// mime-type in the description column of scan.file_acquire_adf_result
        /// events.</param>
        /// <param name="features">
        /// The scan features applied to this scan
        /// </param>
        /// <param name="pages">Count of artifact pages.
        /// 
        /// If negative or zero, this value will be clamped to -1.
        /// </param>
        /// 
        /// <returns>Task.</returns>
        public async Task ScanAcquireCompletedAsync(
            ScanAcquireTaskHandle taskHandle,
            string taskResult,
            ScanShortcutType shortcutType,
            ScanShortcutVarianceType shortcutVarianceType,
            ScanItemType itemType,
            ScanResolutionType resolutionType,
            ScanColorModeType colorModeType,
            ScanPageSizeType pageSizeType,
            ScanSourceType sourceType,
            ScanMimeType mimeType,
            IDictionary<String, bool> features,
            int pages)
        {
            await CheckAppNotCleanedUp();

            using (Log.TraceMethod())
            {

                try
                {
                    ValidateMethodArg(nameof(taskResult), taskResult,
                        RegexTaskResult);

                    // Only the keys of features are checked against a pattern, because the values
                    // are booleans.
                    ValidateDict(nameof(features), features,
                        RegexFeatures);

                    ValidateMethodArg(nameof(pages), pages);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        // Use Pattern: Scan Acquire
        // ---------------------------------------------------------------------

        /// <summary>
        /// Asynchronously report a PDSM/Q event.
        /// </summary>
        /// <param name="localContext">State information for the
        /// current screen, par-entity (optional).</param>
        /// <param name="globalContext">Global state information
        /// (optional).</param>
        /// 
        /// <returns>Task with result a newly created ScanAcquireTaskHandle
        /// object.</returns>
        public async Task<ScanAcquireTaskHandle> ScanAcquireInitiatedAsync(
            IDictionary<String, String> localContext = null,
            string globalContext = null)
        {
            // When CheckAppNotCleanedUp yields true, no handle is created and null is returned.
            ScanAcquireTaskHandle returnValue = await CheckAppNotCleanedUp()
                    ? null : new ScanAcquireTaskHandle();

            // If nothing passed, use most-recent global context of app
            if (globalContext == null)
            {
                globalContext = Impl.LastGlobalContext;
            }

            using (Log.TraceMethod())
            {

                try
                {
                    if (returnValue != null)
                    {
                        if (localContext == null)
                        {
                            localContext = new Dictionary<String, String>();
                        }

                        ValidateMethodArg(nameof(globalContext), globalContext,
                            RegexGlobalContext, emptyStringOk: true);
                        ValidateDict(nameof(localContext), localContext,
                            RegexControlName, RegexGlobalContext);
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }

            return returnValue;
        }

        #region Software Install

        /// <summary>
        /// Asynchronously report a PDSM/Q event (Software Install UsePatternEvent).
        /// </summary>
        /// <param name="taskHandle">Telemetry task handle.</param>
        /// <param name="taskResult">Task result.</param>
        /// <param name="installerType">Installer type to use in completing
        /// shortcut in the description column of software.install_result
        /// events.</param>
        /// <param name="name">Name to use in completing a custom
        /// shortcut in the description column of software.install_result
        /// events.</param>
        /// <param name="version">Name to use in completing a custom
        /// version shortcut in the description column of 
        /// software.install_result events.</param>
        /// 
        /// <returns>Task.</returns>
        public async Task SoftwareInstallCompletedAsync(
            SoftwareInstallTaskHandle taskHandle,
            string taskResult,
            SoftwareInstallType installerType,
            string name,
            string version
            )
        {
            await CheckAppNotCleanedUp();

            using (Log.TraceMethod())
            {

                try
                {
                    ValidateMethodArg(nameof(taskResult), taskResult,
                        RegexTaskResult);
                    // name and version are each optional: null skips validation, but an empty
                    // string does not skip it and fails either pattern.
                    if (name != null)
                    {
                        ValidateMethodArg(nameof(name), name,
                            RegexInstallerName);
                    }
                    if (version != null)
                    {
                        // The version needs three or four numeric parts, so a two-part "1.0" is
                        // rejected.
                        ValidateMethodArg(nameof(version), version,
                            RegexInstallerVersion);
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Asynchronously report a PDSM/Q event (Software Install UsePatternEvent).
        /// </summary>
        /// <param name="localContext">State information for the
        /// current screen, par-entity (optional).</param>
        /// <param name="globalContext">Global state information
        /// (optional).</param>
        /// 
        /// <returns>Task with result a newly created SoftwareInstallTaskHandle
        /// object.</returns>
        public async Task<SoftwareInstallTaskHandle> SoftwareInstallInitiatedAsync(
            IDictionary<String, String> localContext = null,
            string globalContext = null)
        {
            // When CheckAppNotCleanedUp yields true, no handle is created and null is returned.
            SoftwareInstallTaskHandle returnValue = await CheckAppNotCleanedUp()
                ? null : new SoftwareInstallTaskHandle();

            // If nothing passed, use most-recent global context of app
            if (globalContext == null)
            {
                // A null globalContext falls back to the app's most recent global context. An
                // empty string is kept as it is.
                globalContext = Impl.LastGlobalContext;
            }

            using (Log.TraceMethod())
            {

                try
                {
                    if (returnValue != null)
                    {
                        if (localContext == null)
                        {
                            localContext = new Dictionary<String, String>();
                        }

                        ValidateMethodArg(nameof(globalContext), globalContext,
                            RegexGlobalContext, emptyStringOk: true);
                        ValidateDict(nameof(localContext), localContext,
                            RegexControlName, RegexGlobalContext);
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }

            return returnValue;
        }

        #endregion
    }
}
