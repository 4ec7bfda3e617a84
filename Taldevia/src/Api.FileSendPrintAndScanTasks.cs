namespace Taldevia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Taldevia.PCL.Core.RestApi;
    using Taldevia.PCL.Eventing;
    using Taldevia.PCL.Eventing.EventingTasks;
    using Taldevia.PCL.Tracking;

    public partial class Api
    {
        /// <summary>
        /// Signals that a File Send To Task has ended.
        /// 
        /// Call either this method or FileSendToEndedAsync() to end a File Send To Task that started sending 
        /// a file from a source or intermediate device.
        /// 
        /// Call one of the above two methods that corresponds to the call
        /// of FileSendToInitiatedAsync() that initiated this task.
        /// 
        /// </summary>
        /// 
        /// <param name="taskHandle"> Reference to an existing task </param>
        /// <param name="taskResult"> Task Result </param>
        /// <param name="shortcutType"> File shortcut type </param>
        /// <param name="shortcutVarianceType"> File shortcut variance type </param>
        /// <param name="mimeType"> File MIME type </param>
        /// <param name="destinationType"> File destination type </param>
        /// <param name="pages"> Count of pages </param>
        /// 
        public async Task FileSendToCompletedAsync(
            FileSendToTaskHandle taskHandle,
            string taskResult,
            FileShortcutType shortcutType,
            FileShortcutVarianceType shortcutVarianceType,
            FileMimeType mimeType,
            FileDestinationType destinationType,
            int pages)
        {
            // Every failure, including one thrown while posting, is caught below, so the returned
            // task always completes normally and the caller never sees an error.
            try
            {
                using (Log.TraceMethod(
                    string.Format(
                        "taskHandle: {0}, taskResult: {1}, shortcutType: {2}, shortcutVarianceType: {3}, " +
                            "mimeType: {4}, destination: {5}, pages: {6}",
                        taskHandle,
                        SafeEnquote(taskResult),
                        shortcutType,
                        shortcutVarianceType,
                        mimeType,
                        destinationType,
                        pages)))
                {
                    // Validate args.

                    Boolean @continue = true;

                    // `as` yields null both when no task was stored and when the handle holds a
                    // different task type, so both cases are rejected by the same check.
                    FileSendToTask task = taskHandle.InitiatedEventingTask as FileSendToTask;
                    if (task == null)
                    {
                        // `&=` on bool does not short-circuit, so every check below still runs and
                        // each bad argument is reported, not just the first.
                        @continue &= ReportValidationErr("null or invalid taskHandle arg");
                    }
                    // taskResult is required; a null or non-matching value fails here and blocks
                    // the completion event.
                    @continue &= ValidateRequiredArg(taskResult, nameof(taskResult), RegexTaskResult);
                    // Enum.IsDefined rejects integers cast to the enum that match no named member,
                    // so such values never reach ToInternal.
                    if (!Enum.IsDefined(typeof(FileShortcutType), shortcutType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid shortcutType arg: {0}", shortcutType));
                    }
                    if (!Enum.IsDefined(typeof(FileShortcutVarianceType), shortcutVarianceType))
                    {
                        @continue &= ReportValidationErr(
                            string.Format("invalid shortcutVarianceType arg: {0}", shortcutVarianceType));
                    }
                    if (!Enum.IsDefined(typeof(FileMimeType), mimeType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid mimeType arg: {0}", mimeType));
                    }
                    if (!Enum.IsDefined(typeof(FileDestinationType), destinationType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid destinationType arg: {0}", 
                            destinationType));
                    }
                    // Zero pages is accepted; only negative counts are rejected.
                    if (pages < 0)
                    {
                        @continue &= ReportValidationErr(string.Format("invalid pages arg: {0}", pages));
                    }
                    
                    // When false, no event is posted, but the handle is still cleared below.
                    if (@continue)
                    {
                        var details = new FileSendToTaskDetails(
                            ToInternal(shortcutType),
                            ToInternal(shortcutVarianceType),
                            ToInternal(mimeType),
                            ToInternal(destinationType),
                            pages);

                        // task is non-null here, because a null task already set @continue to
                        // false.
                        var @event = task.Completed(taskResult, details);

                        // Awaited inside the try, so a posting failure is reported by the catch
                        // and skips clearing the handle.
                        await AutoTracker.Instance.PostEventAsync(@event);
                    }

                    // Runs whether or not validation passed, so a completion call with bad
                    // arguments still ends the task, and a second completion on the same handle is
                    // rejected as a null taskHandle.
                    taskHandle.InitiatedEventingTask = null;
                }
            }
            catch (Exception e)
            {
                // Reported, not rethrown, which matches the rule that errors never pass back to
                // the caller.
                ReportException(e);
            }

            return;
        }

        /// <summary>
        /// Signals that a File Send To Task has started.
        /// 
        /// Call either this method or FileSendToInitiatedAsync() to indicate that
        /// this device is sending a file to a another device from a source or intermediate device.
        /// 
        /// </summary>
        /// 
        /// <param name="localContext"> Context data associated with this event, specific to the application </param>
        /// <param name="globalContext"> The output from ucx_base_get_global_context() </param>
        /// 
        /// <returns> Reference to task handle </returns>
        /// 
        public async Task<FileSendToTaskHandle> FileSendToInitiatedAsync(
            IDictionary<string, string> localContext,
            string globalContext)
        {
            // Returned unchanged when validation or posting fails, so the caller gets a handle
            // with no task, and a later completion call rejects it.
            FileSendToTaskHandle taskHandle = default(FileSendToTaskHandle);

            try
            {
                // The log shows only the size of localContext, not its contents.
                using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}",
                    SafeSize(localContext), SafeEnquote(globalContext))))
                {
                    // Validate args.

                    Boolean @continue = true;

                    // ... Optional args ...

                    @continue &= ValidateOptionalArg(globalContext, nameof(globalContext), RegexGlobalContext);

                    // localContext is never validated, so only a bad globalContext stops the
                    // initiated event.
                    if (@continue)
                    {
                        // Create initiate event with parameters.

                        var context = CreateContext(localContext, globalContext);
                        // The task holds the context used for both its initiated and completed
                        // events.
                        var task = new FileSendToTask(context);
                        var @event = task.Initiated();

                        // If posting throws, the catch skips the next line, so no task is stored
                        // on the handle.
                        await AutoTracker.Instance.PostEventAsync(@event);

                        // Set only after the initiated event is posted, so a handle carries a task
                        // only when its start was recorded.
                        taskHandle.InitiatedEventingTask = task;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are reported and a default handle is still returned.
                ReportException(e);
            }

            return taskHandle;
        }

        /// <summary>
        /// Signals that a Print Task has ended.
        /// 
        /// Call either this method or PrintEndedAsync() to end a Print Task 
        /// that initiated printing using the subsystem.
        /// 
        /// Call one of the above two methods that corresponds to the call
        /// of PrintInitiatedAsync() that initiated this task.
        /// 
        /// </summary>
        /// 
        /// <param name="taskHandle"> Reference to an existing task </param>
        /// <param name="taskResult"> Task Result </param>
        /// <param name="subsystemType"> Print subsystem type </param>
        /// <param name="itemType"> Print item type </param>
        /// <param name="mimeType"> Print MIME type </param>
        /// <param name="pageSizeType"> Print page size type </param>
        /// <param name="paperSize"> Paper size </param>
        /// <param name="pages"> Count of pages </param>
        /// 
        public async Task PrintBasicCompletedAsync(
            PrintBasicTaskHandle taskHandle,
            string taskResult,
            PrintSubsystemType subsystemType,
            PrintItemType itemType,
            PrintMimeType mimeType,
            PrintPageSizeType pageSizeType,
            string paperSize,
            int pages)
        {
            try
            {
                using (Log.TraceMethod(
                    string.Format(
                        "taskHandle: {0}, taskResult: {1}, subsystemType: {2}, itemType: {3}, " +
                        "mimeType: {4}, pageSizeType: {5}, paperSize: {6}, pages: {7}",
                        taskHandle,
                        SafeEnquote(taskResult),
                        subsystemType,
                        itemType,
                        mimeType,
                        pageSizeType,
                        SafeEnquote(paperSize),
                        pages)))
                {
                    // Validate args.

                    Boolean @continue = true;

                    // A handle from another task kind fails this cast and is treated like a
                    // missing task.
                    PrintBasicTask task = taskHandle.InitiatedEventingTask as PrintBasicTask;
                    if (task == null)
                    {
                        @continue &= ReportValidationErr("null or invalid taskHandle arg");
                    }
                    @continue &= ValidateRequiredArg(taskResult, nameof(taskResult), RegexTaskResult);
                    if (!Enum.IsDefined(typeof(PrintSubsystemType), subsystemType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid subsystemType arg: {0}", 
                            subsystemType));
                    }
                    if (!Enum.IsDefined(typeof(PrintItemType), itemType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid itemType arg: {0}", itemType));
                    }
                    if (!Enum.IsDefined(typeof(PrintMimeType), mimeType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid mimeType arg: {0}", mimeType));
                    }
                    if (!Enum.IsDefined(typeof(PrintPageSizeType), pageSizeType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid pageSizeType arg: {0}", pageSizeType));
                    }
                    // Unlike the other completion methods, this one also requires paperSize to
                    // match RegexPaperSize.
                    @continue &= ValidateRequiredArg(paperSize, nameof(paperSize), RegexPaperSize);
                    // Zero pages is allowed; negatives are rejected.
                    if (pages < 0)
                    {
                        @continue &= ReportValidationErr(string.Format("invalid pages arg: {0}", pages));
                    }
                    
                    // All checks have run by this point, so every invalid argument has already
                    // been reported.
                    if (@continue)
                    {
                        var details = new PrintBasicTaskDetails(
                            ToInternal(subsystemType),
                            ToInternal(itemType),
                            ToInternal(mimeType),
                            ToInternal(pageSizeType),
                            paperSize,
                            pages);

                        // task is non-null here, because a null task already failed validation.
                        var @event = task.Completed(taskResult, details);

                        // Awaited inside the try, so a posting failure skips clearing the handle.
                        await AutoTracker.Instance.PostEventAsync(@event);

                        // Cleared only after a successful post, so after a validation or posting
                        // failure the handle still holds the task and completion can be called
                        // again. The file-send and scan methods clear it in every case.
                        taskHandle.InitiatedEventingTask = null;
                    }
                }
            }
            catch (Exception e)
            {
                // Reported and swallowed; the caller always sees a normally completed task.
                ReportException(e);
            }

            return;
        }

        /// <summary>
        /// Signals that a Print Task has started.
        /// 
        /// Call either this method or PrintInitiatedAsync() to indicate that
        /// this device has initiated prining using the subsytem.
        /// 
        /// </summary>
        /// 
        /// <param name="localContext"> Context data associated with this event, specific to the application </param>
        /// <param name="globalContext"> The output from ucx_base_get_global_context() </param>
        /// 
        /// <returns> Reference to task handle </returns>
        /// 
        public async Task<PrintBasicTaskHandle> PrintBasicInitiatedAsync(
            IDictionary<string, string> localContext,
            string globalContext)
        {
            // Returned unchanged on any validation or posting failure.
            PrintBasicTaskHandle taskHandle = default(PrintBasicTaskHandle);

            try
            {
                using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}",
                    SafeSize(localContext), SafeEnquote(globalContext))))
                {
                    // Validate args.

                    Boolean @continue = true;

                    // ... Optional args ...

                    @continue &= ValidateOptionalArg(globalContext, nameof(globalContext), RegexGlobalContext);

                    // Only globalContext is checked; localContext goes to CreateContext as given.
                    if (@continue)
                    {
                        // Create initiate event with parameters.

                        var context = CreateContext(localContext, globalContext);
                        var task = new PrintBasicTask(context);
                        var @event = task.Initiated();

                        // A throw here leaves the handle without a task.
                        await AutoTracker.Instance.PostEventAsync(@event);

                        // Stored only after the initiated event is posted.
                        taskHandle.InitiatedEventingTask = task;
                    }
                }
            }
            catch (Exception e)
            {
                // Reported, not rethrown, and the default handle is returned.
                ReportException(e);
            }

            return taskHandle;
        }

        /// <summary>
        /// Signals that a Scan Acquisition Task has ended.
        /// 
        /// Call either this method or ScanAcquireEndedAsync() to end a Scan Acquisition Task 
        /// that has acquired and potentially dispatched a document.
        /// 
        /// Call one of the above two methods that corresponds to the call
        /// of ScanAcquireInitiatedAsync() that initiated this task.
        /// 
        /// </summary>
        /// 
        /// <param name="taskHandle"> Reference to an existing task </param>
        /// <param name="taskResult"> Task Result </param>
        /// <param name="shortcutType"> Scan shortcut type </param>
        /// <param name="shortcutVarianceType"> Scan shortcut variance type </param>
        /// <param name="itemType"> Scan item type </param>
        /// <param name="resolutionType"> Scan resolution type </param>
        /// <param name="colorModeType"> Scan color mode type </param>
        /// <param name="pageSizeType"> Scan page size type </param>
        /// <param name="sourceType"> Sacn source type </param>
        /// <param name="mimeType"> Scan MIME type </param>
        /// <param name="features"> Mapping of scan features to enabled - disabled flags </param>
        /// <param name="pages"> count of pages </param>
        /// 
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
            IDictionary<string, bool> features,
            int pages)
        {
            try
            {
                using (Log.TraceMethod(
                    string.Format(
                        "taskHandle: {0}, taskResult: {1}, shortcutType: {2}, shortcutVarianceType: {3}, " +
                        "itemType: {4}, resolutionType: {5}, colorModeType: {6}, pageSizeType: {7}, " +
                        "sourceType: {8}, mimeType: {9}, features: {10}, pages: {11}",
                        taskHandle,
                        SafeEnquote(taskResult),
                        shortcutType,
                        shortcutVarianceType,
                        itemType,
                        resolutionType,
                        colorModeType,
                        pageSizeType,
                        sourceType,
                        mimeType,
                        SafeSize(features),
                        pages)))
                {
                    // Validate args.

                    Boolean @continue = true;

                    // Fails both when the handle holds no task and when it holds another task
                    // kind.
                    ScanAcquireTask task = taskHandle.InitiatedEventingTask as ScanAcquireTask;
                    if (task == null)
                    {
                        @continue &= ReportValidationErr("null or invalid taskHandle arg");
                    }
                    // `&=` does not short-circuit, so the remaining checks still run and report
                    // every invalid argument.
                    @continue &= ValidateRequiredArg(taskResult, nameof(taskResult), RegexTaskResult);
                    // Rejects integers cast to the enum that match no named member.
                    if (!Enum.IsDefined(typeof(ScanShortcutType), shortcutType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid shortcutType arg: {0}", shortcutType));
                    }
                    if (!Enum.IsDefined(typeof(ScanShortcutVarianceType), shortcutVarianceType))
                    {
                        @continue &= ReportValidationErr(
                            string.Format("invalid shortcutVarianceType arg: {0}", shortcutVarianceType));
                    }
                    if (!Enum.IsDefined(typeof(ScanItemType), itemType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid itemType arg: {0}", itemType));
                    }
                    if (!Enum.IsDefined(typeof(ScanResolutionType), resolutionType))
                    {
                        @continue &= ReportValidationErr(
                            string.Format("invalid resolutionType arg: {0}", resolutionType));
                    }
                    if (!Enum.IsDefined(typeof(ScanColorModeType), colorModeType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid colorModeType arg: {0}", colorModeType));
                    }
                    if (!Enum.IsDefined(typeof(ScanPageSizeType), pageSizeType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid pageSizeType arg: {0}", pageSizeType));
                    }
                    if (!Enum.IsDefined(typeof(ScanSourceType), sourceType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid sourceType arg: {0}", sourceType));
                    }
                    if (!Enum.IsDefined(typeof(ScanMimeType), mimeType))
                    {
                        @continue &= ReportValidationErr(string.Format("invalid mimeType arg: {0}", mimeType));
                    }
                    // An empty features map is accepted; only null is rejected. Its entries are
                    // not checked.
                    if (features == null)
                    {
                        @continue &= ReportValidationErr("features is null");
                    }
                    // Zero pages is accepted.
                    if (pages < 0)
                    {
                        @continue &= ReportValidationErr(string.Format("invalid pages arg: {0}", pages));
                    }

                    // When false, nothing is posted, but the handle is still cleared below.
                    if (@continue)
                    {
                        // features is handed over as given, not copied here.
                        var details = new ScanAcquireTaskDetails(
                            ToInternal(shortcutType),
                            ToInternal(shortcutVarianceType),
                            ToInternal(itemType),
                            ToInternal(resolutionType),
                            ToInternal(colorModeType),
                            ToInternal(pageSizeType),
                            ToInternal(sourceType),
                            ToInternal(mimeType),
                            features,
                            pages);

                        // task is non-null here, since a null task already failed validation.
                        var @event = task.Completed(taskResult, details);

                        // A throw here jumps to the catch and skips clearing the handle.
                        await AutoTracker.Instance.PostEventAsync(@event);
                    }

                    // Runs even when validation failed, so one completion call always ends the
                    // task unless posting throws.
                    taskHandle.InitiatedEventingTask = null;
                }
            }
            catch (Exception e)
            {
                // Errors are reported and never passed back to the caller.
                ReportException(e);
            }

            return;
        }

        /// <summary>
        /// Signals that a Scan Acquisition Task has started.
        /// 
        /// Call either this method or ScanAcquireInitiatedAsync() to indicate that the device has initiated 
        /// Scanner device acquisition.
        /// 
        /// </summary>
        /// 
        /// <param name="localContext"> Context data associated with this event, specific to the application </param>
        /// <param name="globalContext"> The output from ucx_base_get_global_context() </param>
        /// 
        /// <returns> Reference to task handle </returns>
        /// 
        public async Task<ScanAcquireTaskHandle> ScanAcquireInitiatedAsync(
            IDictionary<string, string> localContext,
            string globalContext)
        {
            // Returned unchanged if validation or posting fails.
            ScanAcquireTaskHandle taskHandle = default(ScanAcquireTaskHandle);

            try
            {
                using (Log.TraceMethod(string.Format("localContext: {0}, globalContext: {1}",
                    SafeSize(localContext), SafeEnquote(globalContext))))
                {
                    // Validate args.

                    Boolean @continue = true;

                    // ... Optional args ...

                    @continue &= ValidateOptionalArg(globalContext, nameof(globalContext), RegexGlobalContext);

                    // Only globalContext can block the initiated event.
                    if (@continue)
                    {
                        // Create initiate event with parameters.

                        var context = CreateContext(localContext, globalContext);
                        // The task keeps the context that it reuses when it completes.
                        var task = new ScanAcquireTask(context);
                        var @event = task.Initiated();

                        // If this throws, the next line is skipped and the handle has no task.
                        await AutoTracker.Instance.PostEventAsync(@event);

                        // Stored only once the initiated event has been posted.
                        taskHandle.InitiatedEventingTask = task;
                    }
                }
            }
            catch (Exception e)
            {
                // Reported, not rethrown; the caller still gets a handle.
                ReportException(e);
            }

            return taskHandle;
        }
    }
}
