/*
 * Platform hooks for paths, machine identity, app version and system information. A single static
 * slot holds the implementation, and it must be assigned before use.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Taldevia.PCL
{
    public interface IOsSpecific
    {
        string GetConfigFilePath();
        string GetExecutableName();
        string GetLocalSettingsFolder();
        Task<IDictionary<string,string>> GetPcSysInfoAsync();
        Task<IList<IDictionary<string,string>>> GetPcSysPrintQueueInfoAsync();
        string GetPcUuid();
        string GetTempFolder();
        string GetAppVersion();
    }

    internal static class OsSpecificGlobal
    {
        /// <summary>
        /// Public mutable field with no initializer, so reads return null until a platform assigns
        /// it.
        /// </summary>
        public static IOsSpecific Instance;
    }
}
