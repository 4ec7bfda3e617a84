using Taldevia.PCL.Common;

namespace Taldevia.PCL.Core.Utils
{
    /// <summary>
    /// Container for quick access to common Settings singleton access.
    /// </summary>
    internal static class SettingsGlobal
    {
        /// <summary>
        /// Gets the current global instance of the <see cref="Settings"/> class.
        /// </summary>
        /// <value>
        /// The global instance of the <see cref="Settings"/> class.
        /// </value>
        public static Settings Instance => Singleton<Settings>.GetInstance();
    }
}
