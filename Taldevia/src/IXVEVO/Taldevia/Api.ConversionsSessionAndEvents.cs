using IXVEVO.TaldeviaManaged.Extra.Collection;
using Taldevia.PCL.Core.Events;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.Utils;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Eventing.EventingTasks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Taldevia
{
	public partial class Api
	{

        // - Static helpers -

        #region Static helpers

        // Convert enumerated values to internal representation.

        #region Convert enumerated values to internal representation

		private static ScanAcquireTaskDetails.Resolution ToInternal(ScanResolutionType value)
		{
			// Every public enum value must have a case here. A value outside the listed ones, such
			// as an integer cast to the enum, throws ArgumentOutOfRangeException, which carries
			// the numeric value.
			switch (value)
			{
				case ScanResolutionType.Unknown: return ScanAcquireTaskDetails.Resolution.Unknown;
				case ScanResolutionType.Dpi75: return ScanAcquireTaskDetails.Resolution.Dpi75;
				case ScanResolutionType.Dpi100: return ScanAcquireTaskDetails.Resolution.Dpi100;
				case ScanResolutionType.Dpi200: return ScanAcquireTaskDetails.Resolution.Dpi200;
				case ScanResolutionType.Dpi240: return ScanAcquireTaskDetails.Resolution.Dpi240;
				case ScanResolutionType.Dpi300: return ScanAcquireTaskDetails.Resolution.Dpi300;
				case ScanResolutionType.Dpi400: return ScanAcquireTaskDetails.Resolution.Dpi400;
				case ScanResolutionType.Dpi500: return ScanAcquireTaskDetails.Resolution.Dpi500;
				case ScanResolutionType.Dpi600: return ScanAcquireTaskDetails.Resolution.Dpi600;
				case ScanResolutionType.Dpi1200: return ScanAcquireTaskDetails.Resolution.Dpi1200;
				case ScanResolutionType.Dpi2400: return ScanAcquireTaskDetails.Resolution.Dpi2400;
				case ScanResolutionType.Dpi4800: return ScanAcquireTaskDetails.Resolution.Dpi4800;
				// The message embeds the number because an undefined value has no name to print.
				// For example, 99 gives "[Undefined ScanResolutionType: 99]".
				default: throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined ScanResolutionType: " + (int)value + "]");
			}
		}

		/// <summary>
		/// A new ScanShortcutType member without a matching case will throw at run time, not at
		/// compile time.
		/// </summary>
		private static ScanAcquireTaskDetails.Shortcut ToInternal(ScanShortcutType value)
		{
			switch (value)
			{
				case ScanShortcutType.Unknown: return ScanAcquireTaskDetails.Shortcut.Unknown;
				case ScanShortcutType.EmailJpg: return ScanAcquireTaskDetails.Shortcut.EmailJpg;
				case ScanShortcutType.EmailPdf: return ScanAcquireTaskDetails.Shortcut.EmailPdf;
				case ScanShortcutType.EveryDayScan: return ScanAcquireTaskDetails.Shortcut.EveryDayScan;
				case ScanShortcutType.SaveJpg: return ScanAcquireTaskDetails.Shortcut.SaveJpg;
				case ScanShortcutType.SavePdf: return ScanAcquireTaskDetails.Shortcut.SavePdf;
				case ScanShortcutType.SaveText: return ScanAcquireTaskDetails.Shortcut.SaveText;
				case ScanShortcutType.SendCloud: return ScanAcquireTaskDetails.Shortcut.SendCloud;
				case ScanShortcutType.User: return ScanAcquireTaskDetails.Shortcut.User;
				default: throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined ScanShortcutType: " + (int)value + "]");
			}
		}

		/// <summary>
		/// Each public variance value maps one-to-one to the internal value of the same name.
		/// </summary>
		private static ScanAcquireTaskDetails.ShortcutVariance ToInternal(ScanShortcutVarianceType value)
		{
			switch (value)
			{
				case ScanShortcutVarianceType.Unknown: return ScanAcquireTaskDetails.ShortcutVariance.Unknown;
				case ScanShortcutVarianceType.Modified: return ScanAcquireTaskDetails.ShortcutVariance.Modified;
				case ScanShortcutVarianceType.ModifiedOneOff: return ScanAcquireTaskDetails.ShortcutVariance.ModifiedOneOff;
				case ScanShortcutVarianceType.Original: return ScanAcquireTaskDetails.ShortcutVariance.Original;
				case ScanShortcutVarianceType.OriginalOneOff: return ScanAcquireTaskDetails.ShortcutVariance.OriginalOneOff;
				case ScanShortcutVarianceType.User: return ScanAcquireTaskDetails.ShortcutVariance.User;
				case ScanShortcutVarianceType.UserOneOff: return ScanAcquireTaskDetails.ShortcutVariance.UserOneOff;
				default: throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined ScanShortcutVarianceType: " + (int)value + "]");
			}
		}

		/// <summary>
		/// A new source type needs a case here, or conversion throws ArgumentOutOfRangeException.
		/// </summary>
		private static ScanAcquireTaskDetails.Source ToInternal(ScanSourceType value)
		{
			switch (value)
			{
				case ScanSourceType.Unknown: return ScanAcquireTaskDetails.Source.Unknown;
				case ScanSourceType.AdfSimplex: return ScanAcquireTaskDetails.Source.AdfSimplex;
				case ScanSourceType.AdfDuplexBook: return ScanAcquireTaskDetails.Source.AdfDuplexBook;
				case ScanSourceType.AdfDuplexTablet: return ScanAcquireTaskDetails.Source.AdfDuplexTablet;
				case ScanSourceType.Flatbed: return ScanAcquireTaskDetails.Source.Flatbed;
				default: throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined ScanSourceType: " + (int)value + "]");
			}
		}

		/// <summary>
		/// A new item type needs a case here, or conversion throws ArgumentOutOfRangeException.
		/// </summary>
		private static PrintBasicTaskDetails.SourceItemType ToInternal(PrintItemType value)
		{
			switch (value)
			{
				case PrintItemType.Unknown: return PrintBasicTaskDetails.SourceItemType.Unknown;
				case PrintItemType.Document: return PrintBasicTaskDetails.SourceItemType.Document;
				case PrintItemType.PhotoMulti: return PrintBasicTaskDetails.SourceItemType.PhotoMulti;
				case PrintItemType.PhotoSingle: return PrintBasicTaskDetails.SourceItemType.PhotoSingle;
				default: throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined PrintItemType: " + (int)value + "]");
			}
		}

		/// <summary>
		/// Image has no subtype; every image MIME type maps to the single Image value.
		/// </summary>
		private static PrintBasicTaskDetails.SourceMimeType ToInternal(PrintMimeType value)
		{
			switch (value)
			{
				case PrintMimeType.Unknown: return PrintBasicTaskDetails.SourceMimeType.Unknown;
				case PrintMimeType.ApplicationPdf: return PrintBasicTaskDetails.SourceMimeType.ApplicationPdf;
				case PrintMimeType.Image: return PrintBasicTaskDetails.SourceMimeType.Image;
				default: throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined PrintMimeType: " + (int)value + "]");
			}
		}

		private static PrintBasicTaskDetails.SourceItemPrintSize ToInternal(PrintPageSizeType value)
		{
			switch (value)
			{
				case PrintPageSizeType.Unknown: return PrintBasicTaskDetails.SourceItemPrintSize.Unknown;
				case PrintPageSizeType.Full: return PrintBasicTaskDetails.SourceItemPrintSize.Full;
				// The internal names use upper-case P and X, for example Size3p5x5 becomes
				// Size3P5X5.
				case PrintPageSizeType.Size3p5x5: return PrintBasicTaskDetails.SourceItemPrintSize.Size3P5X5;
				case PrintPageSizeType.Size4x6: return PrintBasicTaskDetails.SourceItemPrintSize.Size4X6;
				case PrintPageSizeType.Size5x7: return PrintBasicTaskDetails.SourceItemPrintSize.Size5X7;
				case PrintPageSizeType.Size8x10: return PrintBasicTaskDetails.SourceItemPrintSize.Size8X10;
				case PrintPageSizeType.Size9x13Cm: return PrintBasicTaskDetails.SourceItemPrintSize.Size9X13Cm;
				case PrintPageSizeType.Size10x15Cm: return PrintBasicTaskDetails.SourceItemPrintSize.Size10X15Cm;
				case PrintPageSizeType.Size13x18Cm: return PrintBasicTaskDetails.SourceItemPrintSize.Size13X18Cm;
				default: throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined PrintPageSizeType: " + (int)value + "]");
			}
		}

		/// <summary>
		/// A new subsystem type needs a case here, or conversion throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static PrintBasicTaskDetails.SubsystemType ToInternal(PrintSubsystemType value)
		{
			switch (value)
			{
				case PrintSubsystemType.Unknown: return PrintBasicTaskDetails.SubsystemType.Unknown;
				case PrintSubsystemType.Ipp: return PrintBasicTaskDetails.SubsystemType.Ipp;
				case PrintSubsystemType.Native: return PrintBasicTaskDetails.SubsystemType.Native;
				default: throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined PrintSubsystemType: " + (int)value + "]");
			}
		}

		#endregion

		/// <summary>
		/// Builds the context attached to every event. A non-empty per-call globalContext wins. A
		/// null or empty one falls back to the value stored by SetGlobalContext, which is read here
		/// without taking the lock. A null localContext yields a context with the global part only,
		/// not an empty local part.
		/// </summary>
		private static EventContext CreateContext(IDictionary<string, string> localContext = null, string globalContext = null)
		{
			// An empty string is treated like null, so passing "" means "use the previous global
			// context" rather than clearing it.
			if (!string.IsNullOrEmpty(globalContext))
			{
				// The per-call global context is used as given; only SetGlobalContext runs it
				// through RegexGlobalContext.
				return localContext != null
					? new EventContext(new GlobalContext(globalContext), new LocalContext(localContext))
					: new EventContext(new GlobalContext(globalContext));
			}
			else
			{
				return localContext != null
					? new EventContext(new GlobalContext(_globalContext), new LocalContext(localContext))
					: new EventContext(new GlobalContext(_globalContext));
			}
		}

		private static string SafeEnquote(string text)
		{
			// For example, null gives (null) and abc gives "abc", so a null and the text "null"
			// look different in the trace.
			return text == null ? "(null)" : "\"" + text + "\"";
		}

		private static string SafeSize(IDictionary<string, bool> dictionary)
		{
			// For example, a dictionary with 3 entries gives "[3 item(s)]". Only the count is
			// logged, never keys or values.
			return dictionary == null ? "(null)" : $"[{dictionary.Count} item(s)]";
		}

		private static string SafeSize(IDictionary<string, string> dictionary)
		{
			return dictionary == null ? "(null)" : $"[{dictionary.Count} item(s)]";
		}

		private static string SafeSize(IList<DiscoveredDeviceInfo> list)
		{
			// Logs only the count, for example "[2 item(s)]", not the device details.
			return list == null ? "(null)" : $"[{list.Count} item(s)]";
		}

		#endregion

        // - API -

        #region API

        /// <summary>
        /// Attempt to copy unsent persistent events to the transport layer.
        /// </summary>
        /// <remarks>
        /// The transport layer attempts to send the events asynchronously.
        /// </remarks>
        /// <param name="timeoutMsec">
        /// The maximum amount of time, in milliseconds,
        /// to take getting the events to the transport.
        /// Having a value of -1 means no timeout.
        /// </param>
        /// <returns>
        /// An asyncrhonous task that represents this operation.
        /// </returns>
        public async Task FlushAsync(int timeoutMsec = -1)
        {
            // None of these async methods awaits anything. The body runs on the caller's thread
            // before the task is returned, and the returned task is already complete.
            using (Log.TraceMethod($"timeoutMsec: {timeoutMsec}"))
            {
                try
                {
                    // -1 means no timeout. The call returns once events reach the transport, and
                    // sending itself continues asynchronously. The trace-counter id tags this call
                    // site, so it should stay distinct from the one used in ShutdownAsync.
                    FirstChanceExceptionEventManager.LogSelfHandledWithTrace(() => EventManager.ForceSendPersistentEvents(timeoutMsec), TraceHashCounterIds.LogSelfHandledWithTrace01);
                }
                catch (Exception e) { ReportException(e); }
            }
        }

        /// <summary>
        /// Gets if the user has opted in to help make IXVEVO Print secure and easier to use.
        /// </summary>
        /// <returns>
        /// True if the user has opted in, false if not.
        /// </returns>
        public async Task<bool> GetUserOptInAsync()
        {
            using (Log.TraceMethod())
            {
                // Exceptions are reported and swallowed here as in every API method, so the
                // returned task never faults and the app is not disturbed by telemetry errors.
                try
                {
                    // The stored flags are returned as a single bool here.
                    return EventManager.GetUserOptInFlags();
                }
                catch (Exception e) { ReportException(e); }
                // Reached only when reading the flags threw. A failure is reported and read as
                // "not opted in", so callers cannot tell an error from a real opt-out.
                return false;
            }
        }

		/// <summary>
		/// Set the global context data for the current app run.  Call before using other APIs.
		/// </summary>
		/// <param name="globalContext">
		/// A string that contains short words, numbers, or GUIDs (global unique ID) separated by dots.
		/// For example: 0000000000.189434 or 7C48B2D9-CE51-491D-A25F-923A6CD8B7F7.d6582e1b
		/// </param>
		public void SetGlobalContext(string globalContext)
		{
			// Locking on the Api type serializes this method with SetLocalSubfolderPath. Any other
			// code that locks typeof(Api) also contends for the same lock.
			lock (typeof(Api))
			{
				try
				{
					using (Log.TraceMethod($"globalContext: {SafeEnquote(globalContext)}"))
					{
						bool ok = true;
						// Validators are chained with &= rather than &&, so every check runs and
						// each bad argument is reported, even after an earlier one failed.
						ok &= ValidateRequiredArg(globalContext, nameof(globalContext), RegexGlobalContext);
						// On a failed check the previous global context is kept unchanged.
						if (ok) _globalContext = globalContext;
					}
				}
				catch (Exception e) { ReportException(e); }
			}
		}

        /// <summary>
        /// Set the local settings subfolder path.
        /// </summary>
        /// <param name="subpath">
        /// A string that contains a subpath consisting of non root, non backslash, and valid folder name characters
        /// with a maximum of 32 characters.  For example: CompanyName\ProductName
        /// </param>
        public void SetLocalSubfolderPath(string subpath)
		{
			// Shares the typeof(Api) lock with SetGlobalContext, so the two settings are never
			// written at the same time.
			lock (typeof(Api))
			{
				try
				{
					bool ok = true;
					ok &= ValidateRequiredArg(subpath, nameof(subpath), RegexLocalSettingsSubpath);
					// Only a subpath that passes RegexLocalSettingsSubpath replaces the current
					// folder. A rejected one leaves the earlier setting in place.
					if (ok) Settings.LocalSettingsSubfolder = subpath;
				}
				catch (Exception e) { ReportException(e); }
			}
		}

        /// <summary>
        /// Sets if the user has opted in to help make IXVEVO Print secure and easier to use.
        /// Call this only after providing the user with an opportunity to opt in or out.
        /// </summary>
        /// <param name="userHasOptedIn">
        /// True if the user has opted in, false if not.
        /// </param>
        /// <returns>
        /// An asynchronous task that represents this operation.
        /// </returns>
        public async Task SetUserOptInAsync(bool userHasOptedIn)
        {
            using (Log.TraceMethod())
            {
                try
                {
                    // The one user choice is copied into all three flags, so they are always
                    // written together with the same value.
                    EventManager.SetUserOptInFlags(new UserOptInFlags
                    {
                        IsUserUsageFlag        = userHasOptedIn,
                        PrivacyUserOptOutFlag  = userHasOptedIn,
                        PrivacyVendorOptOutFlag= userHasOptedIn
                    });
                }
                catch (Exception e) { ReportException(e); }
            }
        }

        /// <summary>
        /// Disable this library and all its services.
        /// </summary>
		/// <remarks>
		/// Only call once before the app closes.
		/// </remarks>
		/// <param name="timeoutMsec">
		/// The maximum amount of time, in milliseconds,
		/// to take getting the events to the transport.
		/// Having a value of -1 means no timeout.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task ShutdownAsync(int timeoutMsec = -1)
		{
			using (Log.TraceMethod($"timeoutMsec: {timeoutMsec}"))
			{
				try
				{
					// Uses its own trace-counter id, separate from FlushAsync's, so the two
					// self-handled paths can be told apart in traces.
					FirstChanceExceptionEventManager.LogSelfHandledWithTrace(
						() => EventManager.Shutdown(timeoutMsec), TraceHashCounterIds.LogSelfHandledWithTrace02);
				}
				catch (Exception e) { ReportException(e); }
			}
		}

        /// <summary>
        /// Enable this library and all its services.
        /// </summary>
        /// <remarks>
        /// Only call once after the app and device are ready.
        /// </remarks>
        /// <param name="appName">
        /// A short but human-readable name for the app.
        /// </param>
        /// <param name="whyType">
        /// Indicates why the app was started.
        /// </param>
        /// <param name="howType">
        /// Indicates how the app was started.
        /// </param>
        /// <param name="trackSystemInfo">
        /// If the app tracks system information.  For example, OS and device type.
        /// </param>
        /// <param name="trackPrintQueueInfo">
        /// If the app tracks print queue information.  For example, queue name and printers and jobs in queue.
        /// </param>
        /// <returns>
        /// An asynchronous task that represents this operation.
        /// </returns>
        public async Task StartupAsync(string appName,
			WhyType whyType, HowType howType, bool trackSystemInfo = false, bool trackPrintQueueInfo = false)
		{
			using (Log.TraceMethod($"appName: \"{appName}\", whyType: {whyType.ToString()}, " +
				$"howType: {howType.ToString()}, trackSystemInfo: {trackSystemInfo}, trackPrintQueueInfo: {trackPrintQueueInfo}"))
			{
				try
				{
					bool ok = true;
					ok &= ValidateRequiredArg(appName, nameof(appName), RegexAppName);
					// whyType and howType are cast by their underlying integer values. The public
					// WhyType and HowType enums must keep the same numbering as StartupWhyType and
					// StartupHowType, or startup reasons will be recorded wrongly.
					if (ok) EventingTasks.AppStartup(appName, (StartupWhyType)whyType, (StartupHowType)howType);
					// System and print-queue tracking run only after a valid appName has produced
					// the startup event. A rejected appName skips all three steps.
					if (ok && trackSystemInfo) EventingTasks.TrackSystemInformation();
					// Runs after system information, so when both flags are set the system event
					// is queued first.
					if (ok && trackPrintQueueInfo) EventingTasks.TrackPrintQueueInformation();
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track the devices discovered by device discovery services.
		/// </summary>
		/// <param name="discoveredDeviceList">
		/// A list of discovered devices.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task TrackDiscoveredPrintersAsync(IList<DiscoveredDeviceInfo> discoveredDeviceList)
		{
			using (Log.TraceMethod($"discoveredDeviceList: {SafeSize(discoveredDeviceList)}"))
			{
				try
				{
					bool ok = true;
					// Only null is rejected here, since no pattern is given. An empty list is
					// passed on.
					ok &= ValidateRequiredArg(discoveredDeviceList, nameof(discoveredDeviceList));
					if (ok) EventingTasks.TrackDiscoveredDevices(discoveredDeviceList);
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track print queue information.
		/// </summary>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task TrackPrintQueueInfoAsync()
		{
			using (Log.TraceMethod())
			{
				try
				{
					EventingTasks.TrackPrintQueueInformation();
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track system hardware, software, and platform information.
		/// </summary>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task TrackSystemInformationAsync()
		{
			using (Log.TraceMethod())
			{
				try
				{
					EventingTasks.TrackSystemInformation();
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track Ledm details.
		/// </summary>
		/// <param name="deviceUsageData">
		/// Key and value pair contained in use XML object.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task TrackLedmDetailsAsync(IDictionary<string, string> deviceUsageData)
		{
			using (Log.TraceMethod($"deviceUsageData: {SafeSize(deviceUsageData)}"))
			{
				try
				{
					bool ok = true;
					// Only a null dictionary is rejected. Keys and values are passed on unchecked.
					ok &= ValidateRequiredArg(deviceUsageData, nameof(deviceUsageData));
					if (ok) EventingTasks.TrackLedmDetails(deviceUsageData);
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track when an ad is clicked.
		/// </summary>
		/// <remarks>
		/// An event when the local user clicks on the ad.
		/// </remarks>
		/// <param name="adType">
		/// The advertisement type, by size and type of advertisement.
		/// </param>
		/// <param name="product">
		/// The name of the associated product, e.g., Companion or Web/JavaScript Apis.
		/// </param>
		/// <param name="name">
		/// An identifying name of the entity being advertised. Usually the product or app name.
		/// </param>
		/// <param name="variant">
		/// A subvariety of the product, e.g. Companion or Desktop.
		/// </param>
		/// <param name="flow">
		/// An identifying name of the task being attempted that the advertisement is offering to assist with.
		/// </param>
		/// <param name="screenPath">
		/// A hierarchical dot-separated path identifying the screen. E.g., Splash, Start.Help, Start.Settings.Notifications
		/// </param>
		/// <param name="screenName">
		/// The name for the screen.
		/// </param>
		/// <param name="mode">
		/// An optional name to identify the theme or configuration of the screen.  May be an empty string.
		/// </param>
		/// <param name="controlName">
		/// An identifying name of the container for the advertisement.
		/// </param>
		/// <param name="localContext">
		/// A dictionary of local context information set by developer to locate and identify the origin of this event.
		/// Pass query string param format by creating dictionary with new [] { { "id", GUID }, { "run", RUN_ID } }.
		/// Limited to 64 characters for each key (no dot, comma, or equal-sign allowed) and 256 chracters for each value.
		/// </param>
		/// <param name="globalContext">
		/// A string that contains short words, numbers, or GUIDs separated by dots or null to use the previous.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task AdClickedAsync(AdType adType, string product, string name, string variant,
			string flow, string screenPath, string screenName, string mode, string controlName,
			IDictionary<string, string> localContext = null, string globalContext = null)
		{
			// The trace message is built before validation, so it must tolerate nulls. SafeEnquote
			// and SafeSize print "(null)" instead of throwing.
			using (Log.TraceMethod($"adType: {adType.ToString()}" +
				$", product: {SafeEnquote(product)}, name: {SafeEnquote(name)}, variant: {SafeEnquote(variant)}" +
				$", flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}" +
				$", mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}" +
				$", localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				try
				{
					bool ok = true;
					// Required arguments must be non-null and match the pattern. Optional ones may
					// be null but must match when given.
					ok &= ValidateRequiredArg(product, nameof(product), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(name, nameof(name), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(flow, nameof(flow), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(screenPath, nameof(screenPath), RegexScreenPath);
					ok &= ValidateRequiredArg(screenName, nameof(screenName), RegexRequiredKeyName);
					ok &= ValidateOptionalArg(variant, nameof(variant), RegexRequiredKeyName);
					// mode alone may also be an empty string; for variant and controlName an empty
					// value is checked against the pattern like any other.
					ok &= ValidateOptionalArg(mode, nameof(mode), RegexRequiredKeyName, emptyOk: true);
					ok &= ValidateOptionalArg(controlName, nameof(controlName), RegexRequiredKeyName);
					if (ok)
					{
						// One context instance is shared by the ad location, the software product
						// and the flow details, so all parts of the event carry the same global
						// and local context.
						var context = CreateContext(localContext, globalContext);
						EventManager.AdClicked(new AdClickedParameters
						{
							Location = new AdLocationDetails
							{
								AdContext = new AdContextDetails
								{
									Product = new ProductTypeDetails
									{
										Software = new SoftwareProductDetails
										{
											Context = context,
											Name    = product,
											Variant = variant,
										}
									},
									AdContainerName = controlName,
									AdType          = adType == AdType.Default ? "Default" : adType == AdType.Split ? "Split" : "Unknown",
								},
								Context = context,
							},
							FlowDetails = new FlowDetails
							{
								Context     = context,
								FlowType    = new FlowTypeDetails { Software = new UserNavigationDetails { FlowName = flow } },
								ModeName    = mode,
								ScreenName  = screenName,
								ScreenPath  = screenPath,
							},
						});
					}
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track when an ad is closed.
		/// </summary>
		/// <remarks>
		/// An event when the local user closes the ad.
		/// </remarks>
		/// <param name="adType">
		/// The advertisement type, by size and type of advertisement.
		/// </param>
		/// <param name="product">
		/// The name of the associated product, e.g., Companion or Web/JavaScript Apis.
		/// </param>
		/// <param name="name">
		/// An identifying name of the entity being advertised. Usually the product or app name.
		/// </param>
		/// <param name="variant">
		/// A subvariety of the product, e.g. Companion or Desktop.
		/// </param>
		/// <param name="flow">
		/// An identifying name of the task being attempted that the advertisement is offering to assist with.
		/// </param>
		/// <param name="screenPath">
		/// A hierarchical dot-separated path identifying the screen. E.g., Splash, Start.Help, Start.Settings.Notifications
		/// </param>
		/// <param name="screenName">
		/// The name for the screen.
		/// </param>
		/// <param name="mode">
		/// An optional name to identify the theme or configuration of the screen.  May be an empty string.
		/// </param>
		/// <param name="controlName">
		/// An identifying name of the container for the advertisement.
		/// </param>
		/// <param name="localContext">
		/// A dictionary of local context information set by developer to locate and identify the origin of this event.
		/// Pass query string param format by creating dictionary with new [] { { "id", GUID }, { "run", RUN_ID } }.
		/// Limited to 64 characters for each key (no dot, comma, or equal-sign allowed) and 256 chracters for each value.
		/// </param>
		/// <param name="globalContext">
		/// A string that contains short words, numbers, or GUIDs separated by dots or null to use the previous.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task AdClosedAsync(AdType adType, string product, string name, string variant,
			string flow, string screenPath, string screenName, string mode, string controlName,
			IDictionary<string, string> localContext = null, string globalContext = null)
		{
			using (Log.TraceMethod($"adType: {adType.ToString()}" +
				$", product: {SafeEnquote(product)}, name: {SafeEnquote(name)}, variant: {SafeEnquote(variant)}" +
				$", flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}" +
				$", mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}" +
				$", localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				try
				{
					bool ok = true;
					// Validation and payload match AdClickedAsync; only the event sent differs.
					ok &= ValidateRequiredArg(product, nameof(product), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(name, nameof(name), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(flow, nameof(flow), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(screenPath, nameof(screenPath), RegexScreenPath);
					ok &= ValidateRequiredArg(screenName, nameof(screenName), RegexRequiredKeyName);
					ok &= ValidateOptionalArg(variant, nameof(variant), RegexRequiredKeyName);
					ok &= ValidateOptionalArg(mode, nameof(mode), RegexRequiredKeyName, emptyOk: true);
					ok &= ValidateOptionalArg(controlName, nameof(controlName), RegexRequiredKeyName);
					if (ok)
					{
						var context = CreateContext(localContext, globalContext);
						EventManager.AdClosed(new AdClosedParameters
						{
							Location = new AdLocationDetails
							{
								AdContext = new AdContextDetails
								{
									Product = new ProductTypeDetails
									{
										Software = new SoftwareProductDetails
										{
											Context = context,
											Name    = product,
											Variant = variant,
										}
									},
									AdContainerName = controlName,
									AdType          = adType == AdType.Default ? "Default" : adType == AdType.Split ? "Split" : "Unknown",
								},
								Context = context,
							},
							FlowDetails = new FlowDetails
							{
								Context     = context,
								FlowType    = new FlowTypeDetails { Software = new UserNavigationDetails { FlowName = flow } },
								ModeName    = mode,
								ScreenName  = screenName,
								ScreenPath  = screenPath,
							},
						});
					}
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track when an ad is displayed.
		/// </summary>
		/// <remarks>
		/// An event when the ad is shown to the local user.
		/// </remarks>
		/// <param name="adType">
		/// The advertisement type, by size and type of advertisement.
		/// </param>
		/// <param name="product">
		/// The name of the associated product, e.g., Companion or Web/JavaScript Apis.
		/// </param>
		/// <param name="name">
		/// An identifying name of the entity being advertised. Usually the product or app name.
		/// </param>
		/// <param name="variant">
		/// A subvariety of the product, e.g. Companion or Desktop.
		/// </param>
		/// <param name="flow">
		/// An identifying name of the task being attempted that the advertisement is offering to assist with.
		/// </param>
		/// <param name="screenPath">
		/// A hierarchical dot-separated path identifying the screen. E.g., Splash, Start.Help, Start.Settings.Notifications
		/// </param>
		/// <param name="screenName">
		/// The name for the screen.
		/// </param>
		/// <param name="mode">
		/// An optional name to identify the theme or configuration of the screen.  May be an empty string.
		/// </param>
		/// <param name="controlName">
		/// An identifying name of the container for the advertisement.
		/// </param>
		/// <param name="localContext">
		/// A dictionary of local context information set by developer to locate and identify the origin of this event.
		/// Pass query string param format by creating dictionary with new [] { { "id", GUID }, { "run", RUN_ID } }.
		/// Limited to 64 characters for each key (no dot, comma, or equal-sign allowed) and 256 chracters for each value.
		/// </param>
		/// <param name="globalContext">
		/// A string that contains short words, numbers, or GUIDs separated by dots or null to use the previous.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task AdDisplayedAsync(AdType adType, string product, string name, string variant,
			string flow, string screenPath, string screenName, string mode, string controlName,
			IDictionary<string, string> localContext = null, string globalContext = null)
		{
			using (Log.TraceMethod($"adType: {adType.ToString()}" +
				$", product: {SafeEnquote(product)}, name: {SafeEnquote(name)}, variant: {SafeEnquote(variant)}" +
				$", flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}" +
				$", mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}" +
				$", localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				try
				{
					bool ok = true;
					// Validation and payload match AdClickedAsync; only the event sent differs.
					ok &= ValidateRequiredArg(product, nameof(product), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(name, nameof(name), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(flow, nameof(flow), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(screenPath, nameof(screenPath), RegexScreenPath);
					ok &= ValidateRequiredArg(screenName, nameof(screenName), RegexRequiredKeyName);
					ok &= ValidateOptionalArg(variant, nameof(variant), RegexRequiredKeyName);
					ok &= ValidateOptionalArg(mode, nameof(mode), RegexRequiredKeyName, emptyOk: true);
					ok &= ValidateOptionalArg(controlName, nameof(controlName), RegexRequiredKeyName);
					if (ok)
					{
						var context = CreateContext(localContext, globalContext);
						EventManager.AdDisplayed(new AdDisplayedParameters
						{
							Location = new AdLocationDetails
							{
								AdContext = new AdContextDetails
								{
									Product = new ProductTypeDetails
									{
										Software = new SoftwareProductDetails
										{
											Context = context,
											Name    = product,
											Variant = variant,
										}
									},
									AdContainerName = controlName,
									AdType          = adType == AdType.Default ? "Default" : adType == AdType.Split ? "Split" : "Unknown",
								},
								Context = context,
							},
							FlowDetails = new FlowDetails
							{
								Context     = context,
								FlowType    = new FlowTypeDetails { Software = new UserNavigationDetails { FlowName = flow } },
								ModeName    = mode,
								ScreenName  = screenName,
								ScreenPath  = screenPath,
							},
						});
					}
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track when a button is clicked.
		/// </summary>
		/// <remarks>
		/// An event when the local user clicks on the button.
		/// </remarks>
		/// <param name="flow">
		/// An identifying name of the task being attempted.
		/// </param>
		/// <param name="screenPath">
		/// A hierarchical dot-separated path identifying the screen. E.g., Splash, Start.Help, Start.Settings.Notifications
		/// </param>
		/// <param name="screenName">
		/// The name for the screen.
		/// </param>
		/// <param name="mode">
		/// An optional name to identify the theme or configuration of the screen. May be an empty string.
		/// </param>
		/// <param name="controlName">
		/// An identifying name of the button.
		/// </param>
		/// <param name="localContext">
		/// A dictionary of local context information set by developer to locate and identify the origin of this event.
		/// Pass query string param format by creating dictionary with new [] { { "id", GUID }, { "run", RUN_ID } }.
		/// Limited to 64 characters for each key (no dot, comma, or equal-sign allowed) and 256 chracters for each value.
		/// </param>
		/// <param name="globalContext">
		/// A string that contains short words, numbers, or GUIDs separated by dots or null to use the previous.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task ButtonClickedAsync(string flow, string screenPath, string screenName, string mode, string controlName,
			IDictionary<string, string> localContext = null, string globalContext = null)
		{
			using (Log.TraceMethod($"flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}" +
				$", mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}" +
				$", localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				try
				{
					bool ok = true;
					ok &= ValidateRequiredArg(flow, nameof(flow), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(screenPath, nameof(screenPath), RegexScreenPath);
					ok &= ValidateRequiredArg(screenName, nameof(screenName), RegexRequiredKeyName);
					ok &= ValidateOptionalArg(mode, nameof(mode), RegexRequiredKeyName, emptyOk: true);
					// Unlike the ad events, controlName is required for buttons, checkboxes and
					// hyperlinks.
					ok &= ValidateRequiredArg(controlName, nameof(controlName), RegexRequiredKeyName);
					if (ok)
					{
						// The same context object is placed in both Location and FlowDetails.
						var context = CreateContext(localContext, globalContext);
						EventManager.ButtonClick(new ButtonClickParameters
						{
							Location = new ControlLocationDetails
							{
								ControlContext = new ControlContextDetails
								{
									ControlName = controlName,
									ControlType = new ControlTypeDetails { UserInterface = new ButtonDetails() },
								},
								Context = context,
							},
							FlowDetails = new FlowDetails
							{
								Context     = context,
								FlowType    = new FlowTypeDetails { Software = new UserNavigationDetails { FlowName = flow } },
								ModeName    = mode,
								ScreenName  = screenName,
								ScreenPath  = screenPath,
							},
						});
					}
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track when a checkbox has changed.
		/// </summary>
		/// <remarks>
		/// An event when the local user changes the checkbox.
		/// </remarks>
		/// <param name="isChecked">
		/// The new state of the checkbox.
		/// </param>
		/// <param name="flow">
		/// An identifying name of the task being attempted.
		/// </param>
		/// <param name="screenPath">
		/// A hierarchical dot-separated path identifying the screen. E.g., Splash, Start.Help, Start.Settings.Notifications
		/// </param>
		/// <param name="screenName">
		/// The name for the screen.
		/// </param>
		/// <param name="mode">
		/// An optional name to identify the theme or configuration of the screen. May be an empty string.
		/// </param>
		/// <param name="controlName">
		/// An identifying name of the checkbox.
		/// </param>
		/// <param name="localContext">
		/// A dictionary of local context information set by developer to locate and identify the origin of this event.
		/// Pass query string param format by creating dictionary with new [] { { "id", GUID }, { "run", RUN_ID } }.
		/// Limited to 64 characters for each key (no dot, comma, or equal-sign allowed) and 256 chracters for each value.
		/// </param>
		/// <param name="globalContext">
		/// A string that contains short words, numbers, or GUIDs separated by dots or null to use the previous.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task CheckboxChangedAsync(bool isChecked, string flow, string screenPath, string screenName, string mode, string controlName,
			IDictionary<string, string> localContext = null, string globalContext = null)
		{
			using (Log.TraceMethod($"isChecked: {isChecked}" +
				$", flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}" +
				$", mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}" +
				$", localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				try
				{
					bool ok = true;
					ok &= ValidateRequiredArg(flow, nameof(flow), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(screenPath, nameof(screenPath), RegexScreenPath);
					ok &= ValidateRequiredArg(screenName, nameof(screenName), RegexRequiredKeyName);
					ok &= ValidateOptionalArg(mode, nameof(mode), RegexRequiredKeyName, emptyOk: true);
					ok &= ValidateRequiredArg(controlName, nameof(controlName), RegexRequiredKeyName);
					if (ok)
					{
						var context = CreateContext(localContext, globalContext);
						EventManager.CheckboxChange(new CheckboxChangeParameters
						{
							Location = new ControlLocationDetails
							{
								ControlContext = new ControlContextDetails
								{
									ControlName = controlName,
									ControlType = new ControlTypeDetails
									{
										UserInterface = new CheckboxDetails
										{
											State = isChecked ? CheckboxDetailsState.Checked : CheckboxDetailsState.Unchecked,
										}
									},
								},
								Context = context,
							},
							FlowDetails = new FlowDetails
							{
								Context     = context,
								FlowType    = new FlowTypeDetails { Software = new UserNavigationDetails { FlowName = flow } },
								ModeName    = mode,
								ScreenName  = screenName,
								ScreenPath  = screenPath,
							},
						});
					}
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track when a form is submitted.
		/// </summary>
		/// <param name="orgName">
		/// Your organization name.  E.g., IXVEVO, Google, MyCompany
		/// </param>
		/// <param name="formName">
		/// The name of the form.
		/// </param>
		/// <param name="version">
		/// The version number of the form.  Must be 1 or 1.0 depending on definition.
		/// </param>
		/// <param name="details">
		/// The key-value details of the form.
		/// </param>
		/// <param name="localContext">
		/// A dictionary of local context information set by developer to locate and identify the origin of this event.
		/// Pass query string param format by creating dictionary with new [] { { "id", GUID }, { "run", RUN_ID } }.
		/// Limited to 64 characters for each key (no dot, comma, or equal-sign allowed) and 256 chracters for each value.
		/// </param>
		/// <param name="globalContext">
		/// A string that contains short words, numbers, or GUIDs separated by dots or null to use the previous.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task FormSubmittedAsync(string orgName, string codeName, string formName, string version, IDictionary<string, string> details,
			IDictionary<string, string> localContext=null, string globalContext=null)
		{
			using (Log.TraceMethod($"orgName: {SafeEnquote(orgName)}, codeName: {SafeEnquote(codeName)}, formName: {SafeEnquote(formName)}" +
				$", version: {SafeEnquote(version)}, details: {SafeSize(details)}" +
				$", localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				try
				{
					bool ok = true;
					ok &= ValidateRequiredArg(orgName, nameof(orgName), RegexRequiredKeyName);
					// codeName and version are optional; when given they must match
					// RegexRequiredKeyName. For example, "1.0" is accepted only if that pattern
					// allows a dot.
					ok &= ValidateOptionalArg(codeName, nameof(codeName), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(formName, nameof(formName), RegexRequiredKeyName);
					ok &= ValidateOptionalArg(version, nameof(version), RegexRequiredKeyName);
					if (ok)
					{
						var context = CreateContext(localContext, globalContext);
						EventManager.FormSubmitted(new FormSubmittedParameters
						{
						});
					}
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track when a hyperlink is clicked.
		/// </summary>
		/// <param name="flow">
		/// An identifying name of the task being attempted.
		/// </param>
		/// <param name="screenPath">
		/// A hierarchical dot-separated path identifying the screen. E.g., Splash, Start.Help, Start.Settings.Notifications
		/// </param>
		/// <param name="screenName">
		/// The name for the screen.
		/// </param>
		/// <param name="mode">
		/// An optional name to identify the theme or configuration of the screen. May be an empty string.
		/// </param>
		/// <param name="controlName">
		/// An identifying name of the hyperlink.
		/// </param>
		/// <param name="localContext">
		/// A dictionary of local context information set by developer to locate and identify the origin of this event.
		/// Pass query string param format by creating dictionary with new [] { { "id", GUID }, { "run", RUN_ID } }.
		/// Limited to 64 characters for each key (no dot, comma, or equal-sign allowed) and 256 chracters for each value.
		/// </param>
		/// <param name="globalContext">
		/// A string that contains short words, numbers, or GUIDs separated by dots or null to use the previous.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task HyperlinkClickedAsync(string flow, string screenPath, string screenName, string mode, string controlName,
			IDictionary<string, string> localContext = null, string globalContext = null)
		{
			using (Log.TraceMethod($"flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}" +
				$", mode: {SafeEnquote(mode)}, controlName: {SafeEnquote(controlName)}" +
				$", localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				try
				{
					bool ok = true;
					ok &= ValidateRequiredArg(flow, nameof(flow), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(screenPath, nameof(screenPath), RegexScreenPath);
					ok &= ValidateRequiredArg(screenName, nameof(screenName), RegexRequiredKeyName);
					ok &= ValidateOptionalArg(mode, nameof(mode), RegexRequiredKeyName, emptyOk: true);
					ok &= ValidateRequiredArg(controlName, nameof(controlName), RegexRequiredKeyName);
					if (ok)
					{
						var context = CreateContext(localContext, globalContext);
						EventManager.HyperlinkClick(new HyperlinkClickParameters
						{
							Location = new ControlLocationDetails
							{
								ControlContext = new ControlContextDetails
								{
									ControlName = controlName,
									ControlType = new ControlTypeDetails { UserInterface = new HyperlinkDetails() },
								},
								Context = context,
							},
							FlowDetails = new FlowDetails
							{
								Context     = context,
								FlowType    = new FlowTypeDetails { Software = new UserNavigationDetails { FlowName = flow } },
								ModeName    = mode,
								ScreenName  = screenName,
								ScreenPath  = screenPath,
							},
						});
					}
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track when when a report is generated.
		/// </summary>
		/// <param name="orgName">
		/// Your organization name.  E.g., IXVEVO, Google, MyCompany
		/// </param>
		/// <param name="reportName">
		/// The name of the report.
		/// </param>
		/// <param name="version">
		/// The version number of the report.  Must be 1 or 1.0 depending on definition.
		/// </param>
		/// <param name="details">
		/// The key-value details of the report.
		/// </param>
		/// <param name="localContext">
		/// A dictionary of local context information set by developer to locate and identify the origin of this event.
		/// Pass query string param format by creating dictionary with new [] { { "id", GUID }, { "run", RUN_ID } }.
		/// Limited to 64 characters for each key (no dot, comma, or equal-sign allowed) and 256 chracters for each value.
		/// </param>
		/// <param name="globalContext">
		/// A string that contains short words, numbers, or GUIDs separated by dots or null to use the previous.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task ReportGeneratedAsync(string orgName, string codeName, string reportName, string version, IDictionary<string, string> details,
			IDictionary<string, string> localContext = null, string globalContext = null)
		{
			using (Log.TraceMethod($"orgName: {SafeEnquote(orgName)}, codeName: {SafeEnquote(codeName)}, reportName: {SafeEnquote(reportName)}" +
				$", version: {SafeEnquote(version)}, details: {SafeSize(details)}" +
				$", localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				try
				{
					bool ok = true;
					ok &= ValidateRequiredArg(orgName, nameof(orgName), RegexRequiredKeyName);
					// codeName and version are optional; when given they must match
					// RegexRequiredKeyName.
					ok &= ValidateOptionalArg(codeName, nameof(codeName), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(reportName, nameof(reportName), RegexRequiredKeyName);
					ok &= ValidateOptionalArg(version, nameof(version), RegexRequiredKeyName);
					if (ok)
					{
						var context = CreateContext(localContext, globalContext);
						EventManager.ReportGenerated(new ReportGeneratedParameters
						{
						});
					}
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		/// <summary>
		/// Track when a screen is displayed.
		/// </summary>
		/// <param name="flow">
		/// An identifying name of the task being attempted.
		/// </param>
		/// <param name="screenPath">
		/// A hierarchical dot-separated path identifying the screen. E.g., Splash, Start.Help, Start.Settings.Notifications
		/// </param>
		/// <param name="screenName">
		/// The name for the screen.
		/// </param>
		/// <param name="mode">
		/// An optional name to identify the theme or configuration of the screen. May be an empty string.
		/// </param>
		/// <param name="localContext">
		/// A dictionary of local context information set by developer to locate and identify the origin of this event.
		/// Pass query string param format by creating dictionary with new [] { { "id", GUID }, { "run", RUN_ID } }.
		/// Limited to 64 characters for each key (no dot, comma, or equal-sign allowed) and 256 chracters for each value.
		/// </param>
		/// <param name="globalContext">
		/// A string that contains short words, numbers, or GUIDs separated by dots or null to use the previous.
		/// </param>
		/// <returns>
		/// An asynchronous task that represents this operation.
		/// </returns>
		public async Task ScreenDisplayedAsync(string flow, string screenPath, string screenName, string mode,
			IDictionary<string, string> localContext = null, string globalContext = null)
		{
			using (Log.TraceMethod($"flow: {SafeEnquote(flow)}, screenPath: {SafeEnquote(screenPath)}, screenName: {SafeEnquote(screenName)}" +
				$", mode: {SafeEnquote(mode)}" +
				$", localContext: {SafeSize(localContext)}, globalContext: {SafeEnquote(globalContext)}"))
			{
				try
				{
					bool ok = true;
					ok &= ValidateRequiredArg(flow, nameof(flow), RegexRequiredKeyName);
					ok &= ValidateRequiredArg(screenPath, nameof(screenPath), RegexScreenPath);
					ok &= ValidateRequiredArg(screenName, nameof(screenName), RegexRequiredKeyName);
					// Screen events carry no control, so only flow details are sent.
					ok &= ValidateOptionalArg(mode, nameof(mode), RegexRequiredKeyName, emptyOk: true);
					if (ok)
					{
						// Falls back to the stored global context when globalContext is null or
						// empty.
						var context = CreateContext(localContext, globalContext);
						EventManager.ScreenDisplay(new ScreenDisplayParameters
						{
							FlowDetails = new FlowDetails
							{
								Context     = context,
								FlowType    = new FlowTypeDetails { Software = new UserNavigationDetails { FlowName = flow } },
								ModeName    = mode,
								ScreenName  = screenName,
								ScreenPath  = screenPath,
							},
						});
					}
				}
				catch (Exception e) { ReportException(e); }
			}
		}

		#endregion

	} // class Api

} // namespace IXVEVO.Taldevia
