using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.TaldeviaManaged.Extra.Collection;
using Taldevia.PCL;
using Taldevia.PCL.Core.RestApi;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Eventing.EventingActors;
using Taldevia.PCL.Eventing.EventingObjects;
using Taldevia.PCL.Tracking;

namespace IXVEVO.Taldevia
{
    public partial class Api
    {
        /// <summary>
        /// Start initialization of TALDEVIA. This API call must be called before making any of the tracking API calls.
        /// NOTE: Many of the API calls would not work or would not track any data if this call is not performed successfully
        /// This API could be called from asynchronous context, but it could take seconds to complete.
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="whyType"></param>
        /// <param name="howType"></param>
        /// <param name="trackSystemInfo"></param>
        /// <param name="trackPrintQueueInfo"></param>
        /// <returns></returns>
        public async Task StartupAsync(string appName, WhyType whyType, HowType howType, bool trackSystemInfo,
            bool trackPrintQueueInfo)
        {
            using (Log.TraceMethod(string.Format("appName: {0}, whyType: {1}, howType: {2}, trackSystemInfo: {3}, trackPrintQueueInfo: {4}", SafeEnquote(appName), whyType, howType, trackSystemInfo, trackPrintQueueInfo)))
            {
                try
                {
                    var isValid = true;
                    // Every check runs even after an earlier one fails, because isValid is
                    // combined with &= rather than short-circuiting, so all bad arguments get
                    // logged in one call.
                    isValid &= ValidateRequiredArg(appName, "appName", RegexAppName);

                    // Enum.IsDefined guards against integer values cast to the enum that have no
                    // named member; such values would otherwise reach ToInternal.
                    if (!Enum.IsDefined(typeof(WhyType), whyType))
                        isValid &= ReportValidationErr(string.Format("invalid whyType arg: {0}", whyType));

                    if (!Enum.IsDefined(typeof(HowType), howType))
                        isValid &= ReportValidationErr(string.Format("invalid howType arg: {0}", howType));

                    if (!isValid)
                        return;

                    // The session is built only after validation passes, so an invalid call leaves
                    // no tracking session started and later tracking calls may record nothing.
                    var sessionOnRamp = new global::Taldevia.PCL.Eventing.SessionTracker.OnRamp(ToInternal(howType), ToInternal(whyType));

                    // The optional system and queue tracking below run only after this startup
                    // completes, since they post through the same AutoTracker instance.
                    await AutoTracker.Instance.StartupAsync(appName, sessionOnRamp, null, null, null);

                    // A failure in system info tracking jumps to the catch and also skips print
                    // queue tracking, because both share this try block.
                    if (trackSystemInfo)
                        await TrackSystemInformationAsync();

                    if (trackPrintQueueInfo)
                        await TrackPrintQueueInfoAsync();
                }
                catch (Exception e)
                {
                    // Exceptions are logged rather than rethrown, so callers never see a failure
                    // from this method and cannot tell from the returned task whether startup
                    // succeeded.
                    ReportException(e);
                }
            }
        }

        /// <summary>
        /// Send a list of Biid of FutureSmart Printers discovered by the Windows Application
        /// </summary>
        /// <param name="discoveredDeviceList">List of objects that contains meta-data about the device discovered.
        /// List can contain 0 entries. Reference to IXVEVO.TaldeviaManaged.Extra.Collection.DiscoveredDeviceInfo class for
        /// meta-data about the device discovered. Data about other type of printers has to be sent using a different
        /// API</param>
        /// <returns></returns>
        public async Task TrackDiscoveredPrintersAsync(IList<DiscoveredDeviceInfo> discoveredDeviceList)
        {
            using (Log.TraceMethod(string.Format("discoveredDeviceList: {0}", SafeSize(discoveredDeviceList))))
            {
                try
                {
                    // Validate input
                    var isValid = true;
                    // A null list is reported as a validation error and nothing is posted; an
                    // empty list is valid and simply posts nothing.
                    if (discoveredDeviceList == null)
                        isValid &= ReportValidationErr("discoveredDeviceList is null");

                    if (!isValid)
                        return;

                    // Post all entries in the input
                    foreach (var device in discoveredDeviceList)
                    {
                        // A device whose Properties dictionary is empty is skipped with a warning
                        // and never posted; a null entry or null Properties would throw and end
                        // the whole loop through the catch below.
                        var properties = device.Properties;
                        if (properties.Count < 1)
                        {
                            Log.Warn("skipping discovered device with no information (empty dictionary)");
                            continue;
                        }

                        var biid = device.Biid;
                        // The BIID is validated but never sent itself; only the properties
                        // dictionary is posted, so the BIID check acts purely as a filter on which
                        // devices are reported.
                        if (!RegexBiid.IsMatch(biid))
                        {
                            Log.Warn("skipping discovered device with invalid BIID: {0}", SafeEnquote(biid));
                            continue;
                        }

                        // Each device is posted separately and awaited in turn, so an exception on
                        // one device stops the remaining devices from being posted.
                        await AutoTracker.Instance.PostDataAsync(properties, "sys_printer_discoverylist", null);
                    }
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
        }

        /// <summary>
        /// Track Printer Queue Information in the device using OS specific implementation
        /// NOTE: This function may return with 0 printer queue information on Mobile Platforms
        /// </summary>
        /// <returns></returns>
        public async Task TrackPrintQueueInfoAsync()
        {
            using (Log.TraceMethod())
            {
                try
                {
                    // On platforms without print queue support this may yield no entries, in which
                    // case nothing is posted.
                    var printerQueueList = OsSpecificGlobal.Instance.GetPcSysPrintQueueInfo();

                    foreach (var entry in printerQueueList)
                    {
                        // Queue entries are posted one at a time; an exception on any entry stops
                        // the remaining entries.
                        await AutoTracker.Instance.PostDataAsync(entry, "sys_printer_queueinfo", null);
                    }
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
        }

        /// <summary>
        /// Track system information about the PC. This function uses OS specific functionality to fetch the data.
        /// NOTE: The function should work fine on Mobile Platforms.
        /// </summary>
        /// <returns></returns>
        public async Task TrackSystemInformationAsync()
        {
            using (Log.TraceMethod())
            {
                try
                {
                    var sysInfo = OsSpecificGlobal.Instance.GetPcSysInfo();

                    // Any failure while collecting or posting system info is swallowed by the
                    // catch below and only logged.
                    await AutoTracker.Instance.PostDataAsync(sysInfo, "sys_info_base", null);
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
        }

        /// <summary>
        /// Post data about the Device
        /// </summary>
        /// <param name="deviceUsageData">Object containing meta-data about the device</param>
        /// <returns></returns>
        public async Task TrackLedmDetailsAsync(IDictionary<string, string> deviceUsageData)
        {
            using (Log.TraceMethod(string.Format("deviceUsageData: {0}", SafeSize(deviceUsageData))))
            {
                try
                {
                    var isValid = true;
                    // Only null is rejected; an empty dictionary passes validation and is posted
                    // as is.
                    if (deviceUsageData == null)
                        isValid &= ReportValidationErr("deviceUsageData is null");

                    if (!isValid)
                        return;

                    await AutoTracker.Instance.PostDataAsync(deviceUsageData, "dev_usage_ledm", null);
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
        }

        /// <summary>
        /// Track a Ad Event
        /// </summary>
        /// <param name="adType">What kind fo Ad is it</param>
        /// <param name="product">Product Name</param>
        /// <param name="name">Campaign Name</param>
        /// <param name="variant">Campaign Variant Name</param>
        /// <param name="flow">Name of the UI Flow the action is being performed.
        /// This argument is optional. Pass null if not required. This argument could be used by the Developer
        /// if more than 2 'flows' exist in a UI that may use the same screen names in different flows. Pass a
        /// name to indicate the flow name. Ideally the flow name is stored as a constant in a class that can
        /// be processed by the Localization Tools to use the same string in the flow.json file.
        /// Value in the flow.json file would change based on the language setting in the PC</param>
        /// <param name="screenPath">Name of the Screen where the event is triggered
        /// If using single level of navigation - which is the case in most of the Apps today,
        /// Will be set to name of the screen where event is triggered</param>
        /// <param name="screenName">Screen Name within the Screen Path to indicate the current
        /// navigation context. Should be a UILabel that is a child of the screen where the event is triggered
        /// For example, we have a screen named 'Home Page', and the 'Home Page' has 2 variants, Navigation
        /// based on a drop down and the other based on ListView. For the Home Page > NavDropDown ScreenName
        /// may be 'NavDorpDown', and for Home Page > ListView, ScreenName may be NavListView. Assumption
        /// here is that ScreenName indicates the interaction mode as well, which is described in the next
        /// parameter</param>
        /// <param name="mode">Screen Mode is used to indicate the configuration of the Screen where the
        /// event is triggered. For example, perhaps a screen has 2 modes. Getting Started Mode and Experienced
        /// mode. This string is not expected to be localized as the values that go into this string has to
        /// be predefined in terms of acceptable characters</param>
        /// <param name="controlName">Name of the UI Control that triggered this event is to be indicated
        /// using this parameter</param>
        /// <param name="localContext">List of key-value that could be used to pass any local 
        /// context relevant to the control indicated via the controlName argument</param>
        /// <param name="globalContext">Sub-set of info from the local Context maybe useful for 
        /// cross navigation and other purposes in the future. This parameter is reserved for
        /// future use by future slices</param>
        /// <returns></returns>
        public async Task AdClickedAsync(AdType adType, string product, string name, string variant, string flow, string screenPath,
            string screenName, string mode, string controlName, IDictionary<string, string> localContext, string globalContext)
        {
            using (Log.TraceMethod(string.Format("adType: {0}, product: {1}, name: {2}, variant: {3}, flow: {4}, screenPath: {5}, " +
                "screenName: {6}, mode: {7}, controlName: {8}, localContext: {9}, globalContext: {10}",
                adType, SafeEnquote(product), SafeEnquote(name), SafeEnquote(variant), SafeEnquote(flow), SafeEnquote(screenPath),
                SafeEnquote(screenName), SafeEnquote(mode), SafeEnquote(controlName), SafeSize(localContext), SafeEnquote(globalContext))))
            {
                try
                {
                    // Validate input
                    var isValid = true;

                    if (!Enum.IsDefined(typeof(AdType), adType))
                        isValid &= ReportValidationErr(string.Format("invalid adType arg: {0}", adType));

                    // Required arguments must be present and match their pattern, while optional
                    // ones (flow, screenPath, mode, globalContext) may be null or empty and are
                    // only pattern-checked when given; localContext is not validated here.
                    isValid &= ValidateRequiredArg(product, "product", RegexCampaignProductName);
                    isValid &= ValidateRequiredArg(name, "name", RegexCampaignName);
                    isValid &= ValidateRequiredArg(variant, "variant", RegexCampaignVariant);
                    isValid &= ValidateOptionalArg(flow, "flow", RegexFlow);
                    isValid &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
                    isValid &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
                    isValid &= ValidateOptionalArg(mode, "mode", RegexMode);
                    isValid &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
                    isValid &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);

                    if (!isValid)
                        return;

                    // Create event

                    // Compute location filed
                    var location = string.Empty;

                    // The location string is built as
                    // /flow.flow/screenPath/screenName-mode#controlName, with the optional parts
                    // left out when empty. For example flow "Setup", screenPath "Home", screenName
                    // "NavList", mode "Expert" and controlName "BuyBtn" give
                    // "/Setup.flow/Home/NavList-Expert#BuyBtn"; with no flow, screenPath or mode
                    // it becomes "/NavList#BuyBtn".
                    if (!string.IsNullOrEmpty(flow))
                        location += string.Format("/{0}.flow", flow);

                    if (!string.IsNullOrEmpty(screenPath))
                        location += string.Format("/{0}", screenPath);

                    // screenName and controlName are always appended, which is why validation
                    // treats them as required.
                    location += string.Format("/{0}", screenName);

                    if (!string.IsNullOrEmpty(mode))
                        location += string.Format("-{0}", mode);

                    location += string.Format("#{0}", controlName);

                    var adObj = new EventingAd(location, new AdEventDetails(ToInternal(adType), product, name, variant));

                    // localContext is passed through unchecked, so it may be null here.
                    var context = CreateContext(localContext, globalContext);

                    // This is the only step that differs from AdViewedAsync, which builds the same
                    // event with Viewed instead of Clicked; changes to validation or the location
                    // format should be made in both methods to keep click and view events
                    // comparable.
                    var eventObj = EventingUser.Clicked(adObj, context);

                    await AutoTracker.Instance.PostEventAsync(eventObj, null);
                }
                catch (Exception e)
                {
                    // Validation failures and exceptions are both only logged, so a rejected ad
                    // click is silently dropped from the caller's point of view.
                    ReportException(e);
                }
            }
        }

        /// <summary>
        /// Post a Ad Event
        /// </summary>
        /// <param name="adType">What kind fo Ad is it</param>
        /// <param name="product">Product Name</param>
        /// <param name="name">Campaign Name</param>
        /// <param name="variant">Campaign Variant Name</param>
        /// <param name="flow">Name of the UI Flow the action is being performed.
        /// This argument is optional. Pass null if not required. This argument could be used by the Developer
        /// if more than 2 'flows' exist in a UI that may use the same screen names in different flows. Pass a
        /// name to indicate the flow name. Ideally the flow name is stored as a constant in a class that can
        /// be processed by the Localization Tools to use the same string in the flow.json file.
        /// Value in the flow.json file would change based on the language setting in the PC</param>
        /// <param name="screenPath">Name of the Screen where the event is triggered
        /// If using single level of navigation - which is the case in most of the Apps today,
        /// Will be set to name of the screen where event is triggered</param>
        /// <param name="screenName">Screen Name within the Screen Path to indicate the current
        /// navigation context. Should be a UILabel that is a child of the screen where the event is triggered
        /// For example, we have a screen named 'Home Page', and the 'Home Page' has 2 variants, Navigation
        /// based on a drop down and the other based on ListView. For the Home Page > NavDropDown ScreenName
        /// may be 'NavDorpDown', and for Home Page > ListView, ScreenName may be NavListView. Assumption
        /// here is that ScreenName indicates the interaction mode as well, which is described in the next
        /// parameter</param>
        /// <param name="mode">Screen Mode is used to indicate the configuration of the Screen where the
        /// event is triggered. For example, perhaps a screen has 2 modes. Getting Started Mode and Experienced
        /// mode. This string is not expected to be localized as the values that go into this string has to
        /// be predefined in terms of acceptable characters</param>
        /// <param name="controlName">Name of the UI Control that triggered this event is to be indicated
        /// using this parameter</param>
        /// <param name="localContext">List of key-value that could be used to pass any local 
        /// context relevant to the control indicated via the controlName argument</param>
        /// <param name="globalContext">Sub-set of info from the local Context maybe useful for 
        /// cross navigation and other purposes in the future. This parameter is reserved for
        /// future use by future slices</param>
        /// <returns></returns>
        public async Task AdViewedAsync(AdType adType, string product, string name, string variant, string flow, string screenPath,
            string screenName, string mode, string controlName, IDictionary<string, string> localContext, string globalContext)
        {
            using (Log.TraceMethod(string.Format("adType: {0}, product: {1}, name: {2}, variant: {3}, flow: {4}, screenPath: {5}, " +
                "screenName: {6}, mode: {7}, controlName: {8}, localContext: {9}, globalContext: {10}",
                adType, SafeEnquote(product), SafeEnquote(name), SafeEnquote(variant), SafeEnquote(flow), SafeEnquote(screenPath),
                SafeEnquote(screenName), SafeEnquote(mode), SafeEnquote(controlName), SafeSize(localContext), SafeEnquote(globalContext))))
            {
                try
                {
                    // Validate input
                    var isValid = true;

                    // Validation here mirrors AdClickedAsync line for line; any new argument rule
                    // must be added to both methods.
                    if (!Enum.IsDefined(typeof(AdType), adType))
                        isValid &= ReportValidationErr(string.Format("invalid adType arg: {0}", adType));

                    isValid &= ValidateRequiredArg(product, "product", RegexCampaignProductName);
                    isValid &= ValidateRequiredArg(name, "name", RegexCampaignName);
                    isValid &= ValidateRequiredArg(variant, "variant", RegexCampaignVariant);
                    isValid &= ValidateOptionalArg(flow, "flow", RegexFlow);
                    isValid &= ValidateOptionalArg(screenPath, "screenPath", RegexScreenPath);
                    isValid &= ValidateRequiredArg(screenName, "screenName", RegexScreenName);
                    isValid &= ValidateOptionalArg(mode, "mode", RegexMode);
                    isValid &= ValidateRequiredArg(controlName, "controlName", RegexControlName);
                    isValid &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);

                    if (!isValid)
                        return;

                    // Create event

                    // Compute location filed
                    var location = string.Empty;

                    // The location is built the same way as in AdClickedAsync, so click and view
                    // events for one control share the same location value.
                    if (!string.IsNullOrEmpty(flow))
                        location += string.Format("/{0}.flow", flow);

                    if (!string.IsNullOrEmpty(screenPath))
                        location += string.Format("/{0}", screenPath);

                    location += string.Format("/{0}", screenName);

                    if (!string.IsNullOrEmpty(mode))
                        location += string.Format("-{0}", mode);

                    location += string.Format("#{0}", controlName);

                    var adObj = new EventingAd(location, new AdEventDetails(ToInternal(adType), product, name, variant));

                    var context = CreateContext(localContext, globalContext);

                    // Viewed marks this as an impression rather than a click; everything else
                    // about the event matches AdClickedAsync.
                    var eventObj = EventingUser.Viewed(adObj, context);

                    await AutoTracker.Instance.PostEventAsync(eventObj, null);
                }
                catch (Exception e)
                {
                    // As elsewhere in this class, errors are logged and not rethrown, so the
                    // returned task always completes normally.
                    ReportException(e);
                }
            }
        }
    }
}
