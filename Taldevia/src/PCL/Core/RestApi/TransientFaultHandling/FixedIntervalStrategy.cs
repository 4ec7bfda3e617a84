/*
 * Retry schedule that waits the same time before each retry, up to a number of retries.
 */
using System;
using System.Runtime.Serialization;
using Taldevia.PCL.Common;

namespace Taldevia.PCL.Core.RestApi.TransientFaultHandling
{
	[DataContract(IsReference = true)]
	internal sealed class FixedIntervalStrategy : AbstractRetryStrategy
	{
		// Instantiates a new object.
		public FixedIntervalStrategy(int retryCount, TimeSpan retryInterval, bool firstFastRetry = true)
			: base(null, firstFastRetry)
		{
			_retryCount = ThrowIf.ParamLessThan(retryCount, 0, nameof(retryCount));
			ThrowIf.ParamLessThan(retryInterval.Ticks, 0L, nameof(retryInterval));
			_retryInterval = retryInterval;
		}

		// Returns the delegate that decides whether there should be another retry.
		public override ShouldRetry GetShouldRetry()
		{
			return GetShouldRetryMethod;
		}

		public override string ToString()
		{
			return $"{{FixedIntervalStrategy: RetryCount: {_retryCount}, RetryInterval: {_retryInterval}, {base.ToString()}}}";
		}

		bool GetShouldRetryMethod(int currentRetryCount, Exception lastException, out TimeSpan retryInterval)
		{
			retryInterval = currentRetryCount < _retryCount ? _retryInterval : TimeSpan.Zero;
			return currentRetryCount < _retryCount;
		}

		[DataMember(Name = "RetryCount")]
		readonly int _retryCount;
		[DataMember(Name = "RetryInterval")]
		TimeSpan _retryInterval;
	}
}
