namespace BrareVel.UWP
{
    using System.Collections.Generic;

    /// <summary>
    /// This class contains a list of properties that we retrieve from the MS Windows (UWP) device.
    /// </summary>
    internal static class DeviceInfoVocabulary
    {
        /// <summary>
        /// This property will return the Android AndroidPrintService application family name.
        /// It is the "uniqueId" that AndroidPrintService uses to identify and return from the Android
        /// operating system.  We will use this to build the "printerId"
        /// </summary>
        public static string AppPackageFamilyName => "System.Devices.AppPackageFamilyName";

        /// <summary>
        /// The GUID for the battery class assigned by MS.
        /// </summary>
        public static string BatteryClass => "72631e54-78a4-11d0-bcf7-00aa00b7b32a";

        /// <summary>
        /// Choosing the {A45C254E-DF1C-4EFD-8020-67D146A850E0} property key means that you are querying for the System.Devices.ClassGuid.The 10 means you are querying for 10th property on {A45C254E-DF1C-4EFD-8020-67D146A850E0} which is Devices.ClassGuid.
        /// </summary>
        public static string ClassGuid => "{A45C254E-DF1C-4EFD-8020-67D146A850E0},10";  //System.Devices.ClassGuid

        /// <summary>
        /// This property tells you if a device is physically/electrically connected to the system.
        /// </summary>
        public static string Connected => "System.Devices.Connected";

        /// <summary>
        /// In Phase 1 what we are doing here as part of the search for all pnp device interfaces that map to ports a
        /// printer driver can talk to.  This is returning all of the ContainerIds - we need these to find all devices
        /// related to a printer.  We also find the port the described by the DeviceInterface forms.  The
        /// ContainerId looks something like {3d7a4584-a6f5-53d8-8a80-ec16a3086313} the port looks something like \\?\usb#vid_03f0&pid_522a#b8WRR7GGGJDKg6#{0ecef634-6ef0-472a-8085-5ad023ecbccd}
        /// </summary>
        public static string ContainerId => "System.Devices.ContainerId";

        /// <summary>
        /// In Phase 2 we query for more information about each ContainerId - we don't really need it, but does give is a ModelName for the physical printer.
        /// In phase this full like DIN is returned and looks something like HID\VID_03F0&PID_522A&MI_00\6&3BF833FE&0&0000.
        /// 
        /// We will use the devce instance ID to query again and return more data.
        /// </summary>
        public static string DeviceInstanceId => "System.Devices.DeviceInstanceId";

        /// <summary>
        /// This property contains a str[] of Coinstaller names.  For instance this on my system
        /// return {"oem40.inf", "hpzxpsjo.dll,HPZXPSCoinstallerPV4Install", "hpzxpsjo.dll,HPZXPSCoinstallerV4Install"}
        /// </summary>
        public static string DriverCoinstaller => "{A8B865DD-2E3D-4094-AD97-E593A70C75D6},11";

        /// <summary>
        /// You can get the version of the coinsntaller interface using.  This property would return "6.6.5400.0"  I dont think the parameters in this 
        /// call will be used, the version data is stored in the coinstaller assembly and the caller will have to load the dll and obtain the version.
        /// </summary>
        public static string DriverVersion => "{A8B865DD-2E3D-4094-AD97-E593A70C75D6},3";  //System.Devices.DriverVersion

        /// <summary>
        /// Get Enumerator for device node.  The device Enumertor is like {13ed43ba-783c-11e8-8001-b436e5a5be21} and is stored in the
        /// relevant display driver instance.
        /// </summary>
        public static string Enumerator => "{A45C254E-DF1C-4EFD-8020-67D146A850E0},24";

        /// <summary>
        /// This property is used to query for all nodes that refer to the same container ID.
        /// </summary>
        public static string InstanceIdSelector
            => "SWD\\DAFWSDProvider\\urn:uuid:";

        /// <summary>
        /// Returns Microsoft as the value.
        /// </summary>
        public static string Manufacturer => "{A45C254E-DF1C-4EFD-8020-67D146A850E0},13";  //System.Devices.Manufacturer

        /// <summary>
        /// Contains the name of the model, for instance IXVEVO DeskJet 5500 series.
        /// </summary>
        public static string ModelName => "System.Devices.ModelName";

        /// <summary>
        /// This propery is used to navigate back "up" the device node tree.
        /// </summary>
        public static string ParentInstanceId => "System.Devices.Parent";

        /// <summary>
        /// Returns a string which starts with UUID and can be uses as the printer ID
        /// </summary>
        public static string PnpxGlobalIdentity => "{656A3BB3-ECC0-43FD-8477-4AE0404A96CD},4096";

        /// <summary>
        /// This method will filter out items that don't have a printer port name.  The ClassGUID here is the system ClassGUID for ports because
        /// a printer needs to p[rint on a port (eg, a USB pprt or a network port) to be able to print.
        /// GUID_DEVINTERFACE_PRINTER
        /// Device interface GUID for printer devices: {0ecef634-6ef0-472a-8085-5ad023ecbccd}
        /// </summary>
        public static string PrinterInterfaceSelector
            => "System.Devices.InterfaceClassGuid:=\"{0ecef634-6ef0-472a-8085-5ad023ecbccd}\"";

        /// <summary>
        /// In Phase 1 what we are doing here as part of the search for all pnp device interfaces that map to ports a
        /// printer driver can talk to. This returns the printer port as a string that looks something like:
        /// \\?\usb#vid_03f0&pid_522a#b8WRR7GGGJDKg6#{0ecef634-6ef0-472a-8085-5ad023ecbccd}
        /// </summary>
        public static string PrinterPortName => "System.DeviceInterface.PrinterPortName";

        /// <summary>
        /// The properties read from the WSD node that InstanceIdSelector leads to.
        /// </summary>
        public static IReadOnlyList<string> RequestedWsdPnpProperties => _requestedWsdPnpProperties;

        /// <summary>
        /// Used to get a device with the ID of "{00000000-0000-0000-FFFF-FFFFFFFFFFFF}"
        /// </summary>
        public static string RootContainerSelector => "System.Devices.ContainerId:=\"{00000000-0000-0000-FFFF-FFFFFFFFFFFF}\"";

        /// <summary>
        /// Backing field for RequestedWsdPnpProperties, which is passed as the property list for
        /// the WSD node lookup.
        /// </summary>
        private static IReadOnlyList<string> _requestedWsdPnpProperties = new[] { PnpxGlobalIdentity };
    }
}
