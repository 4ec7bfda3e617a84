/*
 * Base of the retry schedules. A strategy has an optional name, says whether the first retry goes
 * out at once, and hands out the delegate that decides each further retry.
 */
using System;
using System.Runtime.Serialization;

namespace Taldevia.PCL.Core.RestApi.TransientFaultHandling
{
	[DataContract(IsReference = true)]
	[KnownType(typeof(IncrementalStrategy))]
	[KnownType(typeof(FixedIntervalStrategy))]
	internal abstract class AbstractRetryStrategy
	{
		// The default wait before the first retry.
		public static readonly TimeSpan DefaultRetryInterval = TimeSpan.FromSeconds(1);

		// The default step by which the wait grows on each retry.
		public static readonly TimeSpan DefaultRetryIncrement = TimeSpan.FromSeconds(1);

		// Instantiates a new object.
		protected AbstractRetryStrategy(string name, bool firstFastRetry)
		{
			Name = name;
			FastFirstRetry = firstFastRetry;
		}

		// The name of the strategy, may be null.
		[DataMember]
		public string Name { get; private set; }

		// Whether the first retry is made at once, without waiting.
		[DataMember]
		public bool FastFirstRetry { get; private set; }

		// Returns the delegate that decides whether there should be another retry.
		public abstract ShouldRetry GetShouldRetry();

		public override string ToString()
		{
			return $"Name: {Name}, FastFirstRetry: {FastFirstRetry}";
		}
	}
}
