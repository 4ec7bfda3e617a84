/*
 * Retry policy whose transient-error classifier is created from the type argument T through its
 * parameterless constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Properties;

namespace Taldevia.PCL.Core.RestApi.TransientFaultHandling
{
	internal class HttpRetryPolicy<T> : HttpRetryPolicy
		where T : ITransientErrorClassifier, new()
	{
		// Constructor
		public HttpRetryPolicy(AbstractRetryStrategy retryStrategy)
			: base(new T(), retryStrategy)
		{
		}
	}

	/// <summary>
	/// Runs a request again while its classifier calls the failure transient and its strategy
	/// allows another retry; any other failure, or the last one, is thrown as it is.
	/// </summary>
	[DataContract(IsReference = true)]
	[KnownType(typeof(HttpTransientErrorClassifier))]
	internal class HttpRetryPolicy
	{
		/// <summary>
		/// The default policy: HTTP transient errors, retried on an incremental schedule.
		/// </summary>
		public static readonly HttpRetryPolicy DefaultProgressive =
			new HttpRetryPolicy(new HttpTransientErrorClassifier(), new IncrementalStrategy());

		static readonly LogHelper Log = new LogHelper(typeof(HttpRetryPolicy).FullName);

		public HttpRetryPolicy(ITransientErrorClassifier errorClassifier, AbstractRetryStrategy retryStrategy)
		{
			ErrorClassifier = errorClassifier;
			RetryStrategy = retryStrategy;
		}

		[DataMember]
		public ITransientErrorClassifier ErrorClassifier { get; private set; }

		[DataMember]
		public AbstractRetryStrategy RetryStrategy { get; private set; }

		/// <summary>
		/// The timeout of one request in milliseconds; zero keeps the HTTP client's default.
		/// </summary>
		[DataMember]
		public int TimeoutMsec { get; set; }

		/// <summary>
		/// Occurs before each retry.
		/// </summary>
		public event EventHandler<RetryingEventArgs> Retrying;

		public async Task<T> ExecuteAsync<T>(Func<Task<T>> taskFunc, CancellationToken cancellationToken)
		{
			var shouldRetry = RetryStrategy.GetShouldRetry();
			for (var retryCount = 0; ; retryCount++)
			{
				TimeSpan delay;
				try
				{
					var task = taskFunc();
					if (task.Status == TaskStatus.Created)
						throw new InvalidOperationException(Resources.TaskMustBeScheduled);
					return await task.ConfigureAwait(false);
				}
				catch (Exception ex) when (!cancellationToken.IsCancellationRequested && ErrorClassifier.IsTransient(ex))
				{
					if (!shouldRetry(retryCount, ex, out delay))
					{
						Log.Warn(string.Format(Resources.ExhaustedRetriesAttemptsArg1, retryCount + 1));
						throw;
					}
					if (retryCount == 0 && RetryStrategy.FastFirstRetry)
						delay = TimeSpan.Zero;
					Retrying?.Invoke(this, new RetryingEventArgs(retryCount + 1, delay, ex));
				}
				await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
			}
		}

		public override string ToString()
		{
			return $"{{HttpRetryPolicy: ErrorClassifier: {ErrorClassifier}, RetryStrategy: {RetryStrategy}, TimeoutMsec: {TimeoutMsec}}}";
		}
	}
}
