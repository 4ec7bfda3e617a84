/*
 * Retry policy whose transient-error classifier is created from the type argument T through its
 * parameterless constructor.
 */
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
}
