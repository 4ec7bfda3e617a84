// Stand-in for Windows.Devices.Enumeration, Windows.Devices.Enumeration.Pnp and
// Windows.Devices.Usb, which this machine lacks. There are no devices here: PnP objects are served
// from the JSON file that the environment variable WINDOWS_STUB_PNP_FILE names, and there are none
// without it. The file is read on every call and holds an array of objects:
//   [ { "type": "DeviceInterface", "id": "\\\\?\\SWD#PRINTENUM#...",
//       "properties": { "System.Devices.ContainerId": "{3d7a4584-a6f5-53d8-8a80-ec16a3086313}",
//                       "System.Devices.Connected": true, "System.Devices.AppPackageFamilyName": ["..."] } } ]
// "type" is a PnpObjectType member name. A JSON true/false becomes a bool, an array a string[], a
// string that is a GUID in braces a Guid, and any other string stays a string. An object comes back
// with only the requested properties that it has, in the order requested. FindAllAsync takes an empty
// filter or one KEY:="VALUE" clause; ids and filter values compare as GUIDs where both are GUIDs,
// otherwise case-insensitively. CreateFromIdAsync fails with FileNotFoundException when no object of
// that type has the id. DeviceInformation.FindAllAsync serves the DeviceInterface objects.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.Devices.Enumeration.Pnp;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public enum DeviceClass
    {
        All = 0
    }

    public sealed class EnclosureLocation
    {
    }

    public sealed class DeviceInformation
    {
        private DeviceInformation(PnpObject pnpObject)
        {
            Id = pnpObject.Id;
            Name = pnpObject.Id;
            Properties = pnpObject.Properties;
        }

        /// <summary>Null: no enclosures are known here.</summary>
        public EnclosureLocation EnclosureLocation { get; }

        public string Id { get; }

        public bool IsDefault { get; }

        public bool IsEnabled { get; } = true;

        public string Name { get; }

        public IReadOnlyDictionary<string, object> Properties { get; }

        public static IAsyncOperation<DeviceInformationCollection> FindAllAsync(string aqsFilter, IEnumerable<string> additionalProperties)
        {
            return new TaskOperation<DeviceInformationCollection>(Task.Run(() => new DeviceInformationCollection(
                PnpData.Find(PnpObjectType.DeviceInterface, additionalProperties, aqsFilter).Select(o => new DeviceInformation(o)).ToList())));
        }

        public static IAsyncOperation<DeviceInformationCollection> FindAllAsync(DeviceClass deviceClass)
        {
            return FindAllAsync(null, null);
        }
    }

    public sealed class DeviceInformationCollection : ReadOnlyCollection<DeviceInformation>
    {
        internal DeviceInformationCollection(IList<DeviceInformation> list) : base(list)
        {
        }
    }
}

namespace Windows.Devices.Enumeration.Pnp
{
    public enum PnpObjectType
    {
        Unknown = 0,
        DeviceInterface = 1,
        DeviceContainer = 2,
        Device = 3,
        DeviceInterfaceClass = 4,
        AssociationEndpoint = 5,
        AssociationEndpointContainer = 6,
        AssociationEndpointService = 7,
        DevicePanel = 8
    }

    public sealed class PnpObject
    {
        internal PnpObject(PnpObjectType type, string id, IReadOnlyDictionary<string, object> properties)
        {
            Type = type;
            Id = id;
            Properties = properties;
        }

        public string Id { get; }

        public IReadOnlyDictionary<string, object> Properties { get; }

        public PnpObjectType Type { get; }

        public static IAsyncOperation<PnpObjectCollection> FindAllAsync(PnpObjectType type, IEnumerable<string> requestedProperties, string aqsFilter)
        {
            return new TaskOperation<PnpObjectCollection>(Task.Run(() => new PnpObjectCollection(PnpData.Find(type, requestedProperties, aqsFilter))));
        }

        public static IAsyncOperation<PnpObject> CreateFromIdAsync(PnpObjectType type, string id, IEnumerable<string> requestedProperties)
        {
            return new TaskOperation<PnpObject>(Task.Run(() => PnpData.Find(type, requestedProperties, null).FirstOrDefault(o => PnpData.Same(o.Id, id))
                ?? throw new FileNotFoundException(string.Format("No {0} with id {1}.", type, id))));
        }
    }

    public sealed class PnpObjectCollection : ReadOnlyCollection<PnpObject>
    {
        internal PnpObjectCollection(IList<PnpObject> list) : base(list)
        {
        }
    }

    internal static class PnpData
    {
        internal static List<PnpObject> Find(PnpObjectType type, IEnumerable<string> requestedProperties, string aqsFilter)
        {
            var found = new List<PnpObject>();
            string file = Environment.GetEnvironmentVariable("WINDOWS_STUB_PNP_FILE");
            if (string.IsNullOrEmpty(file))
            {
                return found;
            }
            string filterKey = null;
            string filterValue = null;
            if (!string.IsNullOrEmpty(aqsFilter))
            {
                int at = aqsFilter.IndexOf(":=", StringComparison.Ordinal);
                if (at < 0)
                {
                    throw new ArgumentException("Only KEY:=\"VALUE\" filters are served here: " + aqsFilter);
                }
                filterKey = aqsFilter.Substring(0, at).Trim();
                filterValue = aqsFilter.Substring(at + 2).Trim().Trim('"');
            }
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
            {
                foreach (JsonElement entry in document.RootElement.EnumerateArray())
                {
                    if (Enum.Parse<PnpObjectType>(entry.GetProperty("type").GetString()) != type)
                    {
                        continue;
                    }
                    Dictionary<string, object> all = entry.GetProperty("properties").EnumerateObject().ToDictionary(p => p.Name, p => ToValue(p.Value));
                    if (filterKey != null && !(all.TryGetValue(filterKey, out object value) && Same(value.ToString(), filterValue)))
                    {
                        continue;
                    }
                    var properties = new Dictionary<string, object>();
                    foreach (string key in (requestedProperties ?? Enumerable.Empty<string>()).Where(all.ContainsKey))
                    {
                        properties[key] = all[key];
                    }
                    found.Add(new PnpObject(type, entry.GetProperty("id").GetString(), properties));
                }
            }
            return found;
        }

        internal static bool Same(string a, string b)
        {
            return Guid.TryParse(a, out Guid x) && Guid.TryParse(b, out Guid y) ? x == y : string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static object ToValue(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.GetBoolean();
                case JsonValueKind.Array:
                    return value.EnumerateArray().Select(e => e.GetString()).ToArray();
                default:
                    string text = value.GetString();
                    return text.StartsWith("{") && Guid.TryParse(text, out Guid guid) ? guid : text;
            }
        }
    }
}

namespace Windows.Devices.Usb
{
    public static class UsbDevice
    {
        /// <summary>A filter on the interface class, which the enumeration above serves.</summary>
        public static string GetDeviceSelector(Guid winUsbInterfaceClass)
        {
            return "System.Devices.InterfaceClassGuid:=\"{" + winUsbInterfaceClass + "}\"";
        }
    }
}
