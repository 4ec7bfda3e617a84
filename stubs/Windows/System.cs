// Stand-in for Windows.System.Power, Windows.System.Profile and Windows.System.UserProfile, which
// this machine lacks: values come from this machine's OS version, machine id, culture and region.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Windows.ApplicationModel;
using Windows.Storage.Streams;

namespace Windows.System.Power
{
    public enum BatteryStatus
    {
        NotPresent = 0,
        Discharging = 1,
        Idle = 2,
        Charging = 3
    }
}

namespace Windows.System.Profile
{
    public static class AnalyticsInfo
    {
        public static AnalyticsVersionInfo VersionInfo { get; } = new AnalyticsVersionInfo();
    }

    public sealed class AnalyticsVersionInfo
    {
        internal AnalyticsVersionInfo()
        {
        }

        /// <summary>The OS platform's name, e.g. "Unix".</summary>
        public string DeviceFamily
        {
            get { return Environment.OSVersion.Platform.ToString(); }
        }

        /// <summary>The OS version's four fields, 16 bits each, packed major first into a decimal number.</summary>
        public string DeviceFamilyVersion
        {
            get
            {
                Version version = Environment.OSVersion.Version;
                ulong packed = 0;
                foreach (int part in new[] { version.Major, version.Minor, version.Build, version.Revision })
                {
                    packed = (packed << 16) | (ushort)Math.Max(part, 0);
                }
                return packed.ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    public sealed class HardwareToken
    {
        internal HardwareToken(IBuffer id)
        {
            Id = id;
        }

        public IBuffer Id { get; }
    }

    public static class HardwareIdentification
    {
        /// <summary>A SHA-256 of this machine's id and the package's name, so it differs between programs.</summary>
        public static HardwareToken GetPackageSpecificToken(IBuffer nonce)
        {
            string machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(machineId + "/" + Package.Current.DisplayName));
            return new HardwareToken(new ByteBuffer(hash));
        }
    }
}

namespace Windows.System.UserProfile
{
    public static class GlobalizationPreferences
    {
        /// <summary>The current UI culture's name; empty under the invariant culture.</summary>
        public static IReadOnlyList<string> Languages
        {
            get
            {
                string name = CultureInfo.CurrentUICulture.Name;
                return name.Length > 0 ? new[] { name } : new string[0];
            }
        }

        public static string HomeGeographicRegion
        {
            get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
        }
    }
}
