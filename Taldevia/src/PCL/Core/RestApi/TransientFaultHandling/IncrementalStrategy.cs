/*
 * Describes a retry schedule whose wait grows by a fixed step on each attempt, and that can be
 * saved and restored through data-contract serialization. The constructor checks and stores the
 * retry count, first wait and step. GetShouldRetry hands callers a delegate that turns the current
 * attempt number into a yes-or-no answer and a wait. Deserialization does not run the constructor,
 * so the OnDeserialized hook repeats the non-negative checks on the restored fields.
 */
using System;
using System.Runtime.Serialization;
using Taldevia.PCL.Common;
using Taldevia.PCL.Core.Logging;

namespace Taldevia.PCL.Core.RestApi.TransientFaultHandling
{
	// Provides the storage class for the incremental retry strategy.
	// Retries a specified number of times, using a specified increment time between retries.
	[DataContract(IsReference = true)]
	internal sealed class IncrementalStrategy : AbstractRetryStrategy
	{
		// Instantiates a new object.
		public IncrementalStrategy(string name, int retryCount, TimeSpan initialInterval, TimeSpan increment,
			bool firstFastRetry = true)
			: base(name, firstFastRetry)
		{
			using (Log.DebugMethod($"name={name}, retryCount={retryCount}, initialInterval={initialInterval}, increment={increment}, firstFastRetry={firstFastRetry}"))
			{
				// Runs the same hook deserialization would call, so both ways of creating the
				// object pass through it; its body only logs.
				OnDeserializing(new StreamingContext());

				// A retry count of zero is accepted and makes the delegate refuse every retry; a
				// negative count throws.
				_retryCount = ThrowIf.ParamLessThan(retryCount, 0, nameof(retryCount));

				// The check compares Ticks, so a negative TimeSpan is rejected while TimeSpan.Zero
				// is allowed; the increment gets the same check.
				ThrowIf.ParamLessThan(initialInterval.Ticks, 0L, nameof(initialInterval));
				_initialInterval = initialInterval;
				ThrowIf.ParamLessThan(increment.Ticks, 0L, nameof(increment));
				_increment = increment;
			}
		}

		// Instantiates a new object.
		public IncrementalStrategy()
			: this(10, DefaultRetryInterval, DefaultRetryIncrement)
		{
		}

		// Instantiates a new object.
		public IncrementalStrategy(int retryCount, TimeSpan initialInterval, TimeSpan increment)
			: this(null, retryCount, initialInterval, increment)
		{
		}

		// Returns the delegate that decides whether there should be another retry.
		public override ShouldRetry GetShouldRetry()
		{
			// Returns a method group bound to this instance, so the delegate reads the stored
			// fields each time it is called.
			return GetShouldRetryMethod;
		}

		// Returns a string that represents the current object.
		public override string ToString()
		{
			return $"{{IncrementalStrategy: RetryCount: {_retryCount}, InitialInterval: {_initialInterval}, Increment: {_increment}, {base.ToString()}}}";
		}

		// Returns a value that determines whether there should be another retry.
		// currentRetryCount is the number of the current retry.
		// lastException is the exception that caused the current retry.
		// retryInterval returns the time interval to wait before the retry.
		bool GetShouldRetryMethod(int currentRetryCount, Exception lastException, out TimeSpan retryInterval)
		{
			// The comparison is strict: with a retry count of 10, attempt numbers 0 through 9
			// retry and 10 stops.
			if (currentRetryCount < _retryCount)
			{
				// The wait is the first wait plus step times attempt number; with a 1 s first wait
				// and a 2 s step, attempt 3 waits 1000 + 2000 × 3 = 7000 ms, and attempt 0 waits
				// just the first wait.
				retryInterval = TimeSpan.FromMilliseconds(_initialInterval.TotalMilliseconds +
					(_increment.TotalMilliseconds*currentRetryCount));
				return true;
			}

			// No retry means no wait, so the out value is still assigned as the language requires.
			retryInterval = TimeSpan.Zero;
			return false;
		}

		// Called when deserialization is completed
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			using (Log.DebugMethod($"context={context}"))
			{
				// Any negative field could never have passed the constructor, so such stored data
				// is refused instead of producing a schedule with negative waits.
				if ((_increment.Ticks < 0L) || (_initialInterval.Ticks < 0L) || (_retryCount < 0))
				{
					throw new InvalidOperationException("Invalid object state after deserialization");
				}
			}
		}

		// Called when deserialization starts
		[OnDeserializing]
		void OnDeserializing(StreamingContext context)
		{
			using (Log.DebugMethod($"context={context}"))
			{
			}
		}

		static readonly LogHelper Log = new LogHelper(typeof(IncrementalStrategy).FullName);
		[DataMember(Name = "RetryCount")]
		readonly int _retryCount;
		[DataMember(Name = "Increment")]
		TimeSpan _increment;
		[DataMember(Name = "InitialInterval")]
		TimeSpan _initialInterval;
	}
}
