/*
 * Declares asynchronous queries for installed printers, returned as PrinterInfo-keyed string
 * dictionaries, and for whether a battery is present.
 */
using System.Collections.Generic;
using Taldevia.PCL.Core.Logging;
using System.Threading.Tasks;

namespace BrareVel.UWP
{
    internal interface IDeviceInfo
    {
        Task<IList<IDictionary<PrinterInfo, string>>> GetInstalledPrintersAsync();
        Task<bool> IsBatteryOnSystemAsync();
    }
}
