/*
 * Maps the public scan, print and image enums onto the nested enums of the internal task-detail
 * classes, builds event contexts, formats arguments for trace messages, and provides two setters
 * for process-wide settings. Each ToInternal overload is a switch that maps members by name and
 * throws ArgumentOutOfRangeException for any value without a case. Because of this, a member added
 * to a public enum without a matching case makes conversion fail at run time. CreateContext falls
 * back to the static _globalContext field when no global context is passed, and SetGlobalContext
 * is what writes that field. Both setters take a lock on typeof(Api), validate their input against
 * a regex, and pass any exception to ReportException instead of rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.Utils;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Eventing.EventingTasks;
using Taldevia.PCL.Extra.Collection;

namespace Taldevia
{
    public partial class Api
    {
        /// <summary>
        /// The switch lists only the named members on purpose, so the analyzer warnings about
        /// missing cases are suppressed. Any other value, such as an integer cast to the enum,
        /// falls through to the throw.
        /// </summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("ReSharper", "PatternMatchingIsComplete")]
        private static ScanAcquireTaskDetails.Shortcut ToInternal(ScanShortcutType value)
        {
            // Members are matched by name, not by numeric value, so the public and internal enums
            // do not need the same underlying numbers.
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

            // This is reached only for values with no case. For example, (ScanShortcutType)99
            // throws with the message "[Undefined ScanShortcutType: 99]", and the integer is also
            // stored as the exception's actual value.
            throw new ArgumentOutOfRangeException("value", (int)value, "[Undefined ScanShortcutType: " + (int)value + "]");
        }

        /// <summary>
        /// Converts the variance kind, including the OneOff forms, to the internal ShortcutVariance
        /// member of the same name. It throws for any unlisted value, in the same way as the
        /// shortcut mapping.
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
        /// Converts the scan source, distinguishing the flatbed from the feeder's simplex and two
        /// duplex modes. Unlisted values throw.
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
        /// Converts the print item kind (document, single or multiple photo) to the internal
        /// SourceItemType. Unlisted values throw.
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
        /// Converts the print MIME kind. Only PDF and the generic Image member have cases, so any
        /// other value throws.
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
        /// Converts the page size. Public and internal names differ in letter case, for example
        /// Size3p5x5 becomes Size3P5X5, which is why the mapping is written out case by case.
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
        /// Converts the print subsystem choice between IPP and native printing. Unlisted values
        /// throw.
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
        /// Converts the image MIME type for image acquisition. Unlisted values throw.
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
        /// Converts the image item kind, either document or photo. Unlisted values throw.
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
        /// Converts the image source, either camera or file. Unlisted values throw.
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
        /// Builds the EventContext attached to an event. An explicit non-empty globalContext takes
        /// precedence. A LocalContext is added only when localContext is non-null, so an empty
        /// dictionary still produces one.
        /// </summary>
        private static EventContext CreateContext(IDictionary<string, string> localContext = null, string globalContext = null)
        {
            // A null or empty globalContext counts as absent, so "" falls through to the stored
            // value below instead of being used.
            if (!String.IsNullOrEmpty(globalContext))
            {
                return (localContext == null)
                    ? new EventContext(new GlobalContext(globalContext))
                    : new EventContext(new GlobalContext(globalContext), new LocalContext(localContext));
            }

            // This is the fallback to the static _globalContext, which holds whatever
            // SetGlobalContext last accepted.
            return (localContext == null)
                ? new EventContext(new GlobalContext(_globalContext))
                : new EventContext(new GlobalContext(_globalContext), new LocalContext(localContext));
        }

        /// <summary>
        /// Formats a string for trace output. Null prints as (null), and any other value is wrapped
        /// in double quotes, so an empty string appears as two quote marks and stays
        /// distinguishable from null.
        /// </summary>
        private static string SafeEnquote(string text)
        {
            return (text == null) ? "(null)" : ("\"" + text + "\"");
        }

        /// <summary>
        /// Reports only the entry count, never the keys or values. For example, a dictionary with
        /// three entries gives "[3 item(s)]", and null gives "(null)".
        /// </summary>
        private static string SafeSize(IDictionary<string, bool> dictionary)
        {
            return (dictionary == null) ? "(null)" : String.Format("[{0} item(s)]", dictionary.Count);
        }

        /// <summary>
        /// Does the same as the overload above, for string-valued dictionaries.
        /// </summary>
        private static string SafeSize(IDictionary<string, string> dictionary)
        {
            return (dictionary == null) ? "(null)" : String.Format("[{0} item(s)]", dictionary.Count);
        }

        /// <summary>
        /// Does the same for lists of discovered devices, showing only how many there are.
        /// </summary>
        private static string SafeSize(IList<DiscoveredDeviceInfo> list)
        {
            return (list == null) ? "(null)" : String.Format("[{0} item(s)]", list.Count);
        }

        #region Public Api - Instance Lifetime

        /// <summary>
        /// Replaces the global context used by CreateContext. The new value is stored only when
        /// ValidateRequiredArg returns true, so rejected input leaves the previous value in place.
        /// </summary>
        public void SetGlobalContext(string globalContext)
        {
            // Because this constant is true, the trace scope below is always created. Setting it
            // to false makes the using statement receive null, which C# allows and simply skips
            // disposing.
            const bool IS_PUBLIC_API_TRACED = true;

            // okToGo collects the validation results with &=. With a single check here, it ends up
            // equal to that one result.
            bool okToGo = true;

            // Locking typeof(Api) serializes this write with any other code that locks the same
            // type object, including SetLocalSubfolderPath.
            lock (typeof(Api))
            {
                try
                {
                    // The trace scope spans both validation and assignment and is disposed when
                    // the block ends. The argument is logged through SafeEnquote, so a null input
                    // is still recorded.
                    using (IS_PUBLIC_API_TRACED ? Log.TraceMethod(String.Format("globalContext: {0}", SafeEnquote(globalContext))) : null)
                    {
                        // The argument is checked against RegexGlobalContext before the static
                        // field is touched.
                        if (okToGo &= ValidateRequiredArg(globalContext, "globalContext", RegexGlobalContext))
                        {
                            _globalContext = globalContext;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are handed to ReportException and not rethrown, so the caller
                    // gets no exception back from this method.
                    ReportException(ex);
                }
            }
        }

        /// <summary>
        /// Sets the subfolder used for local settings. It follows the same lock, validate and
        /// report pattern as SetGlobalContext, but opens no trace scope.
        /// </summary>
        public void SetLocalSubfolderPath(string subpath)
        {
            bool okToGo = true;

            lock (typeof(Api))
            {
                try
                {
                    // Settings.LocalSettingsSubfolder is written only when the subpath passes
                    // ValidateRequiredArg with RegexLocalSettingsSubpath. Otherwise the current
                    // subfolder is kept.
                    if (okToGo &= ValidateRequiredArg(subpath, "subpath", RegexLocalSettingsSubpath))
                    {
                        Settings.LocalSettingsSubfolder = subpath;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from validation or from the settings write ends here, so the
                    // method always returns normally.
                    ReportException(ex);
                }
            }
        }
        #endregion Public Api - Instance Lifetime
    }
}
