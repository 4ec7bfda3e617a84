using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.RestApi.Exceptions;
using Taldevia.PCL.Core.RestApi.TransientFaultHandling;
using static Taldevia.PCL.Common.ThrowIf;

namespace Taldevia.PCL.Core.RestApi.Communication
{
    /// <summary>
    /// Http client implementation.
    /// </summary>
    internal sealed class HttpClient: IHttpClient
    {
        /// <summary>
        /// RE options
        /// </summary>
        private const RegexOptions RegexOpts = RegexOptions.None;

        /// <summary>
        /// Got regex on server JSON error payload.
        /// Sample:
        /// {"msg":"(taldevia:4) Access denied."}
        /// </summary>
        private static readonly Regex ServerErrorJsonRegex = new Regex(@"\A\s*\{\s*""msg""\s*\:\s*""\(taldevia\:(?<errorNum>\d{1,9})\)\s*(?<description>.{0,4096})""\s*\}\s*\z", RegexOpts);


        /// <summary>
        /// Static Logger object reference
        /// </summary>
        private static readonly LogHelper Log = new LogHelper(typeof(HttpClient).FullName);


        /// <summary>
        /// AuthToken property
        /// </summary>
        public string AuthToken { get; }


        /// <summary>
        /// BaseUrl property
        /// </summary>
        public Uri BaseUrl { get; }


        /// <summary>
        /// RetryPolicy object.
        /// </summary>
        public HttpRetryPolicy RetryPolicy { get; }


        /// <summary>
        /// UserAgent property
        /// </summary>
        public string UserAgent { get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="HttpClient" /> class.
        /// </summary>
        /// <param name="baseUrl">The API's base URL.</param>
        /// <param name="authToken">The auth token.</param>
        /// <param name="userAgent">The HTTP 'User-Agent' header.</param>
        /// <param name="retryPolicy">The RetryPolicy to apply for outgoing Http requests. If not set, this will be set to DefaultProgressive.</param>
        internal HttpClient(Uri baseUrl, string authToken, string userAgent, HttpRetryPolicy retryPolicy = null)
        {
            // The token is shown only as "***" or "(null)" so it never reaches the debug log.
            using (Log.DebugMethod($"baseUrl={baseUrl}, authToken={(authToken == null ? "(null)" : "***")}, userAgent={userAgent}, retryPolicy={retryPolicy}"))
            {
                // Check the params
                ParamInvalid(baseUrl, nameof(baseUrl));
                ParamNull(authToken, nameof(authToken));
                ParamNull(userAgent, nameof(userAgent));

                // Stored as given. Every request sends it as a Bearer Authorization header.
                this.AuthToken = authToken;
                this.BaseUrl = baseUrl;
                // NOTE   this.BaseUrl.AbsolutePath should end with '/', if there is a relative path,    this.BaseUrl.ToString().EndsWith("/")   should evaluate to TRUE, if not, 
                this.RetryPolicy = retryPolicy ?? HttpRetryPolicy.DefaultProgressive;
                this.UserAgent = userAgent;
            }
        }


        /// <summary>
        /// Request a DELETE operation.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="headers">The optional request headers as a key-value pairs:  "HeaderName", "value".</param>
        /// <param name="cancellationToken">The optional cancellation token to cancel operation.</param>
        /// <returns>Returns request's response.</returns>
        public Task<IHttpResponse> DeleteAsync(Uri endpoint, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            using (Log.DebugMethod($"endpoint={endpoint}, headers={headers}"))
            {
                // The task is returned without awaiting, so the debug scope closes before the
                // request finishes.
                return RequestAsync("DELETE", endpoint, headers, null, cancellationToken);
            }
        }


        /// <summary>
        /// Request a GET operation.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="headers">The optional request headers as a key-value pairs:  "HeaderName", "value".</param>
        /// <param name="cancellationToken">The optional cancellation token to cancel operation.</param>
        /// <returns>Returns request's response.</returns>
        public Task<IHttpResponse> GetAsync(Uri endpoint, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            using (Log.DebugMethod($"endpoint={endpoint}, headers={headers}"))
            {
                return RequestAsync("GET", endpoint, headers, null, cancellationToken);
            }
        }


        /// <summary>
        /// Request a POST operation.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="body">The request body.</param>
        /// <param name="headers">The optional request headers as a key-value pairs:  "HeaderName", "value".</param>
        /// <param name="cancellationToken">The optional cancellation token to cancel operation.</param>
        /// <returns>Returns request's response.</returns>
        public Task<IHttpResponse> PostAsync(Uri endpoint, string body, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            // Only the header count is logged here, not the header values.
            using (Log.DebugMethod($"endpoint={endpoint}, body={body}, headers={(headers == null ? "(null)" : $"[Count={headers.Count}]")}"))
            {
                return RequestAsync("POST", endpoint, headers, body, cancellationToken);
            }
        }


        /// <summary>
        /// Request a PUT operation.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="body">The request body.</param>
        /// <param name="headers">The optional request headers as a key-value pairs:  "HeaderName", "value".</param>
        /// <param name="cancellationToken">The optional cancellation token to cancel operation.</param>
        /// <returns>Returns request's response.</returns>
        public Task<IHttpResponse> PutAsync(Uri endpoint, string body, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            using (Log.DebugMethod($"endpoint={endpoint}, body={body}, headers={headers}"))
            {
                return RequestAsync("PUT", endpoint, headers, body, cancellationToken);
            }
        }


        /// <summary>
        /// Format this HttpClient object into a human readable string
        /// </summary>
        /// <returns>Returns formatted string</returns>
        public override string ToString()
        {
            return $"{{HttpClient: BaseUrl={BaseUrl}, AuthToken=***, UserAgent={UserAgent}, RetryPolicy={RetryPolicy}}}";
        }


        /// <summary>
        /// Return response content if status code reflects success.
        /// </summary>
        /// <param name="responseMessage">A HttpResponseMessage object reference</param>
        /// <returns>A task that returns a string</returns>
        private static async Task<string> GetContentOrThrowAsync(HttpResponseMessage responseMessage)
        {
            string rs = null;
            // With no content there is no status check at all, and null is returned even for an
            // error status.
            if (responseMessage.Content != null)
            {
                try
                {
                    // Got a response, verify status code to determine if it reflects success 
                    rs = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
                catch (ArgumentException aex) // BUG IN PCL   Accessing content fails with:  Value cannot be null.\r\nParameter name: encoding   -  if response is not encoded with a know charset, so we play dumb with it and read buffer
                {
                    Log.Error(aex);
                    // Falls back to the raw bytes for the log. Each byte becomes one char, so only
                    // single-byte text reads correctly.
                    var rsb = await responseMessage.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var s = string.Empty;
                    foreach (var b in rsb)
                        s += ((char)b).ToString();
                    Log.Error(s);
                    // Rethrows the original ArgumentException after logging, so callers never get
                    // a partly decoded body.
                    throw;
                }

                // The full response body is logged before any error parsing.
                Log.Data($"<- \"{rs}\"");

                // Try parse server error as JSON payload
                var m = ServerErrorJsonRegex.Match(rs);
                // The JSON error check runs before the status check, so a body such as
                // {"msg":"(taldevia:4) Access denied."} becomes a ServerErrorException with number
                // 4 and description "Access denied." even when the status code says success.
                if (m.Success)
                {
                    int errorNumber;
                    // Only numbers defined in ServerError are mapped. An undefined number, or one
                    // too big for int, falls through to the plain status check below.
                    if (int.TryParse(m.Groups["errorNum"].Value, out errorNumber) && Enum.IsDefined(typeof(ServerError), errorNumber)
                        )
                    {
                        ServerError errorCode = (ServerError)errorNumber;
                        var desc = m.Groups["description"].Value;
                        throw new ServerErrorException(errorCode, desc, new HttpRequestExceptionWithStatus(responseMessage.StatusCode, $"Response status code does not indicate success: {responseMessage.StatusCode} ({responseMessage.ReasonPhrase})"));
                    }
                }

                // Error bodies that don't match the JSON pattern still end here when the status is
                // not a success code, so they raise the status-only exception.
                if (!responseMessage.IsSuccessStatusCode)
                {
                    throw new HttpRequestExceptionWithStatus(responseMessage.StatusCode, $"Response status code does not indicate success: {responseMessage.StatusCode} ({responseMessage.ReasonPhrase})");
                }
            }
            return rs;
        }


        /// <summary>
        /// Compress string to byte[] (GZIP) and wrap it such it is ready to send over HTTP
        /// </summary>
        /// <param name="body">A string to compress and pack</param>
        /// <returns>A compressed and packed HttpContent object</returns>
        private static ByteArrayContent GZipCompressToByteArrayContent(string body)
        {
            ByteArrayContent http_content = null;
            try
            {
                var memoryStream = new MemoryStream();
                // The gzip stream has to be disposed before ToArray so that its trailer is flushed
                // into the buffer. ToArray still works on the closed MemoryStream.
                using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Compress))
                {
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(body);
                    gzipStream.Write(buffer, 0, buffer.Length);
                }
                http_content = new ByteArrayContent(memoryStream.ToArray());
                // Tells the server that the body is gzip. The uncompressed fallback below leaves
                // this header out, so the two paths stay consistent.
                http_content.Headers.ContentEncoding.Add("gzip");
            }
            catch (Exception ex) // fallback, in case compression DLL is not available
            {
                // Only a DllNotFoundException wrapped as the inner exception triggers the plain
                // UTF-8 body. Any other compression failure is rethrown.
                if (ex.InnerException is System.DllNotFoundException)
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(body);
                        memoryStream.Write(buffer, 0, buffer.Length);
                        http_content = new ByteArrayContent(memoryStream.ToArray());
                    }
                }
                else
                    throw;
            }
            // Applies to both the compressed and the fallback content, so the server always sees
            // JSON.
            http_content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            return http_content;
        }


        /// <summary>
        /// Render HttpClient object given to perform AYSNC request from said client
        /// </summary>
        /// <param name="headers">An IEnumerable of KeyValuePair string,string with headers to add to request, maybe null if no custom headers are requested</param>
        /// <returns>A HttpClient object</returns>
        private System.Net.Http.HttpClient MakeRequestObj(IEnumerable<KeyValuePair<string, string>> headers)
        {
            // Build HTTP client adding default AUTHORIZATION and CLIENT_APP headers.
            System.Net.Http.HttpClient hc = new System.Net.Http.HttpClient();
            hc.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            hc.DefaultRequestHeaders.Add("Authorization", $"Bearer {AuthToken}");
            // A zero TimeoutMsec keeps the System.Net.Http default timeout instead of setting
            // zero.
            if (RetryPolicy.TimeoutMsec != 0)
            {
                hc.Timeout = TimeSpan.FromMilliseconds(RetryPolicy.TimeoutMsec);
            }

            hc.DefaultRequestHeaders.Add("User-Agent", this.UserAgent);
            // Add optional custom headers provided on demand
            if (headers != null)
            {
                foreach (var h in headers)
                {
                    // For logging, see headers inspection in RequestAsync()
                    try
                    {
                        // An invalid custom header is logged and skipped rather than failing the
                        // request. The request goes out without it.
                        hc.DefaultRequestHeaders.Add(h.Key, h.Value);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Unable to add request header: '{0}: {1}'", h.Key, h.Value);
                        Log.Error(ex);
                        if (Debugger.IsAttached)
                        {
                            // Breaks only under a debugger and has no effect in normal runs.
                            Debugger.Break();
                        }
                    }
                }
            }

            return hc;
        }


        /// <summary>
        /// Generic request.
        /// </summary>
        /// <param name="method">The method ("GET", "POST", "PUT", "DELETE").</param>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="body">The request body.</param>
        /// <param name="headers">The headers.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Returns request's response.</returns>
        /// <exception cref="NotSupportedException">Thrown when request's method is not supported</exception>
        private async Task<IHttpResponse> RequestAsync(string method, Uri endpoint, IDictionary<string, string> headers, string body, CancellationToken cancellationToken)
        {
            // Each request builds and disposes its own client, so default headers from one call
            // never leak into another.
            using (var hc = MakeRequestObj(headers))
            {
                HttpResponseMessage rm;

                // Update endpoint with BaseURL+Endpoint, if endpoint needs to be updated
                if (!string.IsNullOrEmpty(BaseUrl.AbsolutePath) && BaseUrl.AbsolutePath != "/")
                    endpoint = new Uri(BaseUrl.AbsolutePath.TrimEnd('/') + endpoint.OriginalString, UriKind.Relative);

                    Uri fullEndpoint = new Uri(BaseUrl, endpoint);

                // Log outgoing request  (START)
                var s = $" -->HTTP {method}: {fullEndpoint}";
                // The Authorization value is masked in the traffic log. Other default headers are
                // logged as they are.
                s = hc.DefaultRequestHeaders.Aggregate(s, (current, h) => current + " {" + h.Key + "=" + (string.Equals(h.Key, "Authorization", StringComparison.OrdinalIgnoreCase) ? "***" : string.Join(",", h.Value)) + "}");
                if (headers != null && headers.Count > 0)
                    s = headers.Aggregate(s, (current, h) => current + " {" + h.Key + "=" + h.Value + "}");
                Log.Data(s);
                if (BaseUrl.IsFile)
                {
                    var headerText = string.Empty;
                    // The file target gets the header text, including the values, written together
                    // with the body.
                    headerText = hc.DefaultRequestHeaders.Aggregate(headerText, (current, h) => current + " {" + h.Key + "=" + string.Join(",", h.Value) + "}");
                    if (headers != null && headers.Count > 0)
                        headerText = headers.Aggregate(headerText, (current, h) => current + " {" + h.Key + "=" + h.Value + "}");

                    FilePayloadWriter.WriteToFile(BaseUrl, headerText, body);
                    // The file path has no real server. A fixed 201 reply with a small JSON body
                    // lets it pass GetContentOrThrowAsync as a success.
                    rm = new HttpResponseMessage(HttpStatusCode.Created);
                    rm.Content = new StringContent("{\"Response\":\"OK\"}");
                }
                else
                {
                    Stopwatch sw = Stopwatch.StartNew();
                    // Launch actual request
                    switch (method.ToUpperInvariant())
                    {
                        case "GET":
                            // GET and DELETE send no body, even if one is passed in.
                            rm = await hc.GetAsync(fullEndpoint, cancellationToken).ConfigureAwait(false);
                            break;

                        case "POST":
                            // POST and PUT bodies are always sent through the gzip helper.
                            rm = await hc.PostAsync(fullEndpoint, GZipCompressToByteArrayContent(body), cancellationToken).ConfigureAwait(false);
                            break;

                        case "PUT":
                            rm = await hc.PutAsync(fullEndpoint, GZipCompressToByteArrayContent(body), cancellationToken).ConfigureAwait(false);
                            break;

                        case "DELETE":
                            rm = await hc.DeleteAsync(fullEndpoint, cancellationToken).ConfigureAwait(false);
                            break;

                        default:
                            // Any method other than the four above fails here, before anything is
                            // sent.
                            throw new NotSupportedException($"Method '{method}' is not supported.");
                    }
                    sw.Stop();
                    // The elapsed time covers only the send and the response wait, not reading the
                    // content.
                    Log.Data($" <--HTTP RESULT={rm.StatusCode} ({(int)rm.StatusCode:D}) {sw.ElapsedMilliseconds:D} ms");
                }

                // Return result, raw string
                string rs = await GetContentOrThrowAsync(rm).ConfigureAwait(false);
                // The status code is returned together with the raw body. Error statuses have
                // already thrown by this point unless the content was null.
                return new HttpResponse(rm.StatusCode, rs);
            }
        }
    }
}
