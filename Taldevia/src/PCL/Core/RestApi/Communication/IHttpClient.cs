/*
 * Contracts for an HTTP transport. The client exposes its auth token, base URL, retry policy and
 * user agent, and offers one async method per verb. Each method returns a response carrying the
 * body text and the status code.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL.Core.RestApi.Communication;
using Taldevia.PCL.Core.RestApi.TransientFaultHandling;

namespace Taldevia.PCL.Core.RestApi.Communication
{
    /// <summary>
    /// IHttpClient interface.
    /// </summary>
    internal interface IHttpClient
    {
        string AuthToken
        {
            get;
        }

        Uri BaseUrl
        {
            get;
        }

        HttpRetryPolicy RetryPolicy
        {
            get;
        }

        string UserAgent
        {
            get;
        }

        /// <summary>
        /// Every verb takes an endpoint, optional extra headers and a cancellation token that
        /// defaults to none. Only POST and PUT also carry a string body.
        /// </summary>
        Task<IHttpResponse> DeleteAsync(Uri endpoint, IDictionary<string, string> headers = null, CancellationToken cancellationToken = default(CancellationToken));

        Task<IHttpResponse> GetAsync(Uri endpoint, IDictionary<string, string> headers = null, CancellationToken cancellationToken = default(CancellationToken));

        Task<IHttpResponse> PostAsync(Uri endpoint, string body, IDictionary<string, string> headers = null, CancellationToken cancellationToken = default(CancellationToken));

        Task<IHttpResponse> PutAsync(Uri endpoint, string body, IDictionary<string, string> headers = null, CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// IHttpResponse interface.
    /// </summary>
    internal interface IHttpResponse
    {
        /// <summary>
        /// The body is exposed only as a string, so any parsing happens outside this interface.
        /// </summary>
        string ResponseData
        {
            get;
        }

        /// <summary>
        /// This is the System.Net enum, so callers compare against named values such as
        /// HttpStatusCode.OK.
        /// </summary>
        HttpStatusCode StatusCode
        {
            get;
        }
    }
}
