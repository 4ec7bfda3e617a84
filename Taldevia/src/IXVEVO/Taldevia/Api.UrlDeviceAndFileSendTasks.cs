namespace IXVEVO.Taldevia {
  using System;
  using System.IO;
  using System.Linq;
  using System.Collections.Generic;
  using System.Runtime.CompilerServices;
  using System.Collections.Concurrent;
  using System.Threading.Tasks;

  using PCLStorage;
  using Newtonsoft.Json;
    
  using IXVEVO.LF.Core;

  using Taldevia.PCL.Core ;
  using Taldevia.PCL.Core.RestApi;

  using Taldevia.PCL.Eventing ;
  using Taldevia.PCL.Eventing.EventingObjects ;
  using Taldevia.PCL.Eventing.EventingTasks ;
  using Taldevia.PCL.Eventing.EventingActors ;
  using Taldevia.PCL.Eventing.Serialization ;

  using Taldevia.PCL.Model;
  using Taldevia.PCL.Tracking ;

  /// <summary>
  /// IXVEVO Print and Share API
  /// </summary>
  public partial class Api {

    /// <summary>
    /// Logs that the indicated URL (Universal Resource Locator) has just been launched by this client app.
    /// </summary>
    /// <param name="url">
    /// The URL that has just been launched by this client app.
    /// </param>
    /// <param name="localContext">
    /// An optional set of localized key-value-pair arguments that supplements the URL being launched.
    /// </param>
    /// <param name="globalContext">
    /// An optional comma-separated list of lower-case tags that can be used to categorize this URL launch (eg, OEM-name, model-name, serial-number or locale).
    /// </param>
    public static async Task UrlLaunchedAsync(Uri url, IDictionary<string, string> localContext=null, string globalContext= null) {
      using ( Log.TraceMethod(string.Format("url: {0}, localContext: {1}, globalContext: {2}",
        url==null? "(null)": url.ToString(), SafeSize(localContext), SafeEnquote(globalContext)),
        "UrlLaunchedAsync")) {

        try {
          // Only the scheme, host, port and path are kept, so any query string, fragment or user
          // info is dropped before anything is sent. A null url yields null here, which the
          // required-argument check below reports.
          string urlNoPii = url?.GetComponents(   UriComponents.Scheme |
                                                  UriComponents.Host |
                                                  UriComponents.Port |
                                                  UriComponents.Path,
                                                  UriFormat.UriEscaped) ;

                                               bool isValid=true;
          // Each check is combined with &= rather than &&, so every check runs and every invalid
          // argument is reported, not just the first.
          isValid &= ValidateRequiredArg(urlNoPii, "urlNoPii", RegexUrlNoQuery);
          isValid &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
          if ( isValid) {
            var eventUrl= new EventingUrl(urlNoPii, null) ;
            var context= CreateContext(localContext, globalContext) ;
            var evt= EventingApp.Launched(eventUrl, context) ;
            // The event is posted only when every argument passed validation. Otherwise the launch
            // is not recorded, and the failures show up only through validation reporting.
            await AutoTracker.Instance.PostEventAsync(evt);
          }
        } catch (Exception e) {
          // Every failure is reported and swallowed here, so tracking can never throw into the
          // calling app.
          ReportException(e);
        }
      }
    }
  
    /// <summary>
    /// Logs the completion of a previously-initiated <c>DeviceCompletionTask</c>.
    /// </summary>
    /// <param name="taskHandle">
    /// A <see cref="DeviceConfigTaskHandle"/> instance that was returned from a previous call to DeviceConfigInitiatedAsync. This is
    /// necessary to ensure the "initiated" and "completed" events are properly correlated.
    /// </param>
    /// <param name="taskResult">
    /// A <see cref="string"/> with completion status. Can be "success" or "failure";    
    /// </param>
    /// <param name="settingType">
    /// A <see cref="ConfigurationSettingType"/> with the particulat type of configuration setting that was changed.
    /// </param>
    public async Task DeviceConfigCompletedAsync(DeviceConfigTaskHandle taskHandle, 
                                                 string taskResult, ConfigurationSettingType settingType=ConfigurationSettingType.Unknown) {
      using (Log.TraceMethod(string.Format("taskHandle: {0}, taskResult: {1}, setting: {2}",
        taskHandle, SafeEnquote(taskResult), settingType), "DeviceConfigCompletedAsync")) {
        try {
                                                  bool isValid= true;
          // The "as" cast gives null both for a handle that never received a task and for one
          // holding a different task type. A handle whose task was cleared by an earlier
          // completion also gives null, so completing twice is rejected.
          var task= taskHandle.InitiatedEventingTask as DeviceConfigTask;
          if (           task==null)              isValid &= ReportValidationErr("null or invalid taskHandle arg");
          isValid &= ValidateRequiredArg(taskResult, "taskResult", RegexTaskResult);
          // Enum.IsDefined rejects integers cast to the enum that match no named member. Unknown
          // is still accepted.
          if (!Enum.IsDefined(typeof(ConfigurationSettingType), settingType)) isValid &= ReportValidationErr(
                                                                string.Format("invalid settingType arg: {0}", settingType));
          if (isValid) {
            var details= new DeviceConfigTaskDetails(settingType: ToInternal(settingType));
            // The completed event is built from the task created at initiation, which lets the
            // tracking service pair it with the matching "initiated" event.
            var @event= task.Completed(taskResult, details) ;

            await AutoTracker.Instance.PostEventAsync(@event);
            // The handle is cleared only after a successful post. If validation fails or posting
            // throws, the handle keeps its task and the completion can be retried. Once it
            // succeeds, a second completion with the same handle is rejected.
            taskHandle.InitiatedEventingTask= null ;
          }
                        
        } catch (Exception e) {
          // Failures are reported, not thrown. The handle is left unchanged in that case.
          ReportException(e);
        }
      }
    }

    /// <summary>
    /// Logs the initiation of a Device Configuration task.
    /// </summary>
    /// <returns>
    /// A <see cref="DeviceConfigTaskHandle"/> instance that must be passed to any subsequent call to DeviceConfigCompletedAsync to ensure
    /// the "initiated" and "completed" events are properly correlated.
    /// </returns>
    /// <param name="localContext">
    /// An optional set of localized key-value-pair arguments that supplements the initiated task.
    /// </param>
    /// <param name="globalContext">
    /// An optional comma-separated list of lower-case tags that can be used to categorize this task initiation (eg, OEM-name, model-name, serial-number or locale).
    /// </param>
    public async Task<DeviceConfigTaskHandle> DeviceConfigInitiatedAsync(IDictionary<string, string> localContext= null, string globalContext= null) {
      // This starts without a task. If validation fails or posting throws, the caller gets back a
      // handle with no task, and a later completion reports it as invalid instead of sending an
      // unpaired event.
      DeviceConfigTaskHandle taskHandle = default(DeviceConfigTaskHandle);
      using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}", 
        SafeSize(localContext), SafeEnquote(globalContext)), "DeviceConfigInitiatedAsync")) {

        try {
          bool isValid= true;
          isValid &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
          if ( isValid) {
            var context= CreateContext(localContext, globalContext) ;
            // Each initiation creates a new task, so every start gets its own pairing with exactly
            // one completion.
            var task= new DeviceConfigTask(context) ;
            var evt= task.Initiated() ; 
            await AutoTracker.Instance.PostEventAsync(evt);
            // The task is attached only after the "initiated" event has been posted. A completion
            // therefore can never refer to a start that was not sent.
            taskHandle.InitiatedEventingTask= task ;
          }
          
        } catch (Exception e) {
          ReportException(e);
        }
      }                                                
      return taskHandle;
    }

    /// <summary>
    /// Logs the completion of a previously-initiated <c>DeviceConnectTask</c>.
    /// </summary>
    /// <param name="taskHandle">
    /// A <see cref="DeviceConnectTaskHandle"/> instance that was returned from a previous call to DeviceConnectInitiatedAsync. This is
    /// necessary to ensure the "initiated" and "completed" events are properly correlated.
    /// </param>
    /// <param name="taskResult">
    /// A <see cref="string"/> with completion status. Can be "success" or "failure";    
    /// </param>
    /// <param name="scenarioType">
    /// A <see cref="ConnectionScenarioType"/> with the particular scenario under which the device is connecting to the printer.
    /// </param>
    /// <param name="methodType">
    /// A <see cref="ConnectionMethodType"/> with the particular protocol and/or connection metho with which the device is connecting to the printer.
    /// </param>
    public async Task DeviceConnectCompletedAsync(DeviceConnectTaskHandle taskHandle, 
                                                  string taskResult, 
                                                  ConnectionScenarioType scenarioType = ConnectionScenarioType.Unknown, 
                                                  ConnectionMethodType methodType = ConnectionMethodType.Unknown) {
      using (Log.TraceMethod(string.Format("taskHandle: {0}, taskResult: {1}, scenarioType: {2}, method: {3}",
        taskHandle, SafeEnquote(taskResult), scenarioType, methodType), "DeviceConnectCompletedAsync")) {
        try {
                                                  bool isValid= true;
          // This is the same pairing rule as for device configuration. The handle must hold a
          // DeviceConnectTask from DeviceConnectInitiatedAsync that has not yet been completed.
          var task= taskHandle.InitiatedEventingTask as DeviceConnectTask;
          if (           task==null)              isValid &= ReportValidationErr("null or invalid taskHandle arg");
          isValid &= ValidateRequiredArg(taskResult, "taskResult", RegexTaskResult);
          // Both enum arguments are checked independently, so an invalid scenario and an invalid
          // method are both reported in one call.
          if (!Enum.IsDefined(typeof(ConnectionScenarioType), scenarioType)) isValid &= ReportValidationErr(
                                                                             string.Format("invalid scenarioType arg: {0}", scenarioType));
          if (!Enum.IsDefined(typeof(ConnectionMethodType), methodType))     isValid &= ReportValidationErr(
                                                                             string.Format("invalid methodType arg: {0}", methodType));
          if (isValid) {
            var details= new DeviceConnectTaskDetails(scenarioType: ToInternal(scenarioType), method: ToInternal(methodType));
            var @event= task.Completed(taskResult, details) ;

            await AutoTracker.Instance.PostEventAsync(@event);
            // The handle is cleared only after a successful post, so a rejected or failed
            // completion leaves it usable for another attempt.
            taskHandle.InitiatedEventingTask= null ;
          }
          
        } catch (Exception e) {
          ReportException(e);
        }
      }
    }

    /// <summary>
    /// Logs the initiation of a Device Connection task.
    /// </summary>
    /// <returns>
    /// A <see cref="DeviceConnectTaskHandle"/> instance that must be passed to any subsequent call to DeviceConnectCompletedAsync to ensure
    /// the "initiated" and "completed" events are properly correlated.
    /// </returns>
    /// <param name="localContext">
    /// An optional set of localized key-value-pair arguments that supplements the initiated task.
    /// </param>
    /// <param name="globalContext">
    /// An optional comma-separated list of lower-case tags that can be used to categorize this task initiation (eg, OEM-name, model-name, serial-number or locale).
    /// </param>
    public async Task<DeviceConnectTaskHandle> DeviceConnectInitiatedAsync(  IDictionary<string, string> localContext = null, 
                                                                             string globalContext = null) {
      // If initiation does not get as far as posting, the returned handle carries no task, and
      // completing it is reported as invalid.
      DeviceConnectTaskHandle taskHandle = default(DeviceConnectTaskHandle);
      using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}", 
        SafeSize(localContext), SafeEnquote(globalContext)), "DeviceConnectInitiatedAsync")) {

        try {
          bool isValid= true;
          isValid &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
          if ( isValid) {
            var context= CreateContext(localContext, globalContext) ;
            var task= new DeviceConnectTask(context) ;
            var evt= task.Initiated() ; 
            await AutoTracker.Instance.PostEventAsync(evt);
            // The task is attached only after the "initiated" event has been posted.
            taskHandle.InitiatedEventingTask= task ;
          }
          
        } catch (Exception e) {
          ReportException(e);
        }
      }                                                
      return taskHandle;
    }

    /// <summary>
    /// Logs the completion of a previously-initiated <c>FileSendToTask</c>.
    /// </summary>
    /// <param name="taskHandle">
    /// A <see cref="FileSendToTaskHandle"/> instance that was returned from a previous call to FileSendToInitiatedAsync. This is
    /// necessary to ensure the "initiated" and "completed" events are properly correlated.
    /// </param>
    /// <param name="taskResult">
    /// A <see cref="string"/> with completion status. Can be "success" or "failure";    
    /// </param>
    /// <param name="shortcutType">
    /// A <see cref="FileShortcutType"/> with the particular kind of shortcut used.
    /// </param>
    /// <param name="shortcutVarianceType">
    /// A <see cref="FileShortcutVarianceType"/> with the particular kind of shortcut variance; ie, whether the user indicates the destination first, or the file first.
    /// </param>
    /// <param name="mimeType">
    /// A <see cref="FileMimeType"/> with the actual file's mime-type value.
    /// </param>
    /// <param name="destinationType">
    /// A <see cref="FileDestinationType"/> with the type of destination being sent to.
    /// </param>
    /// <param name="pages">
    /// A <see cref="int"/> with the number of pages being sent to the printer. Non-document files (like photos) are counted as a page. Non-print files (like vcards) should indicate zero.
    /// </param>
    public async Task FileSendToCompletedAsync(  FileSendToTaskHandle taskHandle, 
                                                 string taskResult, 
                                                 FileShortcutType shortcutType = FileShortcutType.Unknown,
                                                 FileShortcutVarianceType shortcutVarianceType = FileShortcutVarianceType.Unknown,
                                                 FileMimeType mimeType=FileMimeType.Unknown,
                                                 FileDestinationType destinationType=FileDestinationType.Unknown,
                                                 int pages= 1) {
      using (Log.TraceMethod(string.Format("taskHandle: {0}, taskResult: {1}, shortcutType: {2}, shortcutVarianceType: {3}, mimeType: {4}, destination: {5}, pages: {6}",
        taskHandle, SafeEnquote(taskResult), shortcutType, shortcutVarianceType, mimeType, destinationType, pages), "FileSendToCompletedAsync")) {
        try {
                                                  bool isValid= true;
          // The handle must hold a FileSendToTask from FileSendToInitiatedAsync that has not yet
          // been completed.
          var task= taskHandle.InitiatedEventingTask as FileSendToTask;
          if (           task==null)              isValid &= ReportValidationErr("null or invalid taskHandle arg");
          isValid &= ValidateRequiredArg(taskResult, "taskResult", RegexTaskResult);
          if (!Enum.IsDefined(typeof(FileShortcutType), shortcutType)) isValid &= ReportValidationErr(
                                                                       string.Format("invalid shortcutType arg: {0}", shortcutType));
          if (!Enum.IsDefined(typeof(FileShortcutVarianceType), shortcutVarianceType)) isValid &= ReportValidationErr(
                                                                                       string.Format("invalid shortcutVarianceType arg: {0}", shortcutVarianceType));
          if (!Enum.IsDefined(typeof(FileMimeType), mimeType))               isValid &= ReportValidationErr(
                                                                             string.Format("invalid mimeType arg: {0}", mimeType));
          if (!Enum.IsDefined(typeof(FileDestinationType), destinationType))  isValid &= ReportValidationErr(
                                                                             string.Format("invalid destinationType arg: {0}", destinationType));
          // Zero pages is accepted because non-print files such as vcards are reported with zero.
          // A photo counts as one page, and only negative counts are rejected.
          if ( pages < 0)                                                    isValid &= ReportValidationErr(
                                                                             string.Format("invalid pages arg: {0}", pages));
          // All six checks have run by this point, so every bad argument has already been reported
          // before the event is built.
          if (isValid) {
            var details= new FileSendToTaskDetails(shortcutType: ToInternal(shortcutType), shortcutVariance: ToInternal(shortcutVarianceType), 
                                                   mimeType: ToInternal(mimeType), destination: ToInternal(destinationType), pages: pages);
            var @event= task.Completed(taskResult, details) ;

            await AutoTracker.Instance.PostEventAsync(@event);
            // Cleared only after the completion is posted, as in the device completions, so a
            // rejected file-send completion can be retried with the same handle.
            taskHandle.InitiatedEventingTask= null ;
          }
          
        } catch (Exception e) {
          // Failures are reported and swallowed, so the caller never sees an exception from
          // tracking.
          ReportException(e);
        }
      }
    }

    /// <summary>
    /// Logs the initiation of a FileSendTo task.
    /// </summary>
    /// <returns>
    /// A <see cref="FileSendToTaskHandle"/> instance that must be passed to any subsequent call to FileSendToCompletedAsync to ensure
    /// the "initiated" and "completed" events are properly correlated.
    /// </returns>
    /// <param name="localContext">
    /// An optional set of localized key-value-pair arguments that supplements the initiated task.
    /// </param>
    /// <param name="globalContext">
    /// An optional comma-separated list of lower-case tags that can be used to categorize this task initiation (eg, OEM-name, model-name, serial-number or locale).
    /// </param>
    public async Task<FileSendToTaskHandle> FileSendToInitiatedAsync(  IDictionary<string, string> localContext = null, 
                                                                       string globalContext = null) {
      // The handle starts without a task. It receives one only if the "initiated" event is posted
      // successfully.
      FileSendToTaskHandle taskHandle = default(FileSendToTaskHandle);
      using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}", 
        SafeSize(localContext), SafeEnquote(globalContext)), "FileSendToInitiatedAsync")) {

        try {
          bool isValid= true;
          isValid &= ValidateOptionalArg(globalContext, "globalContext", RegexGlobalContext);
          if ( isValid) {
            var context= CreateContext(localContext, globalContext) ;
            var task= new FileSendToTask(context) ;
            var evt= task.Initiated() ; 
            await AutoTracker.Instance.PostEventAsync(evt);
            // The task is attached only after a successful post, so a failed start yields a handle
            // that FileSendToCompletedAsync rejects.
            taskHandle.InitiatedEventingTask= task ;
          }
          
        } catch (Exception e) {
          ReportException(e);
        }
      }                                                
      return taskHandle;
    }
  }
}
