namespace BrareVel.UWP
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using Taldevia.PCL.Common;
    using Taldevia.PCL.Core.Logging;

    /// <summary>
    /// Concrete implementation of IDeviceInfo for the UWP environment.
    /// </summary>
    internal class DeviceInfo : IDeviceInfo
    {
        private readonly IWindowsDevicesEnumeration _devicesEnum;
        private static readonly LogHelper Log = new LogHelper(typeof(WindowsDevicesEnumerationFacade).FullName);
        /// <summary>
        /// Matching is by substring on the upper-cased port name, so "PORTPROMPT:" or "MYFILE" are
        /// also skipped.
        /// </summary>
        private static readonly string[] IgnorePorts = new[] { "FAX", "FILE", "PROMPT", "PDF", "NUL" };

        public DeviceInfo(IWindowsDevicesEnumeration devicesEnumeration=null)
        {
            // A caller may inject an enumeration for tests; otherwise the live Windows facade is
            // used.
            _devicesEnum = devicesEnumeration ?? new WindowsDevicesEnumerationFacade();
        }

        /// <summary>
        /// Returns a list of dictionaries whose keys are printer properties, a string value the associated
        /// value for the queried property.  Inspect the PrinterInfo enum for a list of available printer
        /// properties retrieved from the device.
        /// </summary>
        /// <returns></returns>
        public async Task<IList<IDictionary<PrinterInfo, string>>> GetInstalledPrintersAsync()
        {
            var propertyList = new List<IDictionary<PrinterInfo, string>>();

            // Each interface result carries the container id, instance id and port name, which the
            // later lookups key off.
            var printerObjects = await _devicesEnum.PnpObjectFindAllAsync(
                Windows.Devices.Enumeration.Pnp.PnpObjectType.DeviceInterface,
                (new[] { DeviceInfoVocabulary.ContainerId, DeviceInfoVocabulary.DeviceInstanceId, DeviceInfoVocabulary.PrinterPortName }), 
                DeviceInfoVocabulary.PrinterInterfaceSelector).ConfigureAwait(false);

            //  At this point we have found all printers and know the container ID. We can need to now find all those things that have the
            //  same container ID.  One of them will be the device that we need to work with.  We also have the port this operation found
            //  the printer on.  The port we got the discovery data from won't necessarily be the port we want to print on.

            foreach (var d in printerObjects.Where(d => d.Properties != null && d.Properties.Any()))
            {
                // A printer whose lookups fail is logged and left out; the loop continues with the
                // next one.
                try
                {
                    // A missing port name throws KeyNotFoundException, which the catch below turns
                    // into skipping this printer.
                    var printerPortName = d.Properties[DeviceInfoVocabulary.PrinterPortName].ToString().ToUpper();

                    // Skip printer ports such as FAX FILE PROMPT PDF NUL
                    if (IgnorePorts.Any((ignorePort) => printerPortName.Contains(ignorePort)))
                        continue;

                    var propertiesFromCallerDevice = new Dictionary<PrinterInfo, string>();

                    var container = await _devicesEnum.PnpObjectCreateFromIdAsync(
                        Windows.Devices.Enumeration.Pnp.PnpObjectType.DeviceContainer,
                        d.Properties[DeviceInfoVocabulary.ContainerId].ToString(),
                        new[] { DeviceInfoVocabulary.ModelName, DeviceInfoVocabulary.Connected, DeviceInfoVocabulary.AppPackageFamilyName }).ConfigureAwait(false);

                    // Model name and connected state are read by indexer, so their absence throws
                    // and drops the whole printer.
                    propertiesFromCallerDevice[PrinterInfo.ModelName] = GetGenericModelName(container.Properties[DeviceInfoVocabulary.ModelName].ToString());
                    propertiesFromCallerDevice[PrinterInfo.Connected] = container.Properties[DeviceInfoVocabulary.Connected].ToString();

                    // "System.Devices.AppPackageFamilyName" always return an array -- string[]
                    container.Properties.TryGetValue(DeviceInfoVocabulary.AppPackageFamilyName, out object packageFamilyNames);
                    // The property is documented as a string array, so any other runtime type
                    // yields null rather than throwing.
                    var packageFamilyName = packageFamilyNames as string[];
                    // Only the first package family name is kept; an empty array gives null.
                    propertiesFromCallerDevice[PrinterInfo.AppPackageFamilyName] = packageFamilyName?.FirstOrDefault();

                    // Manufacturer comes from the device node of the interface, not from the
                    // container.
                    var rootDevice = await _devicesEnum.PnpObjectCreateFromIdAsync(
                        Windows.Devices.Enumeration.Pnp.PnpObjectType.Device,
                        d.Properties[DeviceInfoVocabulary.DeviceInstanceId].ToString(),
                        new[] { DeviceInfoVocabulary.Manufacturer, DeviceInfoVocabulary.ParentInstanceId }).ConfigureAwait(false);

                    // The parent id read here is needed to reach the next node up the tree.
                    propertiesFromCallerDevice[PrinterInfo.Manufacturer] = rootDevice.Properties[DeviceInfoVocabulary.Manufacturer].ToString();

                    //  The display driver is always 1 level "up" the tree from the display driver so we need to call PnpObjectCreateFromId using the parent ID
                    //  of the object we found using PnpObjectFindAll.

                    var parentDevice = await _devicesEnum.PnpObjectCreateFromIdAsync(
                        Windows.Devices.Enumeration.Pnp.PnpObjectType.Device,
                        rootDevice.Properties[DeviceInfoVocabulary.ParentInstanceId].ToString(),
                        new[] { DeviceInfoVocabulary.Enumerator, DeviceInfoVocabulary.DriverVersion, DeviceInfoVocabulary.DriverCoinstaller }).ConfigureAwait(false);

                    // These three values are optional; a missing key stores null rather than
                    // skipping the printer.
                    parentDevice.Properties.TryGetValue(DeviceInfoVocabulary.Enumerator, out object enumerator);
                    propertiesFromCallerDevice[PrinterInfo.Enumerator] = enumerator?.ToString();

                    parentDevice.Properties.TryGetValue(DeviceInfoVocabulary.DriverVersion, out object driverVersion); //the coinstaller version
                    propertiesFromCallerDevice[PrinterInfo.DriverVersion] = driverVersion?.ToString();

                    parentDevice.Properties.TryGetValue(DeviceInfoVocabulary.DriverCoinstaller, out object driverCoinstaller);
                    var coInstallers = driverCoinstaller as string[];
                    // Only the first coinstaller entry is kept, as with the package family names.
                    propertiesFromCallerDevice[PrinterInfo.CoInstaller] = coInstallers?.FirstOrDefault();

                    //  Get the properties that we want from the container node.  Note that we could have many WSD devices enumerated by PnpObjectFindAll.  We need to update the container
                    //  search to find WSD devices in this container based up the ID of the container.  If we know the container ID we can get the identity used by the conainer.  WSD added
                    //  "System.UniversalWSDProvider.GlobalIdentity" and this will give us a UUID
                    //  We can search for all pnp object using this container ID.  This will give us access to the ID which is 
                    //  required to manually create a WSD printer device instance (if we intend to use this class to create the printer).

                    var instanceIdStr = DeviceInfoVocabulary.InstanceIdSelector + d.Properties[DeviceInfoVocabulary.ContainerId];

                    // WSDPNPPropertykey = WSDPNPProvider.DevicePropertyGlobalIdentity.fmtid: 656A3BB3-ECC0-43FD-8477-4AE0404A96CD, pid: 4096
                    // WSDPNPProvider.DevicePropertyGlobalIdentity - Specifies the GlobalIdentity property on the container device.The PKEY is WSDPNPPropertyKeys.WSDPNPPropertyKey_GlobalIdentity.It is type VT_UI4.
                    var wsdDevice = await _devicesEnum.PnpObjectCreateFromIdAsync(
                        Windows.Devices.Enumeration.Pnp.PnpObjectType.Device,
                        instanceIdStr,
                        DeviceInfoVocabulary.RequestedWsdPnpProperties).ConfigureAwait(false);

                    // With no WSD node the Uuid key is simply absent from the dictionary, not set
                    // to null.
                    if (wsdDevice != null)
                    {
                        wsdDevice.Properties.TryGetValue(DeviceInfoVocabulary.PnpxGlobalIdentity, out object uuid);
                        propertiesFromCallerDevice[PrinterInfo.Uuid] = uuid?.ToString();
                    }

                    // Only a dictionary that got through every required lookup is added.
                    propertyList.Add(propertiesFromCallerDevice);
                }
                catch (KeyNotFoundException e)
                {
                    Log.Warn("GetInstalledPrintersAsync threw an unexpected exception");
                    Log.Warn(e);
                    // Breaks only when a debugger is attached, so release runs just log and move
                    // on.
                    if (Debugger.IsAttached) Debugger.Break();
                }
                catch (NullReferenceException e)
                {
                    Log.Warn("GetInstalledPrintersAsync threw an unexpected exception");
                    Log.Warn(e);
                    if (Debugger.IsAttached) Debugger.Break();
                }
            }

            return propertyList;
        }

        /// <summary>
        /// Only the first matching suffix is cut, checked longest first, and everything after it is
        /// dropped too; "Acme 100 PS Class Driver" becomes "Acme 100".
        /// </summary>
        private static string GetGenericModelName(string sysModelName)
        {
            string modelName = sysModelName;
            // Remove ' PCL Class' 
            if (modelName.Contains(" PCL Class", StringComparison.OrdinalIgnoreCase))
            {
                // Remove(index) truncates to the end of the string, not just the matched suffix.
                modelName = modelName.Remove(modelName.IndexOf(" PCL Class", StringComparison.OrdinalIgnoreCase));
            }
            // Remove ' PS Class' 
            else if (modelName.Contains(" PS Class", StringComparison.OrdinalIgnoreCase))
            {
                modelName = modelName.Remove(modelName.IndexOf(" PS Class", StringComparison.OrdinalIgnoreCase));
            }
            // Remove ' Class' 
            else if (modelName.Contains(" Class", StringComparison.OrdinalIgnoreCase))
            {
                modelName = modelName.Remove(modelName.IndexOf(" Class", StringComparison.OrdinalIgnoreCase));
            }
            return modelName;
        }

        /// <summary>
        /// Checks if any device has a property key value of `System.Devices.Class`
        /// with a value of `72631e54-78a4-11d0-bcf7-00aa00b7b32a` (Battery class).
        /// </summary>
        /// <returns>true if system has battery, false otherwise</returns>
        public async Task<bool> IsBatteryOnSystemAsync()
        {
            var rootContainers = await _devicesEnum.PnpObjectFindAllAsync(
                Windows.Devices.Enumeration.Pnp.PnpObjectType.Device,
                new[] { DeviceInfoVocabulary.ClassGuid },
                DeviceInfoVocabulary.RootContainerSelector).ConfigureAwait(false);

            // Only the last property of each node is compared, which assumes the class guid is the
            // last one returned.
            return rootContainers.Where(d => d.Properties != null && d.Properties.Any())
                .Select(rootDevice => rootDevice.Properties.Last())
                .Any(lastProperty => lastProperty.Value != null && lastProperty.Value.ToString().Equals(DeviceInfoVocabulary.BatteryClass));
        }
    }
}
