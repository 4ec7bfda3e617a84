/*
 * Printer port types. Unknown is declared first, so it is the zero default value.
 */
namespace Taldevia.PCL.Extra.Collection.DeviceMgmt
{
    /// <summary>Printer port type.</summary>
    internal enum Port
    {
        Unknown,
        Hp,
        Other,
        Tcpip,
        Usb,
        Wsd
    }
}
