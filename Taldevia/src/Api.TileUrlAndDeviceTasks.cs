/*
 * Exposes public tracking calls that validate caller arguments, turn them into eventing objects (a
 * tile name, a reduced URL, or a device config or connect task), attach a context from
 * CreateContext, and post the result through AutoTracker.Instance.PostEventAsync. Every method
 * runs inside a Log.TraceMethod scope and catches all exceptions into ReportException, so callers
 * never see a throw. Invalid input is reported by the validators, and the method then returns
 * without posting anything. Device config and connect work in two steps. The Initiated call posts
 * a start event and returns a handle holding the task object. The matching Completed call takes
 * the task back out of that handle, posts the completion event and clears the handle's reference.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Taldevia.PCL.Core;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Eventing.EventingActors;
using Taldevia.PCL.Eventing.EventingObjects;
using Taldevia.PCL.Eventing.EventingTasks;
using Taldevia.PCL.Tracking;
using System.Threading.Tasks;

namespace Taldevia
{
    public partial class Api
    {
        /// <summary>
        /// User has tapped/clicked a tile control.
        /// </summary>
        /// <param name="flow">pops in elm readers</param>
        /// <param name="screenPath">for nested readers within readers</param>
        /// <param name="screenName">asset display file name referenced in App Builder</param>
        /// <param name="mode">View - normal/freeform view; Sheet - bottom sheet view (iOS only); Banner - banner view (iOS only);</param>
        /// <param name="controlName">name of the control within the reader that was clicked.</param>
        /// <param name="localContext"></param>
        /// <param name="globalContext"></param>
        public async Task TileClickedAsync(string flow,
                                           string screenPath,
                                           string screenName,
                                           string mode,
                                           string controlName,
                                           IDictionary<string, string> localContext,
                                           string globalContext)
        {
            // Anything thrown by validation, object construction or posting lands in the catch
            // below, so the returned Task completes normally instead of faulting.
            try
            {
                // The trace line records localContext only by its size through SafeSize. The
                // string arguments go through SafeEnquote, so a null value is still formatted into
                // the trace line.
                using (Log.TraceMethod($"flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}, mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
                {

                    // The single & (not &&) evaluates every validator even after one fails, so
                    // every bad argument is reported in a single call rather than only the first
                    // one.
                    bool isValid = true;

                    //all args must be validated before usage
                    isValid &=
                        ValidateOptionalArg(flow                 , nameof(flow)              , RegexFlow              , nameof(TileClickedAsync))&
                        ValidateOptionalArg(screenPath           , nameof(screenPath)        , RegexScreenPath        , nameof(TileClickedAsync))&
                        ValidateRequiredArg(screenName           , nameof(screenName)        , RegexScreenName        , nameof(TileClickedAsync))&
                        ValidateOptionalArg(mode                 , nameof(mode)              , RegexMode              , nameof(TileClickedAsync))&
                        ValidateRequiredArg(controlName          , nameof(controlName)       , RegexControlName       , nameof(TileClickedAsync))&
                        ValidateOptionalArg(globalContext        , nameof(globalContext)     , RegexGlobalContext     , nameof(TileClickedAsync));

                    // On any validation failure the click is silently dropped: nothing is built or
                    // posted. The validators have already reported the reason.
                    if (!isValid) { return; }

                    //use validated args to create the object
                    var eventingTileName = string.Empty;

                    // The tile name is built as a path: an optional flow segment, an optional
                    // screenPath, then screenName, an optional mode suffix and the control after
                    // '#'. For example flow "main", screenPath "a/b", screenName "Home", mode
                    // "Sheet", controlName "Btn" gives "/main.flow/a/b/Home-Sheet#Btn". With only
                    // the required parts it gives "/Home#Btn".
                    if (!string.IsNullOrEmpty(flow))
                    {
                        // The ".flow" suffix marks this segment as the flow, so it stays
                        // distinguishable from the screenPath segments that may follow it.
                        eventingTileName += "/" + flow + ".flow";
                    }
                    if (!string.IsNullOrEmpty(screenPath))
                    {
                        eventingTileName += "/" + screenPath;
                    }
                    // screenName and controlName are appended unconditionally because both passed
                    // ValidateRequiredArg above.
                    eventingTileName += "/" + screenName;

                    if (!string.IsNullOrEmpty(mode))
                    {
                        // Mode is attached with '-' to the screen name rather than as its own path
                        // segment, so "Home" viewed as a sheet becomes "Home-Sheet".
                        eventingTileName += "-" + mode;
                    }

                    eventingTileName += "#" + controlName;


                    var eventingTile = new EventingTile(eventingTileName);

                    // localContext is not regex-checked in this method; it is handed to
                    // CreateContext as given, together with the validated globalContext.
                    var eventContext = CreateContext(localContext, globalContext);

                    var eventingEvent = EventingUser.Clicked(eventingTile, eventContext);

                    // ConfigureAwait(false) skips resuming on the caller's context; nothing after
                    // the await needs it.
                    await AutoTracker.Instance.PostEventAsync(eventingEvent).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported and swallowed here, so a tracking failure never
                // propagates into the app's click handling.
                ReportException(ex);
            }
        }


        /// <summary>
        /// Indicate that a URL has been launched.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="localContext"></param>
        /// <param name="globalContext"></param>
        public async Task UrlLaunchedAsync(Uri url,
                                           IDictionary<string, string> localContext,
                                           string globalContext)
        {
            // Same pattern as TileClickedAsync: any exception is reported in the catch block
            // instead of being thrown to the caller.
            try
            {
                using (Log.TraceMethod($"url: {url?.ToString() ?? "(null)"}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
                {
                    // The URL is reduced before validation, so the regex is checked against, and
                    // the event carries, only the reduced form. A null url gives null here, which
                    // then goes to the required-argument check.
                    var urlNoPii = UrlNoPii(url);

                    bool isValid = true;
                    //all args must be validated before usage
                    isValid &= ValidateRequiredArg(urlNoPii , nameof(urlNoPii) , RegexUrlNoQuery  , nameof(UrlLaunchedAsync));
                    // globalContext is optional, but when present it must match
                    // RegexGlobalContext, or the whole call is dropped.
                    isValid &= ValidateOptionalArg(globalContext , nameof(globalContext) , RegexGlobalContext , nameof(UrlLaunchedAsync));

                    if (!isValid) { return; }

                    var eventingUrl = new EventingUrl(urlNoPii);

                    var eventContext = CreateContext(localContext, globalContext);

                    // EventingApp.Launched marks this as a URL launched by the app.
                    // UrlLoadedInWebControlAsync differs only in posting EventingDevice.Displayed
                    // instead.
                    var eventingEvent = EventingApp.Launched(eventingUrl, eventContext);

                    await AutoTracker.Instance.PostEventAsync(eventingEvent).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // A failure here is reported and swallowed, so launching the URL is not affected
                // by tracking errors.
                ReportException(ex);
            }
        }


        /// <summary>
        /// Indicate that a URL has been loaded in a web control.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="localContext"></param>
        /// <param name="globalContext"></param>
        public async Task UrlLoadedInWebControlAsync(Uri url,
                                                     IDictionary<string, string> localContext,
                                                     string globalContext)
        {
            // Wrapped like the other calls so a failure to track a web-control load never throws
            // to the caller.
            try
            {
                using (Log.TraceMethod($"url: {url?.ToString() ?? "(null)"}, localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
                {
                    // Stripped and checked exactly as in UrlLaunchedAsync.
                    var urlNoPii = UrlNoPii(url);

                    // Both checks run even if the first fails, because &= on a bool does not
                    // short-circuit the right-hand call.
                    bool isValid = true;
                    //all args must be validated before usage
                    isValid &= ValidateRequiredArg(urlNoPii , nameof(urlNoPii) , RegexUrlNoQuery  , nameof(UrlLoadedInWebControlAsync));
                    isValid &= ValidateOptionalArg(globalContext , nameof(globalContext) , RegexGlobalContext , nameof(UrlLoadedInWebControlAsync));

                    if (!isValid) { return; }

                    var eventingUrl = new EventingUrl(urlNoPii);

                    var eventContext = CreateContext(localContext, globalContext);

                    // Displayed is used here instead of Launched, which separates in-control page
                    // loads from app launches of the same URL.
                    var eventingEvent = EventingDevice.Displayed(eventingUrl, eventContext);

                    await AutoTracker.Instance.PostEventAsync(eventingEvent).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }


        /// <summary>
        /// Keeps only scheme, host, port and path of url; null stays null.
        /// </summary>
        private static string UrlNoPii(Uri url)
        {
            // GetComponents with only these four flags drops user info, query and fragment. For
            // example, a URL ending in "/a/b?q=1#f" is reduced to its scheme, host, any port and
            // "/a/b". UriEscaped keeps the result in escaped form.
            return url?.GetComponents(UriComponents.Host | UriComponents.Path | UriComponents.Port | UriComponents.Scheme, UriFormat.UriEscaped);
        }



        /// <summary>
        /// Start device config task and return the user with a taskHandle that is later passed to DeviceConfigCompletedAsync.
        /// </summary>
        /// <param name="localContext"></param>
        /// <param name="globalContext"></param>
        /// <returns>taskHandle</returns>
        public async Task<DeviceConfigTaskHandle> DeviceConfigInitiatedAsync(IDictionary<string, string> localContext,
                                                                             string globalContext)
        {
            // This default handle is what the caller receives on invalid input or on an exception.
            // Its InitiatedEventingTask is never assigned, so a later DeviceConfigCompletedAsync
            // with it fails the task check and is reported.
            DeviceConfigTaskHandle taskHandle = default(DeviceConfigTaskHandle);
            try
            {
                using (Log.TraceMethod($"localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
                {

                    bool isValid = true;

                    //all args must be validated before usage
                    isValid &=
                        ValidateOptionalArg(globalContext        , nameof(globalContext)     , RegexGlobalContext     , nameof(DeviceConfigInitiatedAsync));

                    // Invalid globalContext aborts before any task or event exists; the caller
                    // gets the empty default handle.
                    if (!isValid) { return taskHandle; }


                    //use validated args to create the object
                    var eventContext = CreateContext(localContext, globalContext);
                    // The context is bound to the task at creation, so the later completion event
                    // is produced by this same task object.
                    var deviceConfigTask = new DeviceConfigTask(eventContext);

                    // The task produces its own Initiated event, which keeps start and completion
                    // tied to one DeviceConfigTask instance.
                    var eventingEvent = deviceConfigTask.Initiated();
                    await AutoTracker.Instance.PostEventAsync(eventingEvent).ConfigureAwait(false);

                    // The task is stored only after the Initiated event has been posted; if
                    // posting throws, the returned handle carries no task.
                    taskHandle.InitiatedEventingTask = deviceConfigTask;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
            return taskHandle;
        }


        /// <summary>
        /// Indicate that the device config task has completed.
        /// </summary>
        /// <param name="taskHandle">result of the DeviceConfigInitiated call</param>
        /// <param name="taskResult"></param>
        /// <param name="settingType">specifies the setting that was configured</param>
        public async Task DeviceConfigCompletedAsync(DeviceConfigTaskHandle taskHandle,
                                                     string taskResult,
                                                     ConfigurationSettingType settingType)
        {
            try
            {
                using (Log.TraceMethod($"taskHandle: {taskHandle}, taskResult: {SafeEnquote(taskResult)}, setting: {settingType}"))
                {
                    bool isValid = true;

                    // The 'as' cast turns both a missing task and a task of another type into
                    // null, so each ends up in the same validation error.
                    var deviceConfigTask = taskHandle.InitiatedEventingTask as DeviceConfigTask;
                    if (deviceConfigTask == null)
                    {
                        // The handle error is folded into isValid instead of returning at once, so
                        // taskResult and settingType are still checked and reported in the same
                        // call.
                        isValid &= ReportValidationErr($"null or invalid {nameof(taskHandle)} arg");
                    }

                    //all args must be validated before usage
                    isValid &=
                        ValidateRequiredArg(taskResult        , nameof(taskResult)     , RegexTaskResult     , nameof(DeviceConfigCompletedAsync));

                    // Enum.IsDefined rejects values cast from integers that match no declared
                    // member, e.g. (ConfigurationSettingType)999, before they reach ToInternal.
                    if (!Enum.IsDefined(typeof(ConfigurationSettingType), settingType))
                    {
                        isValid &= ReportValidationErr($"invalid {nameof(settingType)} arg: {settingType}");
                    }


                    // Any failed check means no completion event is posted, and the handle keeps
                    // its task reference.
                    if (!isValid) { return; }

                    // ToInternal converts the public setting enum into the type
                    // DeviceConfigTaskDetails takes; only values that passed IsDefined reach it.
                    var deviceConfigTaskDetails = new DeviceConfigTaskDetails(ToInternal(settingType));

                    var eventingEvent = deviceConfigTask.Completed(taskResult, deviceConfigTaskDetails);
                    await AutoTracker.Instance.PostEventAsync(eventingEvent).ConfigureAwait(false);
                    // The handle's task reference is cleared only after a successful post; if
                    // Completed or posting throws, it is left set.
                    taskHandle.InitiatedEventingTask = null;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }


        /// <summary>
        /// Start connect task and return the user with a taskHandle that is later passed to ConnectCompletedAsync.
        /// </summary>
        /// <param name="localContext"></param>
        /// <param name="globalContext"></param>
        /// <returns>taskHandle</returns>
        public async Task<DeviceConnectTaskHandle> DeviceConnectInitiatedAsync(IDictionary<string, string> localContext,
                                                                               string globalContext)
        {
            // Same default-handle rule as DeviceConfigInitiatedAsync: it is returned unchanged on
            // invalid input or an exception.
            DeviceConnectTaskHandle taskHandle = default(DeviceConnectTaskHandle);
            try
            {
                using (Log.TraceMethod($"localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
                {

                    bool isValid = true;

                    //all args must be validated before usage
                    isValid &=
                        ValidateOptionalArg(globalContext        , nameof(globalContext)     , RegexGlobalContext     , nameof(DeviceConnectInitiatedAsync));

                    if (!isValid) { return taskHandle; }


                    //use validated args to create the object
                    var eventContext = CreateContext(localContext, globalContext);
                    // A DeviceConnectTask carries its EventContext, which
                    // DeviceConnectCompletedAsync later extends before posting the completion.
                    var deviceConnectTask = new DeviceConnectTask(eventContext);

                    var eventingEvent = deviceConnectTask.Initiated();
                    await AutoTracker.Instance.PostEventAsync(eventingEvent).ConfigureAwait(false);

                    // Assigned only after the Initiated event posts, so a failed post leaves the
                    // handle without a task.
                    taskHandle.InitiatedEventingTask = deviceConnectTask;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
            return taskHandle;
        }


        /// <summary>
        /// Indicate that the device connect task has completed.
        /// </summary>
        /// <param name="taskHandle">result of the DeviceConnectInitiated call</param>
        /// <param name="taskResult"></param>
        /// <param name="scenarioType">specifies the scenario that was configured</param>
        /// <param name="methodType">specifies the method that was configured</param>
        public async Task DeviceConnectCompletedAsync(DeviceConnectTaskHandle taskHandle,
                                                     string taskResult,
                                                     ConnectionScenarioType scenarioType,
                                                     ConnectionMethodType methodType)
        {
            try
            {
                // The handle and both enums are formatted directly into the trace text.
                using (Log.TraceMethod($"taskHandle: {taskHandle}, taskResult: {SafeEnquote(taskResult)}, scenarioType: {scenarioType}, method: {methodType}"))
                {
                    bool isValid = true;

                    var deviceConnectTask = taskHandle.InitiatedEventingTask as DeviceConnectTask;
                    // When a task exists and _globalContext is set, its value is added under
                    // "_dev_modelname" to the task's global context. This happens before the
                    // remaining checks, so it is added even if validation later fails.
                    if (deviceConnectTask != null && _globalContext != null) { deviceConnectTask.EventContext.AddToGlobalContext("_dev_modelname", _globalContext); }
                    if (deviceConnectTask == null)
                    {
                        isValid &= ReportValidationErr($"null or invalid {nameof(taskHandle)} arg");
                    }

                    //all args must be validated before usage
                    isValid &=
                        ValidateRequiredArg(taskResult        , nameof(taskResult)     , RegexTaskResult     , nameof(DeviceConnectCompletedAsync));

                    // Both enum checks run independently, so an undefined scenario and an
                    // undefined method are each reported in one call.
                    if (!Enum.IsDefined(typeof(ConnectionScenarioType), scenarioType))
                    {
                        isValid &= ReportValidationErr($"invalid {nameof(scenarioType)} arg: {scenarioType}");
                    }

                    if (!Enum.IsDefined(typeof(ConnectionMethodType), methodType))
                    {
                        isValid &= ReportValidationErr($"invalid {nameof(methodType)} arg: {methodType}");
                    }


                    // Nothing is posted unless the task, taskResult and both enum values all
                    // passed.
                    if (!isValid) { return; }

                    // Each public enum is converted by its own ToInternal overload before building
                    // the details object.
                    var deviceConnectTaskDetails = new DeviceConnectTaskDetails(ToInternal(scenarioType), ToInternal(methodType));

                    var eventingEvent = deviceConnectTask.Completed(taskResult, deviceConnectTaskDetails);
                    await AutoTracker.Instance.PostEventAsync(eventingEvent).ConfigureAwait(false);
                    // The handle's task reference is cleared only after the completion event was
                    // posted without throwing.
                    taskHandle.InitiatedEventingTask = null;
                }
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
        }
    }
}
