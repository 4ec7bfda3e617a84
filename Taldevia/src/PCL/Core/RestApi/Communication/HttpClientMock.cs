/*
 * Answers REST calls from memory. GET and POST choose their reply by how many path segments the
 * endpoint has. Replies are serialized to JSON inside an HttpResponse. Posted message bodies are
 * stored under fresh GUIDs so a later GET of that id returns them. Delete and put always succeed
 * with an empty body.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Taldevia.PCL.Core.RestApi.Exceptions;
using Taldevia.PCL.Core.RestApi.JsonModels;
using Taldevia.PCL.Core.RestApi.TransientFaultHandling;

namespace Taldevia.PCL.Core.RestApi.Communication
{
    /// <summary>
    /// Http client that answers in memory, without a network, for the mock base URL: it echoes the
    /// names it is given, hands out one id per posted message and finds those messages again.
    /// </summary>
    internal sealed class HttpClientMock : IHttpClient
    {
        /// <summary>
        /// Maps message id to body. It is shared across calls and threads, filled by PostAsync and
        /// read by GetAsync, and nothing removes entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _messages = new ConcurrentDictionary<string, string>();

        internal HttpClientMock(Uri baseUrl, string authToken, string userAgent, HttpRetryPolicy retryPolicy)
        {
            BaseUrl = baseUrl;
            AuthToken = authToken;
            UserAgent = userAgent;
            RetryPolicy = retryPolicy;
        }

        public string AuthToken { get; }

        public Uri BaseUrl { get; }

        public HttpRetryPolicy RetryPolicy { get; }

        public string UserAgent { get; }

        public Task<IHttpResponse> DeleteAsync(Uri endpoint, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            return Respond(HttpStatusCode.OK, null);
        }

        public Task<IHttpResponse> GetAsync(Uri endpoint, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            // For example, "projects/p1/queues/q1" gives four segments: projects, p1, queues and
            // q1.
            var path = Segments(endpoint);
            if (path.Length == 2 && path[0] == "service")
                return Respond(HttpStatusCode.OK, new BindResponse { Client = UserAgent, Url = BaseUrl.ToString(),
                    Epoch = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() });
            // List endpoints of one or three segments reply with an empty JSON array "[]".
            if (path.Length == 1 || path.Length == 3)
                return Respond(HttpStatusCode.OK, new object[0]);
            // The project id comes from the second segment and the queue name from the fourth.
            if (path.Length == 4)
                return Respond(HttpStatusCode.OK, new QueueResponse { ProjectId = path[1], QueueName = path[3] });
            // Any other count, including two segments not starting with "service", looks up the
            // last segment as a message id. An unknown id yields a faulted task rather than an
            // error response. An empty path makes Last throw before any task exists.
            string body;
            if (!_messages.TryGetValue(path.Last(), out body))
                return Task.FromException<IHttpResponse>(new ServerErrorException(ServerError.MessageIdInvalid));
            return Respond(HttpStatusCode.OK, new GetMessageByIdResponse { Id = path.Last(), Body = body });
        }

        public Task<IHttpResponse> PostAsync(Uri endpoint, string body, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            var path = Segments(endpoint);
            // A single segment creates a project with a new GUID id and the name read from the
            // request body.
            if (path.Length == 1)
                return Respond(HttpStatusCode.Created, new ProjectResponse { ProjectId = Guid.NewGuid().ToString(),
                    ProjectName = JsonConvert.DeserializeObject<CreateProjectRequest>(body).ProjectName });
            // With three segments a queue is created; its unique name joins project id and queue
            // name with an underscore, so "p1" and "orders" give "p1_orders".
            if (path.Length == 3)
            {
                var name = JsonConvert.DeserializeObject<CreateQueueRequest>(body).QueueName;
                return Respond(HttpStatusCode.Created, new QueueResponse { ProjectId = path[1], QueueName = name,
                    QueueId = Guid.NewGuid().ToString(), UniqueName = path[1] + "_" + name });
            }
            // Any other path is a message post: each body gets its own GUID, and the ids come back
            // in the same order as the bodies.
            var ids = new List<string>();
            foreach (var message in JsonConvert.DeserializeObject<MessageBodies>(body).Bodies)
            {
                ids.Add(Guid.NewGuid().ToString());
                _messages[ids.Last()] = message.Body;
            }
            return Respond(HttpStatusCode.Created, new PostMessagesResponse { Ids = ids.ToArray() });
        }

        public Task<IHttpResponse> PutAsync(Uri endpoint, string body, IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            return Respond(HttpStatusCode.OK, null);
        }

        private static string[] Segments(Uri endpoint)
        {
            // Empty entries are dropped, so leading, trailing or doubled slashes add no segment.
            // Each segment is unescaped, turning "my%20queue" into "my queue".
            return endpoint.OriginalString.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
        }

        private static Task<IHttpResponse> Respond(HttpStatusCode statusCode, object reply)
        {
            // A null reply gives an empty body rather than the JSON text "null".
            return Task.FromResult<IHttpResponse>(new HttpResponse(statusCode, reply == null ? string.Empty : JsonConvert.SerializeObject(reply)));
        }
    }
}
