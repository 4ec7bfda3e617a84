namespace Taldevia.PCL.Core.Logging
{
    /// <summary>Severity level.</summary>
    internal enum SeverityLevel
    {
        /// <summary>
        /// Members are ordered by declaration, so Data is 0 and Debug is 4; code comparing levels
        /// numerically depends on this order.
        /// </summary>
        Data,
        Error,
        Warning,
        Trace,
        Debug,
        /// <summary>Written whatever the verbosity, while logging is enabled.</summary>
        None
    }

}
