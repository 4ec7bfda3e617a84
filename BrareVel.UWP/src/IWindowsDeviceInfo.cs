/*
 * Read-only shape of a device record: id, name, default and enabled flags, enclosure location and
 * a string-keyed property bag.
 */
using System.Collections.Generic;
using Windows.Devices.Enumeration;

namespace BrareVel.UWP
{
    internal interface IWindowsDeviceInfo
    {
        EnclosureLocation EnclosureLocation { get; }

        string Id { get; }

        bool IsDefault { get; }

        bool IsEnabled { get; }

        string Name { get; }

        IReadOnlyDictionary<string, object> Properties { get; }
    }
}
