using System.Net;
using System.Net.Http;

namespace Taldevia.PCL.Core.RestApi.Exceptions
{
    /// <summary>
    /// An HTTP request that failed with a status code the server answered.
    /// </summary>
    internal sealed class HttpRequestExceptionWithStatus : HttpRequestException
    {
        internal HttpRequestExceptionWithStatus(HttpStatusCode statusCode, string message)
            : base(message, null, statusCode)
        {
        }
    }
}
