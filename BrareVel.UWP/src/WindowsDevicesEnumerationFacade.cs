/*
 * Adapts the static DeviceInformation, PnpObject and UsbDevice APIs to IWindowsDevicesEnumeration.
 * Each find method awaits the platform query, wraps each item in a facade and returns a new list,
 * which is empty when the platform returns null. Creating a single object by ID logs any
 * exception, breaks into an attached debugger and returns null. The only shared state is a static
 * logger, written only on that path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Taldevia.PCL.Core.Logging;
using Windows.Devices.Enumeration;
using Windows.Devices.Enumeration.Pnp;
using Windows.Devices.Usb;

namespace BrareVel.UWP
{
    internal class WindowsDevicesEnumerationFacade : IWindowsDevicesEnumeration
    {
        /// <summary>
        /// The logger is named after the type's full name, and only PnpObjectCreateFromIdAsync
        /// writes to it.
        /// </summary>
        private static readonly LogHelper Log = new LogHelper(typeof(WindowsDevicesEnumerationFacade).FullName);

        /// <summary>
        /// Exceptions from the platform query are not caught and pass to the caller through the
        /// returned task.
        /// </summary>
        public async Task<IList<IWindowsDeviceInfo>> DeviceInformationFindAllAsync(string aqsFilter, IEnumerable<string> additionalProperties)
        {
            var windowsDeviceInfos = new List<IWindowsDeviceInfo>();

            var deviceInformationCollection = await DeviceInformation.FindAllAsync(aqsFilter, additionalProperties);

            // A null collection leaves the list empty, so callers get an empty list and never
            // null.
            if (deviceInformationCollection != null)
            {
                foreach (var deviceInformation in deviceInformationCollection)
                {
                    windowsDeviceInfos.Add(new WindowsDeviceInfoFacade(deviceInformation));
                }
            }

            return windowsDeviceInfos;
        }

        /// <summary>
        /// Wraps results the same way as the AQS overload, but queries by DeviceClass without
        /// requesting extra properties.
        /// </summary>
        public async Task<IList<IWindowsDeviceInfo>> DeviceInformationFindAllAsync(DeviceClass deviceClass)
        {
            var windowsDeviceInfos = new List<IWindowsDeviceInfo>();

            var deviceInformationCollection = await DeviceInformation.FindAllAsync(deviceClass);

            if (deviceInformationCollection != null)
            {
                foreach (var deviceInformation in deviceInformationCollection)
                {
                    windowsDeviceInfos.Add(new WindowsDeviceInfoFacade(deviceInformation));
                }
            }

            return windowsDeviceInfos;
        }

        public async Task<IWindowsPnpObject> PnpObjectCreateFromIdAsync(PnpObjectType type, string id, IEnumerable<string> additionalProperties)
        {
            // It seems like the UWP implementation returns an incorrect
            // exception type for not found devices than the Win32 version, so
            // trap and log quietly.
            PnpObject pnpObject = null;
            // If the await throws, pnpObject stays null, and that leads to the null return below.
            try
            {
                // Failed to create PnpObject type DeviceContainer from ID USB\VID_03EB&PID_0100#7&156e70a&0&0000#{7b8b2a14-d42b-11e2-8e11-f0de6f4c6f5b}
                // method Windows.Devices.Enumeration.Pnp.PnpObject.#ctor.MoveNext
                // PnpObjectType type DeviceContainer, String id USB\VID_03EB&PID_0100#7&156e70a&0&0000#{7b8b2a14-d42b-11e2-8e11-f0de6f4c6f5b}
                // Strongly-typed exception System.IO.FileNotFoundException: The system cannot find the file specified.
                //    at Windows.Devices.Enumeration.Pnp.PnpObject.<CreateFromIdAsync>d__12.MoveNext()
                //    at Windows.Devices.Enumeration.Pnp.PnpObject.<CreateFromIdAsync>d__11.MoveNext()
                pnpObject = await PnpObject.CreateFromIdAsync(type, id, additionalProperties);
            }
            catch (System.IO.FileNotFoundException e)
            {
                Log.Warn("Failed to create PnpObject type {0} from ID {1}", type, id);
                Log.Warn(e);
                // This breaks only under an attached debugger; otherwise execution continues to
                // the null return.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
            }
            catch (Exception e)
            {
                // Any other exception gets the same log-and-break handling, so no exception from
                // CreateFromIdAsync reaches the caller.
                Log.Warn("Failed to create PnpObject type {0} from ID {1}", type, id);
                Log.Warn(e);
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
            }

            // Callers must handle null, because the facade constructor throws on null.
            return pnpObject == null ? null : new WindowsPnpObjectFacade(pnpObject);
        }

        /// <summary>
        /// Unlike PnpObjectCreateFromIdAsync, this method lets exceptions propagate, and it wraps
        /// one facade per returned object.
        /// </summary>
        public async Task<IList<IWindowsPnpObject>> PnpObjectFindAllAsync(PnpObjectType type, IEnumerable<string> additionalProperties, string aqsFilter)
        {
            var windowsPnpObjects = new List<IWindowsPnpObject>();

            var pnpObjectCollection = await PnpObject.FindAllAsync(type, additionalProperties, aqsFilter);

            if (pnpObjectCollection != null)
            {
                foreach (var pnpObject in pnpObjectCollection)
                {
                    windowsPnpObjects.Add(new WindowsPnpObjectFacade(pnpObject));
                }
            }

            return windowsPnpObjects;
        }

        /// <summary>
        /// Runs synchronously and returns the AQS selector for WinUSB devices of the given
        /// interface class.
        /// </summary>
        public string GetWinUsbDeviceSelector(Guid winUsbInterfaceClass)
        {
            return UsbDevice.GetDeviceSelector(winUsbInterfaceClass);
        }
    }
}
