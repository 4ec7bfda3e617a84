/*
 * Collects device, operating-system and printer details for a UWP app and returns them as string
 * dictionaries, alongside install and data paths, the app version and a hardware-derived id.
 * GetPcSysInfoAsync fills one dictionary by calling each private getter in turn. Most getters
 * catch their own failures, log them, break into an attached debugger and return "unknown", so a
 * failed probe yields a placeholder value rather than a missing key. GetPcSysPrintQueueInfoAsync
 * awaits the printer enumeration and turns each printer's property map into one record through
 * GetSingleQueueInfo, whose helpers put "unknown" in place of absent or blank fields. The only
 * shared state is the static logger and the static device-information object read by the
 * manufacturer, model and SKU getters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL;
using Taldevia.PCL.Common;
using Taldevia.PCL.Core.Anonymization;
using Taldevia.PCL.Core.Logging;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Core;
using Windows.Devices.Input;
using Windows.Devices.Power;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System.Power;
using Windows.System.Profile;
using Windows.System.UserProfile;
using Windows.UI.Core;

namespace BrareVel.UWP
{
    internal class OsSpecific : IOsSpecific
    {
        /// <summary>
        /// Keys and schema tag for every printer-queue record built by GetSingleQueueInfo; the base
        /// system-info record writes its own keys inline and shares only the schema key.
        /// </summary>
        private const string KeyDevBiid = "dev_biid";
        private const string KeySchema = "schema";
        private const string KeySpqConnectionType = "sys_printer_queue_connectiontype";
        private const string KeySpqDefaultPrinter = "sys_printer_queue_defaultprinter";
        private const string KeySpqDriverVersion = "sys_printer_queue_driverversion";
        private const string KeySpqManufacturer = "sys_printer_queue_manufacturer";
        private const string KeySpqModelName = "sys_printer_queue_modelname";
        private const string KeySpqOnline = "sys_printer_queue_online";
        private const string KeySpqPortMon = "sys_printer_queue_portmon";
        private const string SysPrinterQueueSchema = "sys_printer_queueinfo/1.1.0";

        private static readonly LogHelper Log = new LogHelper(typeof(OsSpecific).FullName);
        /// <summary>
        /// Created once when the type is initialised and read by the manufacturer, model and SKU
        /// getters; those getters have no try/catch, so a failure there escapes to the caller of
        /// GetPcSysInfoAsync.
        /// </summary>
        private static readonly EasClientDeviceInformation Eas = new EasClientDeviceInformation();

        public OsSpecific()
        {
        }

        public Mutex CreateGlobalMutex(bool owned, string name)
        {
            // The assert runs only in debug builds; a release build passes any name straight to
            // the Mutex constructor.
            Debug.Assert(!name.Contains('\\'), "Mutex name must not include 'Global\\' or 'Local\\' prefix");
            return new Mutex(owned, name);
        }

        public string GetAppVersion()
        {
            // Either a missing entry assembly or a missing version falls through to "unknown", so
            // the result is never null.
            return Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown";
        }

        public string GetConfigFilePath()
        {
            return Package.Current.InstalledLocation.Path;
        }

        public string GetExecutableName()
        {
            return Package.Current.DisplayName;
        }

        public string GetLocalSettingsFolder()
        {
            return ApplicationData.Current.LocalFolder.Path;
        }

        public Task<IDictionary<string, string>> GetPcSysInfoAsync()
        {
            // The debug scope object is disposed when the method returns, after the dictionary has
            // been built.
            using (Log.DebugMethod(null, nameof(GetPcSysInfoAsync)))
            {
                // The initializer runs the getters in the listed order on the calling thread, and
                // the result is wrapped with Task.FromResult, so the work finishes before the task
                // is returned; an exception from a getter without its own catch is thrown
                // synchronously from this call rather than stored in the task.
                var info = new Dictionary<string, string>
                {
                    [KeySchema] = "sys_info_base/1.2.1",
                    ["pc_touchenabled"] = GetPcTouchEnabled(),
                    ["pc_battery"] = GetPcBatteryPresent(),
                    ["pc_architecture"] = GetPcArchitecture(),
                    ["os_name"] = GetOsName(),
                    ["os_version"] = GetOsVersion(),
                    ["os_architecture"] = GetOsArchitecture(),
                    ["os_screenresolution"] = GetOsScreenResolution(),
                    ["os_language"] = GetOsLanguage(),
                    ["os_country"] = GetOsCountry(),
                    ["pc_manufacturer"] = GetPcManufacturer(),
                    ["pc_modelname"] = GetPcModelName(),
                    ["pc_category"] = GetPcCategory(),
                    ["pc_sku"] = GetPcSku()
                };
                return Task.FromResult<IDictionary<string, string>>(info);
            }
        }

        public async Task<IList<IDictionary<string, string>>> GetPcSysPrintQueueInfoAsync()
        {
            using (Log.DebugMethod(null, nameof(GetPcSysPrintQueueInfoAsync)))
            {
                var queues = new List<IDictionary<string, string>>();
                var deviceInfo = new DeviceInfo(null);
                // A failure in the printer enumeration is not caught here: it faults the returned
                // task.
                IList<IDictionary<PrinterInfo, string>> printers = await deviceInfo.GetInstalledPrintersAsync();
                // A null printer list is treated like no printers, so the caller always receives a
                // list, possibly empty.
                if (printers != null)
                {
                    // Each printer's property map becomes one independent record, in the same
                    // order as the enumeration.
                    queues.AddRange(printers.Select(GetSingleQueueInfo));
                }
                return queues;
            }
        }

        public string GetPcUuid()
        {
            // The token is specific to this app package, so the resulting id is tied to the
            // package as well as to the hardware.
            HardwareToken token = HardwareIdentification.GetPackageSpecificToken(null);
            IBuffer id = token.Id;
            DataReader reader = DataReader.FromBuffer(id);
            var bytes = new byte[(int)id.Length];
            reader.ReadBytes(bytes);
            // The bytes become uppercase hex with the separators removed, e.g. bytes 0x0A, 0xFF
            // give "0A-FF" from BitConverter and then "0AFF".
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        public string GetTempFolder()
        {
            return ApplicationData.Current.TemporaryFolder.Path;
        }

        private static string ExtractUuidFrom(string text)
        {
            // Keeps only the text after the last colon, e.g. "a:b:c123" gives "c123"; text with no
            // colon is returned whole.
            int index = text.LastIndexOf(':');
            return index >= 0 ? text.Substring(index + 1) : text;
        }

        private static string GetOsArchitecture()
        {
            try
            {
                string architecture = GetPcArchitecture();
                // Any architecture string containing "64" counts as 64-bit, so "x64", "ia64" and
                // "other-alpha64" give "64bit", while "x86", "ARM", "unknown" and other values
                // give "32bit".
                if (!architecture.Contains("64", StringComparison.OrdinalIgnoreCase))
                {
                    return "32bit";
                }
                return "64bit";
            }
            catch (Exception ex)
            {
                // Same pattern as the other guarded getters: log the message and the exception,
                // pause in an attached debugger, then return the placeholder so the caller still
                // gets a value.
                Log.Warn("Unable to get system info: GetOsArchitecture");
                Log.Warn(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                return "unknown";
            }
        }

        private static string GetOsCountry()
        {
            try
            {
                return GlobalizationPreferences.HomeGeographicRegion;
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to get system info: OsCountry");
                Log.Warn(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                return "unknown";
            }
        }

        private static string GetOsLanguage()
        {
            try
            {
                // Takes the first of the user's preferred languages; an empty list makes First
                // throw, which the catch turns into "unknown".
                return GlobalizationPreferences.Languages.First();
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to get system info: OsLanguage");
                Log.Warn(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                return "unknown";
            }
        }

        private static string GetOsName()
        {
            return "unknown";
        }

        private static string GetOsScreenResolution()
        {
            string result = "unknown";
            try
            {
                // DisplayInformation.GetForCurrentView needs the view's UI thread, so the lookup
                // is queued on the main view's dispatcher instead of running on the calling
                // thread.
                CoreDispatcher dispatcher = CoreApplication.MainView.CoreWindow.Dispatcher;
                IAsyncAction action = dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    DisplayInformation displayInfo = DisplayInformation.GetForCurrentView();
                    TypeInfo typeInfo = typeof(DisplayInformation).GetTypeInfo();
                    // The width and height properties are found by name through reflection,
                    // picking those that start with "Screen" and end with "InRawPixels"; First
                    // throws if either is not found.
                    PropertyInfo[] rawPixelProperties = typeInfo.DeclaredProperties
                        .Where(p => p.Name.StartsWith("Screen") && p.Name.EndsWith("InRawPixels"))
                        .ToArray();
                    object width = rawPixelProperties.Where(p => p.Name.Contains("Width")).First().GetValue(displayInfo);
                    object height = rawPixelProperties.Where(p => p.Name.Contains("Height")).First().GetValue(displayInfo);
                    // The raw-pixel size is already the physical resolution, so no view scale is
                    // applied; a 1920x1080 screen gives 1920x1080.
                    var size = new Size(Convert.ToDouble(width), Convert.ToDouble(height));
                    result = size.ToString();
                });
                // Blocks the calling thread until the dispatched lambda has run, so result holds
                // the lambda's value (or still "unknown") when it is returned below.
                action.AsTask().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to get system info: OsScreenResolution");
                Log.Warn(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                return "unknown";
            }
            return result;
        }

        private static string GetOsVersion()
        {
            try
            {
                string familyVersion = AnalyticsInfo.VersionInfo.DeviceFamilyVersion;
                // DeviceFamilyVersion is a decimal string holding one 64-bit number with four
                // 16-bit fields, highest first.
                ulong version = ulong.Parse(familyVersion);
                // Example: the value 0x000A00004A610001 gives major 10, minor 0, build 0x4A61 =
                // 19041 and revision 1, formatted as "10.0.19041.1".
                ulong major = (version & 0xFFFF000000000000UL) >> 48;
                ulong minor = (version & 0x0000FFFF00000000UL) >> 32;
                ulong build = (version & 0x00000000FFFF0000UL) >> 16;
                ulong revision = version & 0x000000000000FFFFUL;
                return string.Format("{0}.{1}.{2}.{3}", major, minor, build, revision);
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to get system info: OsVersion");
                Log.Warn(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                return "unknown";
            }
        }

        private static string GetPcArchitecture()
        {
            var systemInfo = default(NativeMethods.SystemInfo);
            try
            {
                // GetNativeSystemInfo reports the machine's native processor architecture rather
                // than the one the current process runs under.
                NativeMethods.GetNativeSystemInfo(ref systemInfo);
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to get system info: PcArchitecture");
                Log.Warn(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                return "unknown";
            }

            // A raw value with no enum member is reported by number, e.g. a value of 99 with no
            // matching member gives "other-99".
            if (!Enum.IsDefined(typeof(NativeMethods.ProcessorArchitecture), systemInfo.wProcessorArchitecture))
            {
                return string.Format("other-{0}", systemInfo.wProcessorArchitecture);
            }

            var architecture = (NativeMethods.ProcessorArchitecture)systemInfo.wProcessorArchitecture;
            switch (architecture)
            {
                case NativeMethods.ProcessorArchitecture.Arm:
                    return "ARM";
                case NativeMethods.ProcessorArchitecture.Ia32OnWin64:
                    return "ia64";
                case NativeMethods.ProcessorArchitecture.Unknown:
                    return "unknown";
                case NativeMethods.ProcessorArchitecture.X64:
                    return "x64";
                case NativeMethods.ProcessorArchitecture.X86:
                    return "x86";
                case NativeMethods.ProcessorArchitecture.Mips:
                case NativeMethods.ProcessorArchitecture.Alpha:
                case NativeMethods.ProcessorArchitecture.Ppc:
                case NativeMethods.ProcessorArchitecture.Shx:
                case NativeMethods.ProcessorArchitecture.Ia64:
                case NativeMethods.ProcessorArchitecture.Alpha64:
                case NativeMethods.ProcessorArchitecture.Msil:
                case NativeMethods.ProcessorArchitecture.Neutral:
                    // Recognised but uncommon architectures use the lowercased member name, e.g.
                    // Mips gives "other-mips".
                    return string.Format("other-{0}", architecture.ToString().ToLowerInvariant());
            }
            // Reached only for an enum member that none of the cases above names; it still returns
            // an "other-" value.
            Log.Warn("CODING ERROR! Unhandled enumerand: ProcessorArchitecture.{0}", architecture);
            return string.Format("other-{0}", architecture.ToString().ToLowerInvariant());
        }

        private static string GetPcBatteryPresent()
        {
            try
            {
                // AggregateBattery combines all batteries into one report, so "true" means at
                // least one is present, whatever its charge state.
                Battery battery = Battery.AggregateBattery;
                BatteryReport report = battery.GetReport();
                return report.Status != BatteryStatus.NotPresent ? "true" : "false";
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to get system info: PcBatteryPresent");
                Log.Warn(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                return "unknown";
            }
        }

        private static string GetPcCategory()
        {
            return OSSpecificHelper.MapPCCategory(AnalyticsInfo.VersionInfo.DeviceFamily);
        }

        private static string GetPcManufacturer()
        {
            return Eas.SystemManufacturer;
        }

        private static string GetPcModelName()
        {
            return Eas.SystemProductName;
        }

        private static string GetPcSku()
        {
            return Eas.SystemSku;
        }

        private static string GetPcTouchEnabled()
        {
            try
            {
                // TouchPresent is an integer, and any value above zero is reported as "true".
                return new TouchCapabilities().TouchPresent > 0 ? "true" : "false";
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to get system info: PcTouchEnabled");
                Log.Warn(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                return "unknown";
            }
        }

        private static Dictionary<string, string> GetSingleQueueInfo(IDictionary<PrinterInfo, string> printer)
        {
            using (Log.DebugMethod(null, nameof(GetSingleQueueInfo)))
            {
                // "unknown" doubles as the sentinel for a missing or blank UUID, and the port
                // monitor is set to "wsd" only when a UUID was found.
                string biid = UnknownIfMissingNullEmptyOrWhiteSpace(printer, PrinterInfo.Uuid);
                string portMonitor = "unknown";
                if (biid != "unknown")
                {
                    // The UUID is cut from the last colon onward before conversion, e.g. "x:y:abc"
                    // passes "abc" to Biid.ToBiid.
                    biid = Biid.ToBiid(ExtractUuidFrom(biid));
                    portMonitor = "wsd";
                }
                // The online flag is lowercased so "True" becomes "true" and a missing value stays
                // "unknown"; the default-printer field is always "unknown".
                return new Dictionary<string, string>
                {
                    [KeySchema] = SysPrinterQueueSchema,
                    [KeySpqModelName] = UnknownIfMissingNullEmptyOrWhiteSpace(printer, PrinterInfo.ModelName),
                    [KeySpqManufacturer] = UnknownIfMissingNullEmptyOrWhiteSpace(printer, PrinterInfo.Manufacturer),
                    [KeySpqConnectionType] = StringFromConnectionType(printer),
                    [KeySpqDriverVersion] = UnknownIfMissingNullEmptyOrWhiteSpace(printer, PrinterInfo.DriverVersion),
                    [KeySpqOnline] = UnknownIfMissingNullEmptyOrWhiteSpace(printer, PrinterInfo.Connected).ToLower(),
                    [KeyDevBiid] = biid,
                    [KeySpqPortMon] = portMonitor,
                    [KeySpqDefaultPrinter] = "unknown"
                };
            }
        }

        private static string StringFromConnectionType(IDictionary<PrinterInfo, string> printer)
        {
            // Matching is case-sensitive: only "USBPRINT" maps to "usb" and "SWD" to "network";
            // any other value, or no enumerator key, gives "unknown".
            if (printer.ContainsKey(PrinterInfo.Enumerator))
            {
                switch (printer[PrinterInfo.Enumerator])
                {
                    case "USBPRINT":
                        return "usb";
                    case "SWD":
                        return "network";
                }
            }
            return "unknown";
        }

        private static string UnknownIfMissingNullEmptyOrWhiteSpace(IDictionary<PrinterInfo, string> printer, PrinterInfo key)
        {
            // Checking ContainsKey first avoids a KeyNotFoundException; a missing key, null, empty
            // or whitespace-only value all give "unknown".
            return printer.ContainsKey(key) && !string.IsNullOrWhiteSpace(printer[key]) ? printer[key] : "unknown";
        }
    }
}
