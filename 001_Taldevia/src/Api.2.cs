using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.Notifications;
using Taldevia.PCL.Core.Utils;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Eventing.EventingTasks;
using Taldevia.PCL.Extra.Collection;
using Taldevia.PCL.Extra.Config;
using Taldevia.PCL.PCLStorage;

namespace Taldevia
{
    public partial class Api
    {
        /// <summary>
        /// Maps the public ScanShortcutType to the internal shortcut enum one member at a time, not
        /// by casting, so the two enums may differ in their numeric values. Any value without a
        /// case falls through to the exception below.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "PatternMatchingIsComplete")]
        private static ScanAcquireTaskDetails.Shortcut ToInternal(ScanShortcutType value)
        {
            switch (value)
            {
                case ScanShortcutType.Unknown:
                    return ScanAcquireTaskDetails.Shortcut.Unknown;

                case ScanShortcutType.EmailJpg:
                    return ScanAcquireTaskDetails.Shortcut.EmailJpg;

                case ScanShortcutType.EmailPdf:
                    return ScanAcquireTaskDetails.Shortcut.EmailPdf;

                case ScanShortcutType.EveryDayScan:
                    return ScanAcquireTaskDetails.Shortcut.EveryDayScan;

                case ScanShortcutType.SaveJpg:
                    return ScanAcquireTaskDetails.Shortcut.SaveJpg;

                case ScanShortcutType.SavePdf:
                    return ScanAcquireTaskDetails.Shortcut.SavePdf;

                case ScanShortcutType.SaveText:
                    return ScanAcquireTaskDetails.Shortcut.SaveText;

                case ScanShortcutType.SendCloud:
                    return ScanAcquireTaskDetails.Shortcut.SendCloud;

                case ScanShortcutType.User:
                    return ScanAcquireTaskDetails.Shortcut.User;
            }

            // This is reached only for a value that has no case above, for example an integer cast
            // to the enum. The message carries the raw number, so a value of 42 reads "[Undefined
            // ScanShortcutType: 42]".
            throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined ScanShortcutType: " + (int)value + "]");
        }

        /// <summary>
        /// Maps ScanShortcutVarianceType by name rather than by numeric value. A member added to
        /// the public enum without a case here throws instead of mapping silently.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "PatternMatchingIsComplete")]
        private static ScanAcquireTaskDetails.ShortcutVariance ToInternal(ScanShortcutVarianceType value)
        {
            switch (value)
            {
                case ScanShortcutVarianceType.Unknown:
                    return ScanAcquireTaskDetails.ShortcutVariance.Unknown;

                case ScanShortcutVarianceType.Modified:
                    return ScanAcquireTaskDetails.ShortcutVariance.Modified;

                case ScanShortcutVarianceType.ModifiedOneOff:
                    return ScanAcquireTaskDetails.ShortcutVariance.ModifiedOneOff;

                case ScanShortcutVarianceType.Original:
                    return ScanAcquireTaskDetails.ShortcutVariance.Original;

                case ScanShortcutVarianceType.OriginalOneOff:
                    return ScanAcquireTaskDetails.ShortcutVariance.OriginalOneOff;

                case ScanShortcutVarianceType.User:
                    return ScanAcquireTaskDetails.ShortcutVariance.User;

                case ScanShortcutVarianceType.UserOneOff:
                    return ScanAcquireTaskDetails.ShortcutVariance.UserOneOff;
            }

            throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined ScanShortcutVarianceType: " + (int)value + "]");
        }

        /// <summary>
        /// Maps ScanSourceType to the internal source enum case by case. An unlisted value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "PatternMatchingIsComplete")]
        private static ScanAcquireTaskDetails.Source ToInternal(ScanSourceType value)
        {
            switch (value)
            {
                case ScanSourceType.Unknown:
                    return ScanAcquireTaskDetails.Source.Unknown;

                case ScanSourceType.AdfSimplex:
                    return ScanAcquireTaskDetails.Source.AdfSimplex;

                case ScanSourceType.AdfDuplexBook:
                    return ScanAcquireTaskDetails.Source.AdfDuplexBook;

                case ScanSourceType.AdfDuplexTablet:
                    return ScanAcquireTaskDetails.Source.AdfDuplexTablet;

                case ScanSourceType.Flatbed:
                    return ScanAcquireTaskDetails.Source.Flatbed;
            }

            throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined ScanSourceType: " + (int)value + "]");
        }

        /// <summary>
        /// Maps PrintItemType to the internal source item type. An unlisted value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "PatternMatchingIsComplete")]
        private static PrintBasicTaskDetails.SourceItemType ToInternal(PrintItemType value)
        {
            switch (value)
            {
                case PrintItemType.Unknown:
                    return PrintBasicTaskDetails.SourceItemType.Unknown;

                case PrintItemType.Document:
                    return PrintBasicTaskDetails.SourceItemType.Document;

                case PrintItemType.PhotoMulti:
                    return PrintBasicTaskDetails.SourceItemType.PhotoMulti;

                case PrintItemType.PhotoSingle:
                    return PrintBasicTaskDetails.SourceItemType.PhotoSingle;
            }

            throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined PrintItemType: " + (int)value + "]");
        }

        /// <summary>
        /// Maps PrintMimeType to the internal source MIME type. Only Unknown, ApplicationPdf and
        /// Image are accepted, and anything else throws.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "PatternMatchingIsComplete")]
        private static PrintBasicTaskDetails.SourceMimeType ToInternal(PrintMimeType value)
        {
            switch (value)
            {
                case PrintMimeType.Unknown:
                    return PrintBasicTaskDetails.SourceMimeType.Unknown;

                case PrintMimeType.ApplicationPdf:
                    return PrintBasicTaskDetails.SourceMimeType.ApplicationPdf;

                case PrintMimeType.Image:
                    return PrintBasicTaskDetails.SourceMimeType.Image;
            }

            throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined PrintMimeType: " + (int)value + "]");
        }

        /// <summary>
        /// Maps PrintPageSizeType to the internal print size. The member names differ in casing,
        /// such as Size3p5x5 and Size3P5X5, so a plain cast or name lookup by string would not line
        /// up.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "PatternMatchingIsComplete")]
        private static PrintBasicTaskDetails.SourceItemPrintSize ToInternal(PrintPageSizeType value)
        {
            switch (value)
            {
                case PrintPageSizeType.Unknown:
                    return PrintBasicTaskDetails.SourceItemPrintSize.Unknown;

                case PrintPageSizeType.Full:
                    return PrintBasicTaskDetails.SourceItemPrintSize.Full;

                case PrintPageSizeType.Size3p5x5:
                    return PrintBasicTaskDetails.SourceItemPrintSize.Size3P5X5;

                case PrintPageSizeType.Size4x6:
                    return PrintBasicTaskDetails.SourceItemPrintSize.Size4X6;

                case PrintPageSizeType.Size5x7:
                    return PrintBasicTaskDetails.SourceItemPrintSize.Size5X7;

                case PrintPageSizeType.Size8x10:
                    return PrintBasicTaskDetails.SourceItemPrintSize.Size8X10;

                case PrintPageSizeType.Size9x13Cm:
                    return PrintBasicTaskDetails.SourceItemPrintSize.Size9X13Cm;

                case PrintPageSizeType.Size10x15Cm:
                    return PrintBasicTaskDetails.SourceItemPrintSize.Size10X15Cm;

                case PrintPageSizeType.Size13x18Cm:
                    return PrintBasicTaskDetails.SourceItemPrintSize.Size13X18Cm;
            }

            throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined PrintPageSizeType: " + (int)value + "]");
        }

        /// <summary>
        /// Maps PrintSubsystemType to the internal subsystem type. An unlisted value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "PatternMatchingIsComplete")]
        private static PrintBasicTaskDetails.SubsystemType ToInternal(PrintSubsystemType value)
        {
            switch (value)
            {
                case PrintSubsystemType.Unknown:
                    return PrintBasicTaskDetails.SubsystemType.Unknown;

                case PrintSubsystemType.Ipp:
                    return PrintBasicTaskDetails.SubsystemType.Ipp;

                case PrintSubsystemType.Native:
                    return PrintBasicTaskDetails.SubsystemType.Native;
            }

            throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined PrintSubsystemType: " + (int)value + "]");
        }

        /// <summary>
        /// Maps ImageMimeType to the internal image MIME type. An unlisted value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "PatternMatchingIsComplete")]
        private static ImageAcquireTaskDetails.MimeType ToInternal(ImageMimeType value)
        {
            switch (value)
            {
                case ImageMimeType.Unknown:
                    return ImageAcquireTaskDetails.MimeType.Unknown;

                case ImageMimeType.ApplicationPdf:
                    return ImageAcquireTaskDetails.MimeType.ApplicationPdf;

                case ImageMimeType.ImageBmp:
                    return ImageAcquireTaskDetails.MimeType.ImageBmp;

                case ImageMimeType.ImageJpg:
                    return ImageAcquireTaskDetails.MimeType.ImageJpg;

                case ImageMimeType.ImagePng:
                    return ImageAcquireTaskDetails.MimeType.ImagePng;

                case ImageMimeType.ImageTiff:
                    return ImageAcquireTaskDetails.MimeType.ImageTiff;
            }

            throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined ImageMimeType: " + (int)value + "]");
        }

        /// <summary>
        /// Maps ImageItemType to the internal image item type. An unlisted value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "PatternMatchingIsComplete")]
        private static ImageAcquireTaskDetails.ItemType ToInternal(ImageItemType value)
        {
            switch (value)
            {
                case ImageItemType.Unknown:
                    return ImageAcquireTaskDetails.ItemType.Unknown;

                case ImageItemType.Document:
                    return ImageAcquireTaskDetails.ItemType.Document;

                case ImageItemType.Photo:
                    return ImageAcquireTaskDetails.ItemType.Photo;
            }

            throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined ImageItemType: " + (int)value + "]");
        }

        /// <summary>
        /// Maps ImageSource to the internal image source. An unlisted value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "PatternMatchingIsComplete")]
        private static ImageAcquireTaskDetails.Source ToInternal(ImageSource value)
        {
            switch (value)
            {
                case ImageSource.Unknown:
                    return ImageAcquireTaskDetails.Source.Unknown;

                case ImageSource.Camera:
                    return ImageAcquireTaskDetails.Source.Camera;

                case ImageSource.File:
                    return ImageAcquireTaskDetails.Source.File;
            }

            throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined ImageSource: " + (int)value + "]");
        }

        /// <summary>
        /// Builds the context for a single event. A non-empty globalContext argument overrides the
        /// stored _globalContext for this event only, while null or an empty string falls back to
        /// the stored value. A LocalContext is attached only when localContext is not null.
        /// </summary>
        private static EventContext CreateContext(IDictionary<string, string> localContext = null, string globalContext = null)
        {
            if (!String.IsNullOrEmpty(globalContext))
            {
                return (localContext == null)
                    ? new EventContext(new GlobalContext(globalContext))
                    : new EventContext(new GlobalContext(globalContext), new LocalContext(localContext));
            }

            return (localContext == null)
                ? new EventContext(new GlobalContext(_globalContext))
                : new EventContext(new GlobalContext(_globalContext), new LocalContext(localContext));
        }

        /// <summary>
        /// Formats a string for trace output so that null can be told apart from text. Null becomes
        /// (null), and abc becomes "abc" with the quotes, which makes an empty string show as "".
        /// </summary>
        private static string SafeEnquote(string text)
        {
            return (text == null) ? "(null)" : ("\"" + text + "\"");
        }

        /// <summary>
        /// Logs only the count of a dictionary, never its contents. A dictionary with three entries
        /// shows as [3 item(s)], and null shows as (null).
        /// </summary>
        private static string SafeSize(IDictionary<string, bool> dictionary)
        {
            return (dictionary == null) ? "(null)" : String.Format("[{0} item(s)]", dictionary.Count);
        }

        private static string SafeSize(IDictionary<string, string> dictionary)
        {
            return (dictionary == null) ? "(null)" : String.Format("[{0} item(s)]", dictionary.Count);
        }

        /// <summary>
        /// Logs only the number of discovered devices. Null shows as (null), so a null list never
        /// throws during tracing.
        /// </summary>
        private static string SafeSize(IList<DiscoveredDeviceInfo> list)
        {
            return (list == null) ? "(null)" : String.Format("[{0} item(s)]", list.Count);
        }

        #region Public Api - Instance Lifetime

        /// <summary>
        /// Waits for pending telemetry to be sent, up to timeoutMsec, which defaults to 10 seconds.
        /// It is passed HowType.Blocked and cannot be cancelled by the caller. Any failure is
        /// reported rather than thrown.
        /// </summary>
        public async Task FlushAsync(int timeoutMsec = 10000)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            // Log.TraceMethod returns a disposable scope that ends when this block exits. A null
            // in a using statement is legal and disposes nothing, so turning the constant off
            // costs nothing.
            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("timeoutMsec: {0}", timeoutMsec)) : null)
            {
                try
                {
                    await AppTelemetry.FlushAsync(CancellationToken.None, HowType.Blocked, timeoutMsec);
                }
                catch (Exception ex)
                {
                    // Every public method swallows its exceptions after reporting them. A
                    // telemetry fault must therefore never reach the host app.
                    ReportException(ex);
                }
            }
        }

        public async Task<bool> GetUserOptInAsync()
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod() : null)
            {
                try
                {
                    // Returns the cached choice once it has been determined and asks AppTelemetry
                    // only before that. If the call throws, the result is false, so an error
                    // counts as not opted in.
                    return UserOptInHasBeenDetermined
                        ? UserHasOptedIn
                        : await AppTelemetry.GetUserOptInAsync();
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }

                return false;
            }
        }

        /// <summary>
        /// Replaces the global context that is used by events that don't pass their own. The value
        /// is stored only when it matches RegexGlobalContext, and an invalid value leaves the
        /// previous one in place.
        /// </summary>
        public void SetGlobalContext(string globalContext)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            bool okToGo = true;

            // Holds a lock on the Api type object, so this is serialised with the other setters
            // that lock the same object. CreateContext reads _globalContext without taking this
            // lock.
            lock (typeof(Api))
            {
                try
                {
                    using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("globalContext: {0}", SafeEnquote(globalContext))) : null)
                    {
                        if (okToGo &= ValidateRequiredArg(globalContext, "globalContext", RegexGlobalContext))
                        {
                            _globalContext = globalContext;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Sets the subfolder used for local settings. The lock and validation follow the same
        /// rules as SetGlobalContext, but this method writes no trace.
        /// </summary>
        public void SetLocalSubfolderPath(string subpath)
        {
            bool okToGo = true;

            lock (typeof(Api))
            {
                try
                {
                    if (okToGo &= ValidateRequiredArg(subpath, "subpath", RegexLocalSettingsSubpath))
                    {
                        Settings.LocalSettingsSubfolder = subpath;
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        public async Task SetUserOptInAsync(bool userHasOptedIn)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod() : null)
            {
                try
                {
                    await AppTelemetry.SetUserOptInAsync(userHasOptedIn);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// The TimeSpan is built from milliseconds, so the default of 10000 gives a 10 second
        /// limit. A negative value is passed through unchanged.
        /// </summary>
        public async Task ShutdownAsync(int timeoutMsec = 10000)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("timeoutMsec: {0}", timeoutMsec)) : null)
            {
                try
                {
                    var timeout = new TimeSpan(0, 0, 0, 0, timeoutMsec);

                    await AppTelemetry.ShutdownAsync(
                        CancellationToken.None,
                        timeout);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Starts telemetry for appName, then records system and print queue details only if they
        /// were asked for. Those two are tracked after startup has completed, in that order.
        /// </summary>
        public async Task StartupAsync(
            string appName,
            WhyType whyType,
            HowType howType,
            bool trackSystemInfo = false,
            bool trackPrintQueueInfo = false)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod("", trackSystemInfo, trackPrintQueueInfo) : null)
            {
                // Yields first so that the rest of the method, including the startup work, runs
                // after control has returned to the caller.
                await Task.Yield();

                try
                {
                    // This context is built here but is not passed to StartupAppAsync.
                    var context = new EventContext(
                        new GlobalContext(_globalContext));

                    // WhyType is cast straight to Why by its numeric value, so the two enums must
                    // keep the same numbering. HowType is mapped case by case below instead.
                    var why = (Why)whyType;

                    Taldevia.PCL.Eventing.EventingTasks.StartAppTask.HowType how;
                    switch (howType)
                    {
                        case HowType.Default:
                            how = Taldevia.PCL.Eventing.EventingTasks.StartAppTask.HowType.Default;
                            break;

                        case HowType.Blocked:
                            how = Taldevia.PCL.Eventing.EventingTasks.StartAppTask.HowType.Blocked;
                            break;

                        // An undefined HowType ends up at ReportException, so StartupAppAsync is
                        // never called.
                        default:
                            throw new ArgumentOutOfRangeException("howType", (int)howType, "[Undefined HowType: " + (int)howType + "]");
                    }

                    await AppTelemetry.StartupAppAsync(appName, why, how);

                    if (trackSystemInfo)
                    {
                        await TrackSystemInformationAsync();
                    }

                    if (trackPrintQueueInfo)
                    {
                        await TrackPrintQueueInfoAsync();
                    }
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        #endregion Public Api - Instance Lifetime

        #region Public Api - App State Occurrences

        public async Task PauseAsync()
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod() : null)
            {
                try
                {
                    await AppTelemetry.PauseAsync();
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        public async Task ResumeAsync()
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod() : null)
            {
                try
                {
                    await AppTelemetry.ResumeAsync();
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Passes the device list through unchanged. The trace records only its size, or (null).
        /// </summary>
        public async Task TrackDiscoveredPrintersAsync(IList<DiscoveredDeviceInfo> discoveredDeviceList)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}", SafeSize(discoveredDeviceList))) : null)
            {
                try
                {
                    await AppTelemetry.DeviceManager.TrackPrintersAsync(discoveredDeviceList);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        public async Task TrackPrintQueueInfoAsync()
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod() : null)
            {
                try
                {
                    await AppTelemetry.DeviceManager.TrackPrintQueueInfoAsync();
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        public async Task TrackSystemInformationAsync()
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod() : null)
            {
                try
                {
                    await AppTelemetry.DeviceManager.TrackSystemInformationAsync();
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Sends LEDM usage data to a queue that defaults to dev_detail_ledm unless the caller
        /// names another. Only the number of entries is logged, never the values.
        /// </summary>
        public async Task TrackLedmDetailsAsync(
            IDictionary<string, string> deviceUsageData,
            string queueNameOverride = "dev_detail_ledm")
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}", SafeSize(deviceUsageData))) : null)
            {
                try
                {
                    await AppTelemetry.DeviceManager.TrackLedmDetailsAsync(deviceUsageData, queueNameOverride);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        #endregion Public Api - App State Occurrences

        #region Public Api - User Action Occurrences

        /// <summary>
        /// Records an ad click. Every string is traced except controlName, which is logged
        /// unquoted, so a null controlName shows as an empty field rather than (null).
        /// </summary>
        public async Task AdClickedAsync(
            AdType adType,
            string product,
            string name,
            string variant,
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}", adType, SafeEnquote(product), SafeEnquote(name), SafeEnquote(variant), SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), controlName, SafeSize(localContext), SafeEnquote(globalContext))) : null)
            {
                try
                {
                    var context = CreateContext(localContext: localContext, globalContext: globalContext);

                    // The public AdType is cast by its numeric value to ClickedAdTask.AdType,
                    // which relies on both enums keeping the same numbering. The same holds for
                    // ClosedAdTask.AdType and DisplayedAdTask.AdType below.
                    await AppTelemetry.TelemetryEvents.ClickedAdAsync(
                        context,
                        product,
                        name,
                        variant,
                        flow,
                        screenPath,
                        screenName,
                        mode,
                        controlName,
                        (ClickedAdTask.AdType)adType);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Records an ad being closed. It takes the same arguments and follows the same context
        /// rules as AdClickedAsync.
        /// </summary>
        public async Task AdClosedAsync(
            AdType adType,
            string product,
            string name,
            string variant,
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}", adType, SafeEnquote(product), SafeEnquote(name), SafeEnquote(variant), SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), controlName, SafeSize(localContext), SafeEnquote(globalContext))) : null)
            {
                try
                {
                    var context = CreateContext(localContext: localContext, globalContext: globalContext);

                    await AppTelemetry.TelemetryEvents.ClosedAdAsync(
                        context,
                        product,
                        name,
                        variant,
                        flow,
                        screenPath,
                        screenName,
                        mode,
                        controlName,
                        (ClosedAdTask.AdType)adType);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Records an ad being displayed. It takes the same arguments and follows the same context
        /// rules as AdClickedAsync.
        /// </summary>
        public async Task AdDisplayedAsync(
            AdType adType,
            string product,
            string name,
            string variant,
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}", adType, SafeEnquote(product), SafeEnquote(name), SafeEnquote(variant), SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), controlName, SafeSize(localContext), SafeEnquote(globalContext))) : null)
            {
                try
                {
                    var context = CreateContext(localContext: localContext, globalContext: globalContext);

                    await AppTelemetry.TelemetryEvents.DisplayedAdAsync(
                        context,
                        product,
                        name,
                        variant,
                        flow,
                        screenPath,
                        screenName,
                        mode,
                        controlName,
                        (DisplayedAdTask.AdType)adType);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Records a button click. A non-empty globalContext overrides the stored one for this
        /// event only.
        /// </summary>
        public async Task ButtonClickedAsync(
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}", SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), controlName, SafeSize(localContext), SafeEnquote(globalContext))) : null)
            {
                try
                {
                    var context = CreateContext(localContext: localContext, globalContext: globalContext);

                    await AppTelemetry.TelemetryEvents.ClickedButtonAsync(
                        context,
                        flow,
                        screenPath,
                        screenName,
                        mode,
                        controlName);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Records the new checked state of a checkbox together with where the control sits in the
        /// app.
        /// </summary>
        public async Task CheckboxChangedAsync(
            bool isChecked,
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}", isChecked, SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), controlName, SafeSize(localContext), SafeEnquote(globalContext))) : null)
            {
                try
                {
                    var context = CreateContext(localContext: localContext, globalContext: globalContext);

                    await AppTelemetry.TelemetryEvents.ChangedCheckboxAsync(
                        context,
                        isChecked,
                        flow,
                        screenPath,
                        screenName,
                        mode,
                        controlName);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Records a submitted form. The details dictionary is passed through as given, and only
        /// its size is traced.
        /// </summary>
        public async Task FormSubmittedAsync(
            string orgName,
            string codeName,
            string formName,
            string version,
            IDictionary<string, string> details,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}", SafeEnquote(orgName), SafeEnquote(codeName), SafeEnquote(formName), SafeEnquote(version), SafeSize(details), SafeSize(localContext), SafeEnquote(globalContext))) : null)
            {
                try
                {
                    var context = CreateContext(localContext: localContext, globalContext: globalContext);

                    await AppTelemetry.TelemetryEvents.SubmittedFormAsync(
                        context,
                        orgName,
                        codeName,
                        formName,
                        version,
                        details);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        public async Task HyperlinkClickedAsync(
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}", SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), controlName, SafeSize(localContext), SafeEnquote(globalContext))) : null)
            {
                try
                {
                    var context = CreateContext(localContext: localContext, globalContext: globalContext);

                    await AppTelemetry.TelemetryEvents.ClickedHyperlinkAsync(
                        context,
                        flow,
                        screenPath,
                        screenName,
                        mode,
                        controlName);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Records a generated report in the same way as FormSubmittedAsync, using reportName in
        /// place of formName.
        /// </summary>
        public async Task ReportGeneratedAsync(
            string orgName,
            string codeName,
            string reportName,
            string version,
            IDictionary<string, string> details,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}", SafeEnquote(orgName), SafeEnquote(codeName), SafeEnquote(reportName), SafeEnquote(version), SafeSize(details), SafeSize(localContext), SafeEnquote(globalContext))) : null)
            {
                try
                {
                    var context = CreateContext(localContext: localContext, globalContext: globalContext);

                    await AppTelemetry.TelemetryEvents.GeneratedReportAsync(
                        context,
                        orgName,
                        codeName,
                        reportName,
                        version,
                        details);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Records a screen display. Unlike the control events, it takes no controlName.
        /// </summary>
        public async Task ScreenDisplayedAsync(
            string flow,
            string screenPath,
            string screenName,
            string mode,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}, {1}, {2}, {3}, {4}, {5}", SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), SafeSize(localContext), SafeEnquote(globalContext))) : null)
            {
                try
                {
                    var context = CreateContext(localContext: localContext, globalContext: globalContext);

                    await AppTelemetry.TelemetryEvents.DisplayedScreenAsync(
                        context,
                        flow,
                        screenPath,
                        screenName,
                        mode);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        public async Task TileClickedAsync(
            string flow,
            string screenPath,
            string screenName,
            string mode,
            string controlName,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}", SafeEnquote(flow), SafeEnquote(screenPath), SafeEnquote(screenName), SafeEnquote(mode), controlName, SafeSize(localContext), SafeEnquote(globalContext))) : null)
            {
                try
                {
                    var context = CreateContext(localContext: localContext, globalContext: globalContext);

                    await AppTelemetry.TelemetryEvents.ClickedTileAsync(
                        context,
                        flow,
                        screenPath,
                        screenName,
                        mode,
                        controlName);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Records a launched URL. The full URL is written to the trace by Uri.ToString, and null
        /// shows as an empty field.
        /// </summary>
        public async Task UrlLaunchedAsync(
            Uri url,
            IDictionary<string, string> localContext = null,
            string globalContext = null)
        {
            const bool IS_PUBLIC_API_TRACED = true;

            using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("{0}, {1}, {2}", url, SafeSize(localContext), SafeEnquote(globalContext))) : null)
            {
                try
                {
                    var context = CreateContext(localContext: localContext, globalContext: globalContext);

                    await AppTelemetry.TelemetryEvents.LaunchedUrlAsync(
                        context,
                        url);
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                }
            }
        }

        #endregion Public Api - User Action Occurrences
    }
}
