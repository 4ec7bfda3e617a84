using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using PCLStorage;
using Taldevia.PCL.Core.Utils;

namespace Taldevia.PCL.Core.Logging
{
    /// <summary>
    /// A static logger. The first use runs the static constructor, which reads the XML config and
    /// then replays any messages written during its own startup.
    /// </summary>
    internal sealed class Logger
    {
        // Subscribers to the Logger's `OnLogMessage` method. When `Write` is called, all entries
        // in this list will also be sent the log message.
        public static LogListenerCollection Listeners { get; }

        // Special case: if TRUE, then we are using a Legacy XML config file ('TaldeviaConfig.xml'),
        // otherwise we are using the new XML config file ('TaldeviaLogger.xml').
        private static bool LegacyMode { get; set; }

        // TaldeviaLogger.xml -- The filename of the Logger's XML Configuration file.
        private const string ConfigFilename = "TaldeviaLogger.xml";

        // TaldeviaConfig.xml -- The filename of the Logger's Legacy XML Config file.
        private const string LegacyConfigFilename = "TaldeviaConfig.xml";

        // The Logger is configured (using some choice defaults) to stop logging after the date
        // specified by the following variable (in UTC DateTime format).
        private const string LogUntilDateUtc = "2017-07-07";

        // String constant appended to a date so that it can be parsed as UTC Time.
        private const string MidnightUtc = "T00:00:00Z";

        // TaldeviaLogger.xml -- XML element tag containing the Log Date value.
        private const string XmlLogDateTag = "LogDate";

        // TaldeviaLogger.xml -- XML element tag containing the Log Level (verbosity) value.
        private const string XmlLogLevelTag = "LogLevel";

        // TaldeviaLogger.xml -- XML element tag containing the Log (Enable/Disable) value.
        private const string XmlLogTag = "Log";

        // The ONLY schema version permitted in the XML configuration file ('TaldeviaLogger.xml')
        private const string XmlSchemaCurrentVersion = "1.0";

        // Format: <TaldeviaLogger version="#">
        private const string XmlSchemaVersionAttr = "version";

        // Reference to the Config File for Logger settings
        private static IFile ConfigFile => ConfigFileLazy.Value;

        // XML Root Element for Logger Configuration properties
        private static XElement XmlRootElement => XmlRootElementLazy.Value;

        // XML root tag name used by current- and Legacy XML schemas
        private static string XmlRootTag => LegacyMode ? "TaldeviaConfig" : "TaldeviaLogger";

        // Only TRUE after Logger is fully initialized
        private static readonly bool Initialized;

        // The list of Log messages cached before the Logger is initialized
        private static readonly List<Tuple<SeverityLevel, string, string, string, string, int>> BufferedLogEntries =
            new List<Tuple<SeverityLevel, string, string, string, string, int>>();

        /// <summary>
        /// Blocks on async PCLStorage calls with .Result. Candidates are tried in order, and the
        /// first file found sets LegacyMode. The value is null when none exists, or when the
        /// config folder itself does not.
        /// </summary>
        private static readonly Lazy<IFile> ConfigFileLazy = new Lazy<IFile>(() =>
        {
            // Get configuration file
            var configFolder = FileSystem.Current.GetFolderFromPathAsync(OsSpecificGlobal.Instance.GetConfigFilePath()).Result;

            // Notes:
            //  [1] Prefer this configuration file candidate format: "<ExecutableName>.TaldeviaLogger.xml"
            //  [2] Or this configuration file candidate format: "TaldeviaLogger.xml"
            //  [3] Prefer this LEGACY configuration file candidate format: "<ExecutableName>.TaldeviaConfig.xml"
            //  [4] Or this LEGACY configuration file candidate format: "TaldeviaConfig.xml"
            var candidates = new[]
            {
                Tuple.Create(OsSpecificGlobal.Instance.GetExecutableName() + "." + ConfigFilename, false),
                Tuple.Create(ConfigFilename, false),
                Tuple.Create(OsSpecificGlobal.Instance.GetExecutableName() + "." + LegacyConfigFilename, true),
                Tuple.Create(LegacyConfigFilename, true),
            };
            IFile file = null;
            foreach (var candidate in candidates)
            {
                try
                {
                    file = configFolder?.GetFileAsync(candidate.Item1).Result;
                    if (file != null)
                    {
                        LegacyMode = candidate.Item2;
                        if (LegacyMode)
                        {
                            // This Write runs during static initialization, so it goes into
                            // BufferedLogEntries rather than to the listeners.
                            Write(SeverityLevel.Error, "Logger: No logger configuration file found. Using Legacy configuration file (" + candidate.Item1 + ")");
                        }
                        break;
                    }
                }
                catch (AggregateException ex)
                {
                    // A missing file is expected and just moves on to the next candidate; any
                    // other error only breaks into an attached debugger.
                    if (ex.InnerException.GetType() != typeof(PCLStorage.Exceptions.FileNotFoundException))
                    {
                        if (Debugger.IsAttached)
                            Debugger.Break();
                    }
                }
            }
            if (file == null)
            {
                Write(SeverityLevel.Error, "Logger: No log configuration file found in '" + configFolder?.Path + "'");
                if (Debugger.IsAttached)
                    Debugger.Break();
            }
            return file;
        });

        /// <summary>
        /// Falls back to Error for a missing or unknown LogLevel; the match ignores case.
        /// </summary>
        private static readonly Lazy<SeverityLevel> VerbosityLazy = new Lazy<SeverityLevel>(() =>
        {
            SeverityLevel severity = SeverityLevel.Error;
            var verbosityValue = GetConfigValue(XmlLogLevelTag);
            switch (verbosityValue?.ToLower())
            {
                case "error":
                    severity = SeverityLevel.Error;
                    break;
                case "warning":
                    severity = SeverityLevel.Warning;
                    break;
                case "trace":
                    severity = SeverityLevel.Trace;
                    break;
                case "debug":
                    severity = SeverityLevel.Debug;
                    break;
                default:
                    Write(SeverityLevel.Warning, string.IsNullOrWhiteSpace(verbosityValue)
                        ? "Logger: Config: Missing LogLevel value, using LogLevel='error'."
                        : "Logger: Config: Unrecognized LogLevel value: '" + verbosityValue + "', using LogLevel='error'.");
                    return severity;
            }
            Write(SeverityLevel.Debug, "Logger: Config: LogLevel='" + verbosityValue + "'");
            return severity;
        });

        public static SeverityLevel Verbosity => VerbosityLazy.Value;

        private static readonly Lazy<bool> IsEnabledLazy = new Lazy<bool>(() =>
        {
            // The built-in cutoff date is the default whenever Log is missing, unrecognized, or
            // "date" with an invalid LogDate.
            bool isEnabled = IsDateInFuture(LogUntilDateUtc);
            try
            {
                var logging = GetConfigValue(XmlLogTag);
                switch (logging?.ToLower())
                {
                    case "on":
                        isEnabled = true;
                        Write(SeverityLevel.Debug, "Logger: Config: Log='" + logging + "'");
                        break;
                    case "off":
                        isEnabled = false;
                        Write(SeverityLevel.Debug, "Logger: Config: Log='" + logging + "'");
                        break;
                    case "date":
                        var logDate = GetConfigValue(XmlLogDateTag);
                        if (IsDateValid(logDate))
                        {
                            isEnabled = IsDateInFuture(logDate);
                            Write(SeverityLevel.Debug, "Logger: Config: Log='" + logging + "', LogDate='" + logDate + "'");
                            break;
                        }
                        Write(SeverityLevel.Warning, "Logger: Config: Log='" + logging + "' specified with missing/invalid LogDate value: " + SafeEnquote(logDate) + ", using LogDate=" + LogUntilDateUtc + " (hard-coded).");
                        break;
                    default:
                        Write(SeverityLevel.Warning, string.IsNullOrWhiteSpace(logging)
                            ? "Logger: Config: Missing Log value, using LogDate=" + LogUntilDateUtc + " (hard-coded)."
                            : "Logger: Config: Unrecognized Log value: '" + logging + "', using LogDate=" + LogUntilDateUtc + " (hard-coded).");
                        break;
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
            }
            return isEnabled;
        });

        // True when logging is enabled, otherwise false
        private static bool IsEnabled => IsEnabledLazy.Value;

        // XML root element shared by both Current and Legacy XML schemas
        private static readonly Lazy<XElement> XmlRootElementLazy = new Lazy<XElement>(() =>
        {
            XDocument doc;
            try
            {
                // Reading ConfigFile first runs the candidate search, which sets LegacyMode. That
                // must happen before XmlRootTag is read below. If no file was found, ConfigFile is
                // null and this line throws a NullReferenceException, not an XmlException.
                doc = XDocument.Load(ConfigFile.Path);
            }
            catch (XmlException ex)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                throw new FileFormatException(
                    new Uri(ConfigFile.Path),
                    "Error parsing XML log config file",
                    ex
                );
            }

            var root = doc.Element(XmlRootTag);
            if (root == null)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                throw new FileFormatException(
                    new Uri(ConfigFile.Path),
                    "Root XML element '<" + XmlRootTag + ">' not found"
                );
            }

            // The legacy root carries no version attribute, so the checks below apply only to the
            // current schema.
            if (LegacyMode) return root; // LEGACY SCHEMA DOESN'T USE VERSION -- EXIT EARLY

            var versionAttr = root.Attribute(XmlSchemaVersionAttr);
            if (versionAttr == null)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                throw new FileFormatException(
                    new Uri(ConfigFile.Path),
                    "XML '<" + XmlRootTag + ">' element is missing required 'version=\"#\"' attribute"
                );
            }
            // An exact string match is required: for example "1.0" passes, while "1" or "1.00"
            // throw.
            if (versionAttr.Value != XmlSchemaCurrentVersion)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                throw new FileFormatException(
                    new Uri(ConfigFile.Path),
                    $"XML schema version mismatch; expected: '{XmlSchemaCurrentVersion}', actual: '{versionAttr.Value}'"
                );
            }

            return root;
        });

        /// <summary>
        /// The order matters. IsEnabled and Verbosity are forced while Initialized is still false,
        /// so their own Writes are buffered. Initialized is set before the replay, so the replayed
        /// entries reach the listeners.
        /// </summary>
        static Logger()
        {
            // Configure default listeners
            Listeners = new LogListenerCollection
            {
                new ConsoleListener("__DEFAULT_CONSOLE_LISTENER__", false),
                new FileListener("__DEFAULT_FILE_LISTENER__"),
            };

            // Log some startup information
            Write(SeverityLevel.Trace, "Logger: Using config file '" + ConfigFile?.Path + "'");
            // Forcing IsEnabled loads the config XML. Parse errors there are caught inside
            // GetConfigValue and result in null values.
            Write(SeverityLevel.Trace, "Logger: Logging is " + (IsEnabled ? "ENABLED" : "DISABLED"));
            Write(SeverityLevel.Trace, $"Logger: Verbosity is {Verbosity} or higher");

            // Indicate we are initialized now
            Initialized = true;

            // Write each log message that was cached before the Logger was initalized
            foreach (var entry in BufferedLogEntries)
                Write(entry.Item1, entry.Item2, entry.Item3, entry.Item4, entry.Item5, entry.Item6);
            // The replay runs once, in the static constructor. After Clear, later Writes never see
            // buffered entries.
            BufferedLogEntries.Clear();
        }


        #region Access Methods

        // Forces all listeners to flush their buffers
        public static void Flush()
        {
            foreach (var listener in Listeners)
            {
                try
                {
                    listener.Flush();
                }
                catch (Exception ex)
                {
                    if (Debugger.IsAttached)
                        Debugger.Break();
                }
            }
        }

        // Logs a message with optional details about the caller func/module.
        public static void Write(
            SeverityLevel severity,
            string text,
            string className = null,
            string methodName = null,
            string srcFilePath = null,
            int srcLineNo = 0
        )
        {
            // Cache the log entry until the Logger has fully initialized
            if (!Initialized)
            {
                // Buffered entries keep their original severity and are filtered again when
                // replayed.
                BufferedLogEntries.Add(new Tuple<SeverityLevel, string, string, string, string, int>(
                    severity, text, className, methodName, srcFilePath, srcLineNo));
                return;
            }

            // Do not log when logging is disabled or when the message severity does not exceed the log verbosity
            if (!IsEnabled || (severity != SeverityLevel.None && severity > Verbosity))
            {
                return;
            }

            // Publish the message to all registered listeners
            foreach (var listener in Listeners)
            {
                try
                {
                    // An exception from one listener is swallowed so that the remaining listeners
                    // still receive the message.
                    listener.OnLogMessage(severity, Environment.CurrentManagedThreadId, text, className, methodName, srcFilePath, srcLineNo);
                }
                catch (AggregateException)
                {
                    if (Debugger.IsAttached)
                        Debugger.Break();
                }
                catch (Exception ex)
                {
                    if (Debugger.IsAttached)
                        Debugger.Break();
                }
            }
        }

        // Gets a property value from the XML config file, returing the default value when not found
        public static string GetConfigValue(string key, string defaultValue = null)
        {
            try
            {
                // Any failure in loading or checking the file, including FileFormatException,
                // results in defaultValue. Config errors therefore never reach the caller.
                XElement elem = XmlRootElement.Element(key);
                if (elem != null)
                    return elem.Value;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
            }
            return defaultValue;
        }

        #endregion Access Methods

        #region Private Methods

        private static bool IsDateInFuture(string utcDate)
        {
            // Returns true through the whole given day at midnight, because the comparison is
            // inclusive at that instant. Parsing uses the en-US culture. A bad date throws, which
            // the IsEnabled catch absorbs.
            return DateTime.Compare(DateTime.UtcNow,
                DateTime.Parse(utcDate, new CultureInfo("en-US"))) <= 0;
        }

        /// <summary>
        /// Appending "T00:00:00Z" means only a date-only string such as "2020-01-31" parses. A
        /// value that already has a time, e.g. "2020-01-31T05:00", fails and falls back to the
        /// built-in date.
        /// </summary>
        private static bool IsDateValid(string date) => date != null && DateTime.TryParse(date + MidnightUtc, out DateTime d);

        private static string SafeEnquote(string text) => text == null ? "(null)" : ("'" + text + "'");

        #endregion Private Methods
    }
}
