/*
 * Carries the details handed out when a call is about to be retried: which attempt it is, how long
 * the wait will be, and the error that caused it. All three values are set once in the constructor
 * and cannot be changed from outside.
 */
using System;
using Taldevia.PCL.Common;

namespace Taldevia.PCL.Core.RestApi.TransientFaultHandling
{
	// Represents an event raised when a retry occurs.
	sealed class RetryingEventArgs: EventArgs
	{
		// Instantiates a new object.
		// currentRetryCount is the current count of retries.
		// delay is the delay till the next retry.
		// lastException is the last exception encountered.
		internal RetryingEventArgs(int currentRetryCount, TimeSpan delay, Exception lastException)
		{
			// A retry always has a cause, so a null exception throws before any property is set.
			ThrowIf.ParamNull(lastException, nameof(lastException));

			CurrentRetryCount = currentRetryCount;
			Delay = delay;
			LastException = lastException;
		}

		/// <summary>
		/// The current retry count.
		/// </summary>
		public int CurrentRetryCount { get; private set; }

		/// <summary>
		/// The delay before the next retry.
		/// </summary>
		public TimeSpan Delay { get; private set; }

		/// <summary>
		/// The last exception that caused the retry.
		/// </summary>
		public Exception LastException { get; private set; }
	}
}
