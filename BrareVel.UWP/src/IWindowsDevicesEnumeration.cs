/*
 * Abstracts the Windows device and PnP enumeration queries behind an interface, so callers get
 * wrapped results as IWindowsDeviceInfo and IWindowsPnpObject instead of platform types.
 */
using Windows.Devices.Enumeration;
using Windows.Devices.Enumeration.Pnp;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrareVel.UWP
{
    internal interface IWindowsDevicesEnumeration
    {
        Task<IList<IWindowsDeviceInfo>> DeviceInformationFindAllAsync(string aqsFilter, IEnumerable<string> additionalProperties);

        Task<IList<IWindowsDeviceInfo>> DeviceInformationFindAllAsync(DeviceClass deviceClass);

        /// <summary>
        /// In the shown implementation, null is the result when the object cannot be created.
        /// </summary>
        Task<IWindowsPnpObject> PnpObjectCreateFromIdAsync(PnpObjectType type, string id, IEnumerable<string> additionalProperties);

        Task<IList<IWindowsPnpObject>> PnpObjectFindAllAsync(PnpObjectType type, IEnumerable<string> additionalProperties, string aqsFilter);

        /// <summary>
        /// Returns an AQS selector string that can be passed as an aqsFilter to the find methods.
        /// </summary>
        string GetWinUsbDeviceSelector(System.Guid winUsbInterfaceClass);
    }
}
