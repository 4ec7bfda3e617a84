using Taldevia.PCL.Common;

namespace Taldevia.PCL.Core.Logging
{
    /// <summary>
    /// Container for quick access to common Logger singleton access.
    /// </summary>
    internal static class LoggerGlobal
    {
        /// <summary>
        /// Gets the current global instance of the <see cref="Logger"/> class.
        /// </summary>
        public static Logger Instance => Singleton<Logger>.GetInstance();
    }
}
