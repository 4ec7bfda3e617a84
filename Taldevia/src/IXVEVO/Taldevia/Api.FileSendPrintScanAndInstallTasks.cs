/*
 * Records the start and end of user tasks (file send-to, print, scan acquire and software install)
 * as tracking events posted to AutoTracker.Instance. Each "Initiated" method validates the
 * optional global context, builds a context, creates the task object, posts its start event and
 * stores the task in a returned handle. The matching "Completed" method takes that handle,
 * validates every argument, wraps the details in a task-details object and posts the completion
 * event. The handle is the only state linking the two calls, and it is cleared after completion.
 * Exceptions are passed to ReportException instead of reaching the caller.
 */
using Taldevia.PCL;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Eventing.EventingTasks;
using Taldevia.PCL.Misc;
using Taldevia.PCL.Tracking;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace IXVEVO.Taldevia
{
    public partial class Api
    {
		#region FileSendToTask

		/// <summary>
		/// The handle is created before the try block, so it is returned even when validation fails
		/// or posting throws; in those cases it never receives a task.
		/// </summary>
		public async Task<FileSendToTaskHandle> FileSendToInitiatedAsync(IDictionary<String, String> localContext = null, String globalContext = null)
		{
			using (Log.TraceMethod($"localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				FileSendToTaskHandle taskHandle = new FileSendToTaskHandle();
				try
				{
					bool success = true;
					// The checks are accumulated with &=, which does not short-circuit, so every
					// check runs and reports its own error.
					success &= ValidateOptionalArg(globalContext, nameof(globalContext), RegexGlobalContext);

					if (success)
					{
						var context = CreateContext(localContext, globalContext);
						var fileSendToTask = new FileSendToTask(context);
						var startEvent = fileSendToTask.Initiated();
						await AutoTracker.Instance.PostEventAsync(startEvent);
						// The task is stored only after the start event has been posted, so if
						// PostEventAsync throws, the handle stays empty.
						taskHandle.InitiatedEventingTask = fileSendToTask;
					}
				}
				catch (Exception exception)
				{
					ReportException(exception);
				}
				return taskHandle;
			}
		}

		#endregion

		#region PrintTask

		/// <summary>
		/// Call this with a handle returned by PrintBasicInitiatedAsync; it posts the completion
		/// event for that print task.
		/// </summary>
		public async Task PrintBasicCompletedAsync(
			PrintBasicTaskHandle taskHandle,
			String taskResult,
			PrintSubsystemType subsystemType,
			PrintItemType itemType,
			PrintMimeType mimeType,
			PrintPageSizeType pageSizeType,
			String paperSize,
			Int32 pages)
		{
			using (var tracer = Log.TraceMethod($"taskHandle: {taskHandle}, taskResult: {SafeEnquote(taskResult)}, subsystemType: {subsystemType}, itemType: {itemType}, mimeType: {mimeType}, pageSizeType: {pageSizeType}, paperSize: {SafeEnquote(paperSize)}, pages: {pages}"))
			{
				try
				{
					bool success = true;
					// The type pattern is false for a null task, so a handle that was never
					// started or was already completed is reported as a validation error. Because
					// taskHandle itself is dereferenced here, a null handle raises an exception,
					// which the catch block reports.
					success &= taskHandle.InitiatedEventingTask is PrintBasicTask ? true : ReportValidationErr($"null or invalid {nameof(taskHandle)} arg");
					success &= ValidateRequiredArg(taskResult, nameof(taskResult), RegexTaskResult);
					// Enum.IsDefined rejects integers cast to the enum that have no named member;
					// for example, (PrintSubsystemType)999 is reported rather than converted by
					// ToInternal.
					success &= Enum.IsDefined(typeof(PrintSubsystemType), subsystemType) ? true : ReportValidationErr($"invalid {nameof(subsystemType)} arg: {subsystemType}");
					success &= Enum.IsDefined(typeof(PrintItemType), itemType) ? true : ReportValidationErr($"invalid {nameof(itemType)} arg: {itemType}");
					success &= Enum.IsDefined(typeof(PrintMimeType), mimeType) ? true : ReportValidationErr($"invalid {nameof(mimeType)} arg: {mimeType}");
					success &= Enum.IsDefined(typeof(PrintPageSizeType), pageSizeType) ? true : ReportValidationErr($"invalid {nameof(pageSizeType)} arg: {pageSizeType}");
					success &= ValidateRequiredArg(paperSize, nameof(paperSize), RegexPaperSize);
					// Zero pages is accepted; only negative counts such as -1 are reported.
					success &= (pages >= 0) ? true : ReportValidationErr($"invalid {nameof(pages)} arg: {pages}");

					if (success)
					{
						var taskDetails = new PrintBasicTaskDetails(ToInternal(subsystemType), ToInternal(itemType), ToInternal(mimeType), ToInternal(pageSizeType), paperSize, pages);
						// This cast cannot fail here because success being true means the type
						// check above passed.
						var completeEvent = ((PrintBasicTask)taskHandle.InitiatedEventingTask).Completed(taskResult, taskDetails);
						await AutoTracker.Instance.PostEventAsync(completeEvent);
						// Clearing the task makes a second completion call with the same handle
						// fail the type check instead of posting a duplicate completion event.
						taskHandle.InitiatedEventingTask = null;
					}
				}
				catch (Exception exception)
				{
					ReportException(exception);
				}
			}
		}

		/// <summary>
		/// The same pattern as FileSendToInitiatedAsync: a handle is always returned, but it holds
		/// a PrintBasicTask only if the start event was posted.
		/// </summary>
		public async Task<PrintBasicTaskHandle> PrintBasicInitiatedAsync(IDictionary<String, String> localContext = null, String globalContext = null)
		{
			using (Log.TraceMethod($"localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				PrintBasicTaskHandle taskHandle = new PrintBasicTaskHandle();
				try
				{
					bool success = true;
					success &= ValidateOptionalArg(globalContext, nameof(globalContext), RegexGlobalContext);

					if (success)
					{
						var context = CreateContext(localContext, globalContext);
						var printTask = new PrintBasicTask(context);
						var startEvent = printTask.Initiated();
						await AutoTracker.Instance.PostEventAsync(startEvent);
						taskHandle.InitiatedEventingTask = printTask;
					}
				}
				catch (Exception exception)
				{
					ReportException(exception);
				}
				return taskHandle;
			}
		}

		#endregion

		#region ScanTask

		/// <summary>
		/// Completes a task started by ScanAcquireInitiatedAsync. Eight enum arguments, the
		/// features map and the page count are each validated before anything is posted.
		/// </summary>
		public async Task ScanAcquireCompletedAsync(
			ScanAcquireTaskHandle taskHandle,
			String taskResult,
			ScanShortcutType shortcutType,
			ScanShortcutVarianceType shortcutVarianceType,
			ScanItemType itemType,
			ScanResolutionType resolutionType,
			ScanColorModeType colorModeType,
			ScanPageSizeType pageSizeType,
			ScanSourceType sourceType,
			ScanMimeType mimeType,
			IDictionary<String, Boolean> features,
			Int32 pages)
		{
			using (var tracer = Log.TraceMethod($"taskHandle: {taskHandle}, taskResult: {SafeEnquote(taskResult)}, shortcutType: {shortcutType}, shortcutVarianceType: {shortcutVarianceType}, itemType: {itemType}, resolutionType: {resolutionType}, colorModeType: {colorModeType}, pageSizeType: {pageSizeType}, sourceType: {sourceType}, mimeType: {mimeType}, features: {SafeSize(features)}, pages: {pages}"))
			{
				try
				{
					bool success = true;
					// A handle whose task is null or of another task type fails this check; a null
					// handle throws instead and reaches the catch block.
					success &= (taskHandle.InitiatedEventingTask is ScanAcquireTask) ? true : ReportValidationErr($"null or invalid {nameof(taskHandle)} arg");
					success &= ValidateRequiredArg(taskResult, nameof(taskResult), RegexTaskResult);
					success &= Enum.IsDefined(typeof(ScanShortcutType), shortcutType) ? true : ReportValidationErr($"invalid {nameof(shortcutType)} arg: {shortcutType}");
					success &= Enum.IsDefined(typeof(ScanShortcutVarianceType), shortcutVarianceType) ? true : ReportValidationErr($"invalid {nameof(shortcutVarianceType)} arg: {shortcutVarianceType}");
					success &= Enum.IsDefined(typeof(ScanItemType), itemType) ? true : ReportValidationErr($"invalid {nameof(itemType)} arg: {itemType}");
					success &= Enum.IsDefined(typeof(ScanResolutionType), resolutionType) ? true : ReportValidationErr($"invalid {nameof(resolutionType)} arg: {resolutionType}");
					success &= Enum.IsDefined(typeof(ScanColorModeType), colorModeType) ? true : ReportValidationErr($"invalid {nameof(colorModeType)} arg: {colorModeType}");
					success &= Enum.IsDefined(typeof(ScanPageSizeType), pageSizeType) ? true : ReportValidationErr($"invalid {nameof(pageSizeType)} arg: {pageSizeType}");
					success &= Enum.IsDefined(typeof(ScanSourceType), sourceType) ? true : ReportValidationErr($"invalid {nameof(sourceType)} arg: {sourceType}");
					success &= Enum.IsDefined(typeof(ScanMimeType), mimeType) ? true : ReportValidationErr($"invalid {nameof(mimeType)} arg: {mimeType}");
					// Only a null features map is rejected; an empty map passes and is forwarded
					// as it is.
					success &= (features != null) ? true : ReportValidationErr($"{nameof(features)} is null");
					success &= (pages >= 0) ? true : ReportValidationErr($"invalid {nameof(pages)} arg: {pages}");

					if (success)
					{
						// The shortcut, variance, item, resolution, colour, page size, source and
						// MIME values are converted with ToInternal only after all of them passed
						// IsDefined.
						var taskDetails = new ScanAcquireTaskDetails(ToInternal(shortcutType), ToInternal(shortcutVarianceType), ToInternal(itemType), ToInternal(resolutionType), ToInternal(colorModeType), ToInternal(pageSizeType), ToInternal(sourceType), ToInternal(mimeType), features, pages);
						var completeEvent = ((ScanAcquireTask)taskHandle.InitiatedEventingTask).Completed(taskResult, taskDetails);
						await AutoTracker.Instance.PostEventAsync(completeEvent);
						// Cleared only after the completion is posted, so a call refused by
						// validation can be retried with corrected arguments.
						taskHandle.InitiatedEventingTask = null;
					}
				}
				catch (Exception exception)
				{
					ReportException(exception);
				}
			}
		}

		/// <summary>
		/// A failed start returns a handle without a ScanAcquireTask, which
		/// ScanAcquireCompletedAsync will then reject.
		/// </summary>
		public async Task<ScanAcquireTaskHandle> ScanAcquireInitiatedAsync(IDictionary<String, String> localContext = null, String globalContext = null)
		{
			using (Log.TraceMethod($"localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				ScanAcquireTaskHandle taskHandle = new ScanAcquireTaskHandle();
				try
				{
					bool success = true;
					success &= ValidateOptionalArg(globalContext, nameof(globalContext), RegexGlobalContext);

					if (success)
					{
						var context = CreateContext(localContext, globalContext);
						var scanTask = new ScanAcquireTask(context);
						var startEvent = scanTask.Initiated();
						await AutoTracker.Instance.PostEventAsync(startEvent);
						taskHandle.InitiatedEventingTask = scanTask;
					}
				}
				catch (Exception exception)
				{
					ReportException(exception);
				}
				return taskHandle;
			}
		}

		#endregion

		#region SoftwareInstallTask

		/// <summary>
		/// Completes a software install task. The name and version must be present and match
		/// RegexName and RegexVersion before the event is posted.
		/// </summary>
		public async Task SoftwareInstallCompletedAsync(
			SoftwareInstallTaskHandle taskHandle,
			String taskResult,
			SoftwareInstallType installerType,
			String name,
			String version)
		{
			using (var tracer = Log.TraceMethod($"taskHandle: {taskHandle}, taskResult: {SafeEnquote(taskResult)}, installerType: {installerType}, name: {SafeEnquote(name)}, version: {SafeEnquote(version)}"))
			{
				try
				{
					bool success = true;
					// The null-conditional operator makes a null handle yield null, which fails
					// the type pattern, so a missing handle is reported as a validation error
					// rather than an exception.
					success &= taskHandle?.InitiatedEventingTask is SwInstallTask ? true : ReportValidationErr($"null or invalid {nameof(taskHandle)} arg");
					success &= ValidateRequiredArg(taskResult, nameof(taskResult), RegexTaskResult);
					success &= Enum.IsDefined(typeof(SoftwareInstallType), installerType) ? true : ReportValidationErr($"invalid {nameof(installerType)} arg: {installerType}");
					success &= ValidateRequiredArg(name, nameof(name), RegexName);
					success &= ValidateRequiredArg(version, nameof(version), RegexVersion);

					if (success)
					{
						var taskDetails = new SwInstallTaskDetails(ToInternal(installerType), name, version);
						// The cast is valid because success implies that the handle holds a
						// SwInstallTask.
						var completeEvent = ((SwInstallTask)taskHandle.InitiatedEventingTask).Completed(taskResult, taskDetails);
						await AutoTracker.Instance.PostEventAsync(completeEvent);
						// Once the task is cleared, repeating this call with the same handle is
						// refused by the type check.
						taskHandle.InitiatedEventingTask = null;
					}
				}
				catch (Exception exception)
				{
					// Errors from the details constructor or from PostEventAsync end up here; when
					// the exception comes before the line above, the handle keeps its task.
					ReportException(exception);
				}
			}
		}

		#endregion
	}
}
