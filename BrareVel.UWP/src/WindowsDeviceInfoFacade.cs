/*
 * Wraps a DeviceInformation behind IWindowsDeviceInfo, and every property reads straight through
 * to the wrapped object on each access.
 */
using System;
using System.Collections.Generic;
using Windows.Devices.Enumeration;

namespace BrareVel.UWP
{
    internal class WindowsDeviceInfoFacade : IWindowsDeviceInfo
    {
        private readonly DeviceInformation _devInfo;

        public WindowsDeviceInfoFacade(DeviceInformation devInfo)
        {
            // A null argument is rejected here with a plain Exception, so no getter ever
            // dereferences null.
            if (devInfo == null)
            {
                throw new Exception("devInfo");
            }
            _devInfo = devInfo;
        }

        public EnclosureLocation EnclosureLocation => _devInfo.EnclosureLocation;

        public string Id => _devInfo.Id;

        public bool IsDefault => _devInfo.IsDefault;

        public bool IsEnabled => _devInfo.IsEnabled;

        public string Name => _devInfo.Name;

        public IReadOnlyDictionary<string, object> Properties => _devInfo.Properties;
    }
}
