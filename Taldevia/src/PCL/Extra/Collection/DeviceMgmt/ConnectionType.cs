namespace Taldevia.PCL.Extra.Collection.DeviceMgmt
{
    /// <summary>How a printer is connected.</summary>
    internal enum ConnectionType
    {
        /// <summary>
        /// Unknown is 0 and is the value of any unset field.
        /// </summary>
        Unknown,
        Bluetooth,
        Network,
        Usb
    }
}
