/*
 * Enumerates installed printers as IDevice entries, each describing one print queue.
 */
using System.Collections.Generic;

namespace Taldevia.PCL.Extra.Collection.DeviceMgmt
{
    internal interface IDeviceManager
    {
        IList<IDevice> GetInstalledPrinters();
    }
}
