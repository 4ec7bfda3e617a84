/*
 * Pairs a status code with the raw response body, both fixed at construction. ToString shows both
 * on one line, with the whole body.
 */
using System.Net;

namespace Taldevia.PCL.Core.RestApi.Communication
{
    /// <summary>
    /// A response's status code with its raw body.
    /// </summary>
    internal sealed class HttpResponse : IHttpResponse
    {
        internal HttpResponse(HttpStatusCode statusCode, string responseData)
        {
            StatusCode = statusCode;
            ResponseData = responseData;
        }

        public string ResponseData { get; }

        public HttpStatusCode StatusCode { get; }

        public override string ToString()
        {
            // The doubled braces print literal braces around the text.
            return $"{{HttpResponse: StatusCode={StatusCode}, ResponseData={ResponseData}}}";
        }
    }
}
