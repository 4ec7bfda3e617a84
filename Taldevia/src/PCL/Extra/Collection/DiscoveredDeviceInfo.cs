/*
 * Describes one discovered printer as a flat string dictionary under a fixed discovery-list
 * schema. The constructor fills six keys from its arguments. It turns the connection type and
 * discovery method into lowercase text through the extension methods below. Every parameter has a
 * default, so a parameterless call yields "unknown" for each text field and enum. Biid reads back
 * the "dev_biid" entry.
 */
namespace Taldevia.PCL.Extra.Collection
{
    using System;
    using System.Collections.Generic;
    using Core.Logging;

    public class DiscoveredDeviceInfo
    {
        /// <summary>
        /// Schema identifier stored under the "schema" key of every instance.
        /// </summary>
        public const string SchemaNameAndVersion = @"sys_printer_discoverylist/1.1.1";
        private static readonly LogHelper Log = new LogHelper(typeof(DiscoveredDeviceInfo).FullName);

        public enum SysPrinterDiscoveryConnectionType
        {
            Unknown,
            Bluetooth,
            Network,
            Usb,
        }

        public enum SysPrinterDiscoveryDiscoveryMethod
        {
            Unknown,
            Awc,
            Bonjour,
            Wsd,
            Automatic,
            Directed,
            WifiDirect,
        }

        /// <summary>
        /// Looks up the dictionary on each read rather than caching. Removing "dev_biid" through
        /// the mutable Properties dictionary makes this getter throw KeyNotFoundException.
        /// </summary>
        public string Biid => Properties[@"dev_biid"];

        public IDictionary<string, string> Properties { get; private set; }

        /// <summary>
        /// Only omitted arguments get "unknown". An explicit null is stored as-is, so passing
        /// modelName: null puts null under "sys_printer_discovery_modelname".
        /// </summary>
        public DiscoveredDeviceInfo(
            string devBiid = "unknown",
            string modelName = "unknown",
            string manufacturer = "unknown",
            SysPrinterDiscoveryConnectionType connectionType = SysPrinterDiscoveryConnectionType.Unknown,
            SysPrinterDiscoveryDiscoveryMethod discoveryMethod = SysPrinterDiscoveryDiscoveryMethod.Unknown)
        {
            using (Log.DebugMethod())
            {
                Properties = new Dictionary<string, string>
                {
                    {@"schema", SchemaNameAndVersion},
                    {@"dev_biid", devBiid},
                    {@"sys_printer_discovery_modelname", modelName},
                    {@"sys_printer_discovery_manufacturer", manufacturer},
                    {@"sys_printer_discovery_connectiontype", connectionType.ToSchemaString()},
                    {@"sys_printer_discovery_discoverymethod", discoveryMethod.ToSchemaString()}
                };
            }
        }
    }

    static class DiscoveredDeviceInfoExtensions
    {
        /// <summary>
        /// Maps each connection type to its lowercase member name; for example, Usb gives "usb".
        /// </summary>
        public static string ToSchemaString(this DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType value)
        {
            switch (value)
            {
                case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Unknown:
                    return @"unknown";
                case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Bluetooth:
                    return @"bluetooth";
                case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network:
                    return @"network";
                case DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Usb:
                    return @"usb";
                default:
                    // Any undeclared value, such as a cast integer, throws
                    // ArgumentOutOfRangeException with the value formatted into the resource
                    // message. Constructing DiscoveredDeviceInfo with such a value therefore
                    // throws too.
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Properties.Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Lowercases each member name with no separator, so WifiDirect gives "wifidirect" and Awc
        /// gives "awc".
        /// </summary>
        public static string ToSchemaString(this DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod value)
        {
            switch (value)
            {
                case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Unknown:
                    return @"unknown";
                case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Awc:
                    return @"awc";
                case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour:
                    return @"bonjour";
                case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Wsd:
                    return @"wsd";
                case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Automatic:
                    return @"automatic";
                case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Directed:
                    return @"directed";
                case DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.WifiDirect:
                    return @"wifidirect";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Properties.Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }
}
