using System;

namespace Taldevia.PCL.Core.RestApi.TransientFaultHandling
{
    /// <summary>
    /// Decides whether a failed call is worth retrying; returning true for a permanent error makes
    /// the caller repeat a request that can never succeed.
    /// </summary>
    internal interface ITransientErrorClassifier
    {
        /// <summary>
        /// Determines whether the specified exception represents a transient failure that can be compensated by a retry.
        /// </summary>
        /// <returns>
        /// Returns bool indicating whether transient failure.
        /// </returns>
        /// <param name="ex">The exception object to be verified.</param>
        bool IsTransient(Exception ex);
    }

    /// <summary>
    /// Determines whether a retry should be made and the delay before it.
    /// </summary>
    internal delegate bool ShouldRetry(int retryCount, Exception lastException, out TimeSpan delay);
}
