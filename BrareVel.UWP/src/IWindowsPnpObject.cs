/*
 * Read-only shape of a PnP object: its id, its PnpObjectType and a string-keyed property bag.
 */
using System.Collections.Generic;
using Windows.Devices.Enumeration.Pnp;

namespace BrareVel.UWP
{
    internal interface IWindowsPnpObject
    {
        string Id { get; }

        IReadOnlyDictionary<string, object> Properties { get; }

        PnpObjectType Type { get; }
    }
}
