// Stand-in for Windows.Devices.Input, Windows.Devices.Power and
// Windows.Security.ExchangeActiveSyncProvisioning, which this machine lacks: no touch, and the
// battery and system names as Linux's /sys shows them.
using System;
using System.IO;
using System.Linq;
using Windows.System.Power;

namespace Windows.Devices.Input
{
    public sealed class TouchCapabilities
    {
        public int TouchPresent
        {
            get { return 0; }
        }
    }
}

namespace Windows.Devices.Power
{
    public sealed class Battery
    {
        private Battery()
        {
        }

        public static Battery AggregateBattery
        {
            get { return new Battery(); }
        }

        /// <summary>The status of the first battery under /sys/class/power_supply, or NotPresent.</summary>
        public BatteryReport GetReport()
        {
            const string supplies = "/sys/class/power_supply";
            string battery = Directory.Exists(supplies)
                ? Directory.GetDirectories(supplies).FirstOrDefault(d => File.Exists(Path.Combine(d, "type")) && File.ReadAllText(Path.Combine(d, "type")).Trim() == "Battery")
                : null;
            if (battery == null)
            {
                return new BatteryReport(BatteryStatus.NotPresent);
            }
            string status = File.Exists(Path.Combine(battery, "status")) ? File.ReadAllText(Path.Combine(battery, "status")).Trim() : string.Empty;
            return new BatteryReport(status == "Charging" ? BatteryStatus.Charging : status == "Discharging" ? BatteryStatus.Discharging : BatteryStatus.Idle);
        }
    }

    public sealed class BatteryReport
    {
        internal BatteryReport(BatteryStatus status)
        {
            Status = status;
        }

        public BatteryStatus Status { get; }
    }
}

namespace Windows.Security.ExchangeActiveSyncProvisioning
{
    /// <summary>Names from /sys/class/dmi/id, empty where absent. Never throws: callers create it in a static field initializer.</summary>
    public sealed class EasClientDeviceInformation
    {
        public string SystemManufacturer { get; } = ReadDmi("sys_vendor");

        public string SystemProductName { get; } = ReadDmi("product_name");

        public string SystemSku { get; } = ReadDmi("product_sku");

        private static string ReadDmi(string name)
        {
            try
            {
                return File.ReadAllText(Path.Combine("/sys/class/dmi/id", name)).Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
