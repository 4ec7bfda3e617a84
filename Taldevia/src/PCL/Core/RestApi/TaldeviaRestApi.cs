/*
 * Wraps the queue server's REST endpoints in awaitable methods. Each method builds a relative URL,
 * sends it through one HTTP client under that client's retry policy, turns server error codes into
 * specific exceptions, and deserializes the JSON reply. The constructor picks a mock client when
 * the base URL equals MockBaseUrl and a real one otherwise. Every public property reads through to
 * that single client. Token errors always become AccessDeniedException, some not-found codes
 * become null or false, and any other server error is rethrown unchanged. Posting also encodes
 * each message into a tagged body, moves each Message to Sending and then Sent or Failed, and
 * raises StatusChanged after each change.
 */
using Newtonsoft.Json;
using Taldevia.PCL.Common;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.RestApi.Communication;
using Taldevia.PCL.Core.RestApi.Exceptions;
using Taldevia.PCL.Core.RestApi.JsonModels;
using Taldevia.PCL.Core.RestApi.Media;
using Taldevia.PCL.Core.RestApi.TransientFaultHandling;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Resources = Taldevia.PCL.Properties.Resources;

namespace Taldevia.PCL.Core.RestApi
{
    /// <summary>
    /// Provides interaction with TaldeVia via REST API.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <see cref="TaldeviaRestApi"/> class represents part of Public Domain Services Message Queue client-side libray that
    /// communicates with underlying TaldeVia using Representational state transfer (REST) api. Each method represents one
    /// taldevia api method. When the app won't use TaldeVia anymore, be sure to dispose <see cref="TaldeviaRestApi"/> object,
    /// handy way is to wrap it in a using block which disposes the object even if an exception occurs.
    /// </para>
    /// <para>
    /// Number of methods in this class are awaitable. These are those that possibly communicate with TaldeVia synchronously
    /// thus causing app to wait (block) for response. Awaiting such methods lets the app continue doing its job e.g.
    /// update UI while internally waiting for response from TaldeVia.
    /// </para>
    /// </remarks>
    internal sealed class TaldeviaRestApi : ITaldeviaRestApi
    {
        /// <summary>
        /// One static logger is shared by every instance; each public method runs its body inside a
        /// DebugMethod scope on it, carrying that method's arguments.
        /// </summary>
        private static readonly LogHelper Log = new LogHelper(typeof(TaldeviaRestApi).FullName);

        /// <summary>
        /// URL that can be provided to <see cref="TaldeviaRestApi"/> constructor to turn on mock behavior i.e. causes a
        /// mock HTTP client with a fixed retry strategy to be used instead of contacting taldevia server.
        /// </summary>
        public static readonly Uri MockBaseUrl = new Uri("http://unit-test.mock.example/", UriKind.Absolute);

        /// <summary>
        /// Auth token that's currently being used in <see cref="TaldeviaRestApi"/> objects.
        /// </summary>
        public string AuthToken
        {
            // Read from the HTTP client rather than stored here, so it always reports the token
            // the client was built with.
            get { return _httpClient.AuthToken; }
        }

        /// <summary>
        /// Taldevia server URL
        /// </summary>
        public Uri BaseUrl
        {
            // Read from the HTTP client, so it is the same base URL that the relative endpoints
            // below are sent against.
            get { return _httpClient.BaseUrl; }
        }

        /// <summary>
        /// The <see cref="HttpRetryPolicy"/> instance.
        /// </summary>
        public HttpRetryPolicy RetryPolicy
        {
            // Every request method runs through this same policy object, so handlers attached to
            // its Retrying event see retries from any call on this instance while they stay
            // attached.
            get { return _httpClient.RetryPolicy; }
        }

        /// <summary>
        /// User-agent string to identify the caller.
        /// </summary>
        public string UserAgent
        {
            // Returns the final string built in the constructor, which contains the BrareVel
            // product token.
            get { return _httpClient.UserAgent; }
        }

        /// <summary>
        /// Occurs when status of posted messages changes.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        internal const string InvalidAuthToken = "0000000000000000000000000000000000000000000000";
        /// <summary>
        /// Fallback text used in three places: as the library version when the file version can't
        /// be read, as a message's failure reason when a post fails without a server error code,
        /// and as the id given to messages sent to a file base URL.
        /// </summary>
        private const string Unknown = "unknown";
        /// <summary>
        /// Created once in the constructor and never replaced; all requests and all public
        /// properties go through it.
        /// </summary>
        private readonly IHttpClient _httpClient;
        /// <summary>
        /// Set by Dispose so that a second call returns at once.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaldeviaRestApi"/> class
        /// </summary>
        /// <param name="baseUrl">Taldevia server web base URL.</param>
        /// <param name="authToken">Authorization token used to bind instance to ACL on server.</param>
        /// <param name="userAgent">
        /// A user-agent.
        /// If null is provided, "BrareVel/&lt;taldevia pcl aseembly version&gt;"  will be used.
        /// Provided user-agents are adapted to include BrareVel if it's missing.
        /// </param>
        /// <param name="retryPolicy">
        /// Retry policy. If null is provided, default policy will be used. For more detrails see
        /// <see cref="HttpRetryPolicy"/>.
        /// </param>
        public TaldeviaRestApi(Uri baseUrl, string authToken, UserAgent userAgent = null,
            HttpRetryPolicy retryPolicy = null)
        {
            // The auth token is logged only as **** when present (or as null), so its value never
            // reaches the debug log; the other arguments are logged as given.
            using (Log.DebugMethod(string.Format("baseUrl={0}, authToken={1}, userAgent={2}, retryPolicy={3}", baseUrl,
                authToken != null ? "****" : null, userAgent, retryPolicy)))
            {
                // GetAssemblyFileVersion returns null when the version attribute can't be read,
                // and the user agent then carries "unknown" as its version.
                var assemblyFileVersion = GetAssemblyFileVersion() ?? Unknown;

                // Ensures the BrareVel token is present. A null agent is replaced by BrareVel with
                // the library version. A caller's agent gets the token added only if its string
                // form doesn't already contain "BrareVel", a plain substring check.
                if (userAgent == null)
                    userAgent = new UserAgent("BrareVel", assemblyFileVersion);
                else if (!userAgent.ToString().Contains("BrareVel"))
                    userAgent.Add("BrareVel", assemblyFileVersion);

                // Uses Uri equality against the static mock address; any other URL, including
                // null, takes the real-client branch, where retryPolicy is passed on as given,
                // null included.
                if (MockBaseUrl.Equals(baseUrl))
                {
                    // Fixed/simple retry strategy for mock so that unit tests are consistent.
                    _httpClient = new HttpClientMock(baseUrl, authToken, userAgent.ToString(),
                        new HttpRetryPolicy(new HttpTransientErrorClassifier(), new FixedIntervalStrategy(1,
                            TimeSpan.FromMilliseconds(100))));
                }
                else
                    _httpClient = new HttpClient(baseUrl, authToken, userAgent.ToString(), retryPolicy);
            }
        }

        /// <summary>
        /// Performs app-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Only records the disposed state; the flag check makes a repeated call return early.
            using (Log.DebugMethod())
            {
                if (_isDisposed)
                    return;
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Binds the app instance to authorization token (ACL).
        /// </summary>
        /// <returns>Task that returns response on success.</returns>
        /// <exception cref="AccessDeniedException">
        /// <para>Thrown when auth token is empty or invalid.</para>
        /// </exception>
        /// <exception cref="ServerErrorException">
        /// <para>Thrown when server error occurred.</para>
        /// </exception>
        /// <exception cref="WebException">
        /// <para>Thrown when network error occurred.</para>
        /// </exception>
        public async Task<BindResponse> BindAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Sends GET /service/bind with no body and returns the server's BindResponse. No local
            // token check is made, so an empty or invalid token is detected only through the
            // server's error code.
            using (Log.DebugMethod())
            {
                string json;
                try
                {
                    var endpoint = new Uri("/service/bind", UriKind.Relative);
                    // The cancellation token goes both to the request and to ExecuteAsync, so
                    // cancellation reaches the single request as well as the retry loop around it.
                    var httpResponse = await
                        RetryPolicy.ExecuteAsync(() => _httpClient.GetAsync(endpoint, cancellationToken: cancellationToken),
                            cancellationToken);
                    // ResponseData is the raw reply text, kept as a string so deserialization can
                    // happen after the error mapping.
                    json = httpResponse.ResponseData;
                }
                catch (ServerErrorException ex)
                {
                    // The three token-related codes become AccessDeniedException, with the server
                    // exception kept as inner. Any other code is rethrown with throw; so its
                    // original stack is kept. Exceptions that are not ServerErrorException, such
                    // as network or cancellation errors, never enter this block.
                    switch (ex.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, ex);

                        default:
                            throw;
                    }
                }

                // Deserialization sits outside the try, so malformed JSON surfaces as a Json.NET
                // exception rather than a mapped server error.
                return JsonConvert.DeserializeObject<BindResponse>(json);
            }
        }

        /// <summary>
        /// Creates a new project.
        /// </summary>
        /// <param name="projectName">The project name.</param>
        /// <returns>Task that returns new project instance on success.</returns>
        /// <exception cref="AccessDeniedException">
        /// <para>Thrown when auth token is empty or invalid.</para>
        /// </exception>
        /// <exception cref="InvalidNameException">
        /// <para>Thrown when project name is empty string, contains invalid characters or too long.</para>
        /// </exception>
        /// <exception cref="ObjectExistsException">
        /// <para>Thrown when project with given name already exists.</para>
        /// </exception>
        /// <exception cref="ServerErrorException">
        /// <para>Thrown when server error occurred.</para>
        /// </exception>
        /// <exception cref="WebException">
        /// <para>Thrown when network error occurred.</para>
        /// </exception>
        public async Task<ProjectResponse> CreateProjectAsync(string projectName,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Posts a JSON CreateProjectRequest to /projects and returns the created project as
            // deserialized from the reply.
            using (Log.DebugMethod("projectName=" + projectName))
            {
                string json;
                try
                {
                    // The name is only checked for null here; emptiness, length and characters are
                    // judged by the server, and its NameInvalid code is mapped below.
                    ThrowIf.ParamNull(projectName, nameof(projectName));

                    var endpoint = new Uri("/projects", UriKind.Relative);
                    var createProjectRequest =
                        JsonConvert.SerializeObject(new CreateProjectRequest {ProjectName = projectName});

                    // Local handler that writes each retry attempt of the shared policy to the
                    // debug log.
                    EventHandler<RetryingEventArgs> retryingEventHandler = (sender, args) =>
                        {
                            Log.Debug("Retrying: sender={0}, args={1}", sender, args);
                        };

                    // Attached just before the request and removed once the awaited call ends,
                    // failed or not, so this logging is active only while this request runs.
                    this.RetryPolicy.Retrying += retryingEventHandler;
                    IHttpResponse httpResponse;
                    try
                    {
                        httpResponse = await
                            this.RetryPolicy.ExecuteAsync(() => _httpClient.PostAsync(endpoint, createProjectRequest, cancellationToken: cancellationToken),
                                cancellationToken);
                    }
                    finally
                    {
                        this.RetryPolicy.Retrying -= retryingEventHandler;
                    }

                    json = httpResponse.ResponseData;
                }
                catch (ServerErrorException ex)
                {
                    switch (ex.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, ex);

                        case ServerError.NameInvalid:
                            // The refused name is formatted into the message so the caller sees
                            // which project name the server rejected.
                            throw new InvalidNameException(string.Format(Resources.ProjectNameArg1IsEmptyTooLongOrInvalid, projectName), ex);

                        case ServerError.ObjectAlreadyExists:
                            // A duplicate name becomes ObjectExistsException naming the project,
                            // rather than a generic server error.
                            throw new ObjectExistsException(string.Format(Resources.ProjectArg1AlreadyExists, projectName), ex);

                        default:
                            throw;
                    }
                }

                return JsonConvert.DeserializeObject<ProjectResponse>(json);
            }
        }

        /// <summary>
        /// Creates a new queue with given name under given project.
        /// </summary>
        /// <param name="projectId">Project identifier.</param>
        /// <param name="queueName">The queue name.</param>
        /// <returns>Task that returns new queue instance on success.</returns>
        /// <exception cref="AccessDeniedException">
        /// <para>Thrown when auth token is empty or invalid.</para>
        /// </exception>
        /// <exception cref="InvalidNameException">
        /// <para>Thrown when queue name is empty string, contains invalid characters or too long.</para>
        /// </exception>
        /// <exception cref="ObjectExistsException">
        /// <para>Thrown when queue with given name already exists.</para>
        /// </exception>
        /// <exception cref="ProjectNotFoundException">
        /// <para>Thrown when project with given id doesn't exist.</para>
        /// </exception>
        /// <exception cref="ServerErrorException">
        /// <para>Thrown when server error occurred.</para>
        /// </exception>
        /// <exception cref="WebException">
        /// <para>Thrown when network error occurred.</para>
        /// </exception>
        public async Task<QueueResponse> CreateQueueAsync(string projectId, string queueName,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Posts a CreateQueueRequest to /projects/{id}/queues and returns the new queue,
            // checking the project id locally before sending.
            using (Log.DebugMethod("projectId=" + projectId + ", queueName=" + queueName))
            {
                string json;
                try
                {
                    ThrowIf.ParamNull(projectId, nameof(projectId));
                    ThrowIf.ParamNull(queueName, nameof(queueName));

                    // An empty or whitespace id is rejected before any request, since it would
                    // produce a path such as /projects//queues; it is reported as
                    // ProjectNotFoundException, not as an argument error.
                    if (string.IsNullOrWhiteSpace(projectId))
                        throw new ProjectNotFoundException(projectId, Resources.ProjectIdEmptyOrWhiteSpace);

                    // EscapeDataString escapes characters such as spaces, '/', '?' and '#' in the
                    // id before the id is placed into the path.
                    var endpoint = new Uri("/projects/" + Uri.EscapeDataString(projectId) + "/queues",
                        UriKind.Relative);
                    // The body is the serialized CreateQueueRequest carrying only the queue name.
                    var createQueueRequest =
                        JsonConvert.SerializeObject(new CreateQueueRequest {QueueName = queueName});
                    var httpResponse = await
                        RetryPolicy.ExecuteAsync(
                            () => _httpClient.PostAsync(endpoint, createQueueRequest, cancellationToken: cancellationToken),
                            cancellationToken);
                    json = httpResponse.ResponseData;
                }
                catch (ServerErrorException ex)
                {
                    switch (ex.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, ex);

                        case ServerError.NameInvalid:
                            // The server's verdict on the queue name is reported with the rejected
                            // name in the message.
                            throw new InvalidNameException(
                                string.Format(Resources.QueueNameRejectedByServer, queueName, BaseUrl), ex);

                        case ServerError.ObjectAlreadyExists:
                            throw new ObjectExistsException(
                                string.Format(Resources.QueueNamedArg1AlreadyExists, queueName),
                                ex);

                        case ServerError.ProjectIdNotFound:
                            // A project unknown to the server maps to ProjectNotFoundException
                            // carrying the id, so callers can tell it apart from a bad queue name.
                            throw new ProjectNotFoundException(projectId,
                                string.Format(Resources.NoProjectWithIdArg1Found, projectId), ex);

                        default:
                            throw;
                    }
                }

                return JsonConvert.DeserializeObject<QueueResponse>(json);
            }
        }

        /// <summary>
        /// Deletes project identified by its id.
        /// </summary>
        /// <param name="projectId">The project id.</param>
        /// <returns>Bool value indicating whether project was deleted or not (was not found).</returns>
        /// <exception cref="AccessDeniedException">
        /// <para>Thrown when auth token is empty or invalid.</para>
        /// </exception>
        /// <exception cref="ServerErrorException">
        /// <para>Thrown when server error occurred.</para>
        /// </exception>
        /// <exception cref="WebException">
        /// <para>Thrown when network error occurred.</para>
        /// </exception>
        public async Task<bool> DeleteProjectAsync(string projectId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Sends DELETE /projects/{id} and reports true when the call completes without a
            // server error; the reply body is never read.
            using (Log.DebugMethod("projectId=" + projectId))
            {
                try
                {
                    ThrowIf.ParamNull(projectId, nameof(projectId));

                    // A blank id throws ProjectNotFoundException instead of returning false, so
                    // false comes only from the server's ProjectIdNotFound code.
                    if (string.IsNullOrWhiteSpace(projectId))
                        throw new ProjectNotFoundException(projectId, Resources.ProjectIdEmptyOrWhiteSpace);

                    var endpoint = new Uri("/projects/" + Uri.EscapeDataString(projectId), UriKind.Relative);

                    await RetryPolicy.ExecuteAsync(() => _httpClient.DeleteAsync(endpoint, cancellationToken: cancellationToken), cancellationToken);
                }
                catch (ServerErrorException ex)
                {
                    switch (ex.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, ex);

                        case ServerError.ProjectIdNotFound:
                            // Deleting a project the server doesn't know is treated as having
                            // nothing to delete and reported as false, not as an exception.
                            return false;

                        default:
                            throw;
                    }
                }

                // Reached only when the retried DELETE finished without throwing.
                return true;
            }
        }

        /// <summary>
        /// Deletes queue with given name under given project.
        /// </summary>
        /// <param name="projectId">Project identifier.</param>
        /// <param name="queueName">The queue name.</param>
        /// <returns>Bool value indicating whether queue was deleted or not (was not found).</returns>
        /// <exception cref="AccessDeniedException">
        /// <para>Thrown when auth token is empty or invalid.</para>
        /// </exception>
        /// <exception cref="ProjectNotFoundException">
        /// <para>Thrown when project with given id doesn't exist.</para>
        /// </exception>
        /// <exception cref="ServerErrorException">
        /// <para>Thrown when server error occurred.</para>
        /// </exception>
        /// <exception cref="WebException">
        /// <para>Thrown when network error occurred.</para>
        /// </exception>
        public async Task<bool> DeleteQueueAsync(string projectId, string queueName,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Sends DELETE /projects/{id}/queues/{name}. True means the call completed; false
            // means the server reported the queue name as not found.
            using (Log.DebugMethod("projectId=" + projectId + ", queueName=" + queueName))
            {
                try
                {
                    ThrowIf.ParamNull(projectId, nameof(projectId));
                    ThrowIf.ParamNull(queueName, nameof(queueName));

                    // Both a blank project id and a blank queue name throw QueueNotFoundException,
                    // each with its own resource message, and no request is sent.
                    if (string.IsNullOrWhiteSpace(projectId))
                        throw new QueueNotFoundException(projectId, queueName, Resources.ProjectIdEmptyOrWhiteSpace);

                    if (string.IsNullOrWhiteSpace(queueName))
                        throw new QueueNotFoundException(projectId, queueName, Resources.QueueNameEmptyOrWhiteSpace);

                    var endpoint = new Uri("/projects/" + Uri.EscapeDataString(projectId) + "/queues/"
                        + Uri.EscapeDataString(queueName), UriKind.Relative);

                    await RetryPolicy.ExecuteAsync(() => _httpClient.DeleteAsync(endpoint, cancellationToken: cancellationToken), cancellationToken);
                }
                catch (ServerErrorException ex)
                {
                    switch (ex.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, ex);

                        case ServerError.ProjectIdNotFound:
                            throw new ProjectNotFoundException(projectId,
                                string.Format(Resources.NoProjectWithIdArg1Found, projectId), ex);

                        // Only QueueNameNotFound becomes false.
                        case ServerError.QueueNameNotFound:
                            return false;

                        default:
                            throw;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Gets message identified by its id.
        /// </summary>
        /// <param name="projectId">Project identifier.</param>
        /// <param name="queueName">The queue name.</param>
        /// <param name="messageId">The message id.</param>
        /// <returns>Task that returns message-in-queue instance on success.</returns>
        /// <exception cref="AccessDeniedException">
        /// <para>Thrown when auth token is empty or invalid.</para>
        /// </exception>
        /// <exception cref="ProjectNotFoundException">
        /// <para>Thrown when project with given id doesn't exist.</para>
        /// </exception>
        /// <exception cref="QueueNotFoundException">
        /// <para>Thrown when queue with given name doesn't exist.</para>
        /// </exception>
        /// <exception cref="ServerErrorException">
        /// <para>Thrown when server error occurred.</para>
        /// </exception>
        /// <exception cref="WebException">
        /// <para>Thrown when network error occurred.</para>
        /// </exception>
        public async Task<GetMessageByIdResponse> GetMessageByIdAsync(string projectId, string queueName, string messageId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Fetches one message by GET on its full path. It returns the message, or null when
            // the message can't be found; a missing project or queue still throws.
            using (Log.DebugMethod("projectId=" + projectId + ", queueName=" + queueName + ", messageId=" + messageId))
            {
                string json;

                try
                {
                    ThrowIf.ParamNull(projectId, nameof(projectId));
                    ThrowIf.ParamNull(queueName, nameof(queueName));
                    ThrowIf.ParamNull(messageId, nameof(messageId));

                    if (string.IsNullOrWhiteSpace(projectId))
                        throw new ProjectNotFoundException(projectId, Resources.ProjectIdEmptyOrWhiteSpace);

                    if (string.IsNullOrWhiteSpace(queueName))
                        throw new QueueNotFoundException(projectId, queueName, Resources.QueueNameEmptyOrWhiteSpace);

                    // A blank message id can't match a message, so null is returned without a
                    // request, the same result as the server's MessageIdInvalid below.
                    if (string.IsNullOrWhiteSpace(messageId))
                        return null;

                    // Each path part is escaped separately; for example, project p1, queue q1 and
                    // message m1 give /projects/p1/queues/q1/messages/m1.
                    var endpoint = new Uri("/projects/" + Uri.EscapeDataString(projectId) + "/queues/" +
                                           Uri.EscapeDataString(queueName) + "/messages/" +
                                           Uri.EscapeDataString(messageId), UriKind.Relative);
                    var httpResponse = await
                        RetryPolicy.ExecuteAsync(() => _httpClient.GetAsync(endpoint, cancellationToken: cancellationToken),
                            cancellationToken);
                    json = httpResponse.ResponseData;
                }
                catch (ServerErrorException ex)
                {
                    switch (ex.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, ex);

                        case ServerError.MessageIdInvalid:
                            // MessageIdInvalid is treated as not found and mapped to null rather
                            // than to an exception.
                            return null;

                        case ServerError.ProjectIdNotFound:
                            throw new ProjectNotFoundException(projectId,
                                string.Format(Resources.NoProjectWithIdArg1Found, projectId), ex);

                        case ServerError.QueueNameNotFound:
                            throw new QueueNotFoundException(projectId, queueName,
                                string.Format(Resources.NoQueueWithNameArg1Found, queueName), ex);

                        default:
                            throw;
                    }
                }

                return JsonConvert.DeserializeObject<GetMessageByIdResponse>(json);
            }
        }

        /// <summary>
        /// Gets projects.
        /// </summary>
        /// <returns>Task that returns array of all project descriptors under current auth token.</returns>
        /// <exception cref="AccessDeniedException">
        /// <para>Thrown when auth token is empty or invalid.</para>
        /// </exception>
        /// <exception cref="ServerErrorException">
        /// <para>Thrown when server error occurred.</para>
        /// </exception>
        /// <exception cref="WebException">
        /// <para>Thrown when network error occurred.</para>
        /// </exception>
        public async Task<ProjectResponse[]> GetProjectsAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Lists all projects visible to the current token by GET /projects and deserializes
            // the reply as an array.
            using (Log.DebugMethod())
            {
                string json;
                try
                {
                    var endpoint = new Uri("/projects", UriKind.Relative);
                    var httpResponse = await
                        RetryPolicy.ExecuteAsync(() => _httpClient.GetAsync(endpoint, cancellationToken: cancellationToken),
                            cancellationToken);
                    json = httpResponse.ResponseData;
                }
                catch (ServerErrorException ex)
                {
                    switch (ex.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, ex);

                        default:
                            throw;
                    }
                }

                // The whole reply is read as a JSON array of project descriptors.
                return JsonConvert.DeserializeObject<ProjectResponse[]>(json);
            }
        }

        /// <summary>
        /// Gets queue identified by its name and parent project id..
        /// </summary>
        /// <param name="projectId">Project identifier.</param>
        /// <param name="queueName">The queue name.</param>
        /// <returns>
        /// Returns queue instance on success or null if queue with given name doesn't exist under given project.
        /// </returns>
        /// <exception cref="AccessDeniedException">
        /// <para>Thrown when auth token is empty or invalid.</para>
        /// </exception>
        /// <exception cref="ProjectNotFoundException">
        /// <para>Thrown when project with given id doesn't exist.</para>
        /// </exception>
        /// <exception cref="ServerErrorException">
        /// <para>Thrown when server error occurred.</para>
        /// </exception>
        /// <exception cref="WebException">
        /// <para>Thrown when network error occurred.</para>
        /// </exception>
        public async Task<QueueResponse> GetQueueInfoAsync(string projectId, string queueName,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Returns one queue's descriptor, or null when the name is blank or the server reports
            // the queue missing; an unknown or blank project id throws instead.
            using (Log.DebugMethod("projectId=" + projectId + ", queueName=" + queueName))
            {
                string json;

                try
                {
                    ThrowIf.ParamNull(projectId, nameof(projectId));
                    ThrowIf.ParamNull(queueName, nameof(queueName));

                    if (string.IsNullOrWhiteSpace(projectId))
                        throw new ProjectNotFoundException(projectId, Resources.ProjectIdIsEmptyOrWhiteSpace);

                    // A blank queue name is answered with null locally, matching the
                    // QueueNameNotFound result below.
                    if (string.IsNullOrWhiteSpace(queueName))
                        return null;

                    var endpoint = new Uri("/projects/" + Uri.EscapeDataString(projectId) + "/queues/" +
                                           Uri.EscapeDataString(queueName), UriKind.Relative);
                    var httpResponse = await
                        RetryPolicy.ExecuteAsync(() => _httpClient.GetAsync(endpoint, cancellationToken: cancellationToken),
                            cancellationToken);
                    json = httpResponse.ResponseData;
                }
                catch (ServerErrorException ex)
                {
                    switch (ex.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, ex);

                        case ServerError.ProjectIdNotFound:
                            throw new ProjectNotFoundException(projectId,
                                string.Format(Resources.NoProjectWithIdArg1Found, projectId), ex);

                        case ServerError.QueueNameNotFound:
                            // A missing queue is an expected answer here, so it becomes null
                            // rather than an exception.
                            return null;

                        default:
                            throw;
                    }
                }

                return JsonConvert.DeserializeObject<QueueResponse>(json);
            }
        }

        /// <summary>
        /// Gets queues.
        /// </summary>
        /// <param name="projectId">Project identifier.</param>
        /// <returns>Task that returns array of all queue descriptors inside given project.</returns>
        /// <exception cref="AccessDeniedException">
        /// <para>Thrown when auth token is empty or invalid.</para>
        /// </exception>
        /// <exception cref="ProjectNotFoundException">
        /// <para>Thrown when project with given id doesn't exist.</para>
        /// </exception>
        /// <exception cref="ServerErrorException">
        /// <para>Thrown when server error occurred.</para>
        /// </exception>
        /// <exception cref="WebException">
        /// <para>Thrown when network error occurred.</para>
        /// </exception>
        public async Task<QueueResponse[]> GetQueuesAsync(string projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Lists every queue under one project by GET /projects/{id}/queues; a blank id is
            // rejected before sending.
            using (Log.DebugMethod("projectId=" + projectId))
            {
                string json;

                try
                {
                    ThrowIf.ParamNull(projectId, nameof(projectId));

                    if (string.IsNullOrWhiteSpace(projectId))
                        throw new ProjectNotFoundException(projectId, Resources.ProjectIdIsEmptyOrWhiteSpace);

                    var endpoint = new Uri("/projects/" + Uri.EscapeDataString(projectId) + "/queues",
                        UriKind.Relative);
                    var httpResponse = await
                        RetryPolicy.ExecuteAsync(() => _httpClient.GetAsync(endpoint, cancellationToken: cancellationToken),
                            cancellationToken);
                    json = httpResponse.ResponseData;
                }
                catch (ServerErrorException ex)
                {
                    switch (ex.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, ex);

                        case ServerError.ProjectIdNotFound:
                            throw new ProjectNotFoundException(projectId,
                                string.Format(Resources.NoProjectWithIdArg1Found, projectId), ex);

                        default:
                            throw;
                    }
                }

                // The reply is read as a JSON array of queue descriptors for this project.
                return JsonConvert.DeserializeObject<QueueResponse[]>(json);
            }
        }

        /// <summary>
        /// Posts given strings (messages) using HTTP POST method.
        /// </summary>
        /// <param name="projectId">Project identifier.</param>
        /// <param name="queueName">The queue name.</param>
        /// <param name="messages">The messages to submit to TaldeVia.</param>
        /// <param name="headers">The headers, optional.</param>
        /// <param name="messageFormat">Format of the message.</param>
        /// <param name="encodingScheme">The <see cref="EncodingScheme"/> applies only to strings formatted as
        /// <see cref="MessageFormat.XmlUtf8"/> or <see cref="MessageFormat.PlainUtf8"/>.</param>
        /// <returns>
        /// Task that returns array of message-in-queue ids associated strings on success.
        /// </returns>
        /// <exception cref="AccessDeniedException">
        /// <para>Thrown when auth token is empty or invalid.</para>
        /// </exception>
        /// <exception cref="ProjectNotFoundException">
        /// <para>Thrown when project with given id doesn't exist.</para>
        /// </exception>
        /// <exception cref="QueueNotFoundException">
        /// <para>Thrown when queue with given name doesn't exist.</para>
        /// </exception>
        /// <exception cref="ServerErrorException">
        /// <para>Thrown when error occurred during communication with PD SMQ.</para>
        /// </exception>
        /// <exception cref="WebException">
        /// <para>Thrown when network error occurred.</para>
        /// </exception>
        public Task<PostMessagesResponse> PostMessagesAsync(string projectId, string queueName,
            IList<string> messages, IDictionary<string, string> headers = null, MessageFormat messageFormat = MessageFormat.Plain,
            EncodingScheme encodingScheme = EncodingScheme.Base64, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Wraps each string in a Message and forwards to the Message overload, so both
            // overloads share validation, encoding and status reporting.
            IList<Message> msgs;
            try
            {
                // ToList forces the lazy Select inside the try, so an ArgumentNullException thrown
                // while building any Message is caught here. A null list stays null and is
                // rejected by the other overload's null check.
                msgs = messages?.Select(message => new Message(message)).ToList();
            }
            catch (ArgumentNullException)
            {
                // The failure is reported against the messages parameter as a whole, since the
                // offending element isn't identified.
                throw new ArgumentException(Resources.OneOrMoreElementsIsNullEmptyOrWhiteSpace, nameof(messages));
            }

            // The Message objects created above are the ones whose statuses change and which
            // StatusChanged handlers receive.
            return PostMessagesAsync(projectId, queueName, msgs, headers, messageFormat, encodingScheme, cancellationToken);
        }

        /// <summary>
        /// Posts given messages to the given queue.
        /// </summary>
        /// <param name="projectId">Project identifier.</param>
        /// <param name="queueName">The queue name.</param>
        /// <param name="messages">The messages to submit to TaldeVia.</param>
        /// <param name="headers">The headers, optional.</param>
        /// <param name="messageFormat">Format of the message.</param>
        /// <param name="encodingScheme">The <see cref="EncodingScheme"/> applies only to strings formatted as
        /// <see cref="MessageFormat.XmlUtf8"/> or <see cref="MessageFormat.PlainUtf8"/>.</param>
        /// <returns>
        /// Task that returns array of message-in-queue ids associated strings on success.
        /// </returns>
        /// <exception cref="AccessDeniedException">
        /// <para>Thrown when auth token is empty or invalid.</para>
        /// </exception>
        /// <exception cref="ProjectNotFoundException">
        /// <para>Thrown when project with given id doesn't exist.</para>
        /// </exception>
        /// <exception cref="QueueNotFoundException">
        /// <para>Thrown when queue with given name doesn't exist.</para>
        /// </exception>
        /// <exception cref="ServerErrorException">
        /// <para>Thrown when error occurred during communication with PD SMQ.</para>
        /// </exception>
        /// <exception cref="WebException">
        /// <para>Thrown when network error occurred.</para>
        /// </exception>
        public async Task<PostMessagesResponse> PostMessagesAsync(string projectId, string queueName,
            IList<Message> messages, IDictionary<string, string> headers = null,
            MessageFormat messageFormat = MessageFormat.Plain,
            EncodingScheme encodingScheme = EncodingScheme.Base64, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Builds one JSON MessageBodies payload for the whole batch and posts it in a single
            // request under the retry policy, updating each Message and raising StatusChanged
            // around the send. Only the counts of messages and headers go into this entry log, not
            // their contents.
            using (Log.DebugMethod("projectId=" + projectId + ", queueName=" + queueName + ", messages="
                    + (messages == null ? "(null)" : $"[Count={messages.Count}]") + ", headers=" +
                    (headers == null ? "(null)" : $"[Count={headers.Count}]") +
                    ", messageFormat=" + messageFormat + ", encodingScheme=" + encodingScheme
                ))
            {
                // When the caller's token can't be canceled, for example the default token, a
                // source with a 10000 ms timeout supplies one, so the token used below is signaled
                // after 10 seconds.
                CancellationTokenSource cts = null;
                if (!cancellationToken.CanBeCanceled)
                {
                    cts = new CancellationTokenSource(10000);
                    cancellationToken = cts.Token;
                }

                // Validation runs before any Message is touched, so these failures leave every
                // status unchanged and raise no event.
                ThrowIf.ParamNull(projectId, nameof(projectId));
                ThrowIf.ParamNull(queueName, nameof(queueName));
                ThrowIf.ParamNull(messages, nameof(messages));

                if (string.IsNullOrWhiteSpace(projectId))
                    throw new ProjectNotFoundException(projectId, Resources.ProjectIdIsEmptyOrWhiteSpace);

                if (string.IsNullOrWhiteSpace(queueName))
                    throw new QueueNotFoundException(projectId, queueName, Resources.QueueNameIsEmptyOrWhiteSpace);

                // Null elements are refused up front because the loop below reads each message's
                // Content and Status.
                if (messages.Contains(null))
                    throw new ArgumentException(Resources.OneOrMoreElementsIsNull, nameof(messages));

                // dbg collects an outgoing trace: "->", the endpoint, each header as {key,value}
                // followed by a space, then every message's content appended with no separator. It
                // is logged just before sending.
                var dbg = "->";
                var endpoint = new Uri("/projects/" + Uri.EscapeDataString(projectId) + "/queues/" +
                                       Uri.EscapeDataString(queueName)+"/messages", UriKind.Relative);
                dbg += endpoint.ToString();
                if (headers != null)
                    dbg = headers.Aggregate(dbg, (current, h) => current + "{" + h.Key + "," + h.Value + "} ");

                // An empty list still goes through: the payload has an empty Bodies array, and the
                // status events are skipped because there are no messages to report.
                var count = messages.Count;
                var messageBodies = new MessageBodies {Bodies = new MessageBody[count]};
                for (var cnt = 0; cnt < count; cnt++)
                {
                    dbg += messages[cnt].Content;
                    Log.Debug("#{0}: {1}", cnt + 1, messages[cnt]);

                    var message = messages[cnt];
                    // Messages already Posted or Failed keep their state; any other is marked
                    // posted with the target project and queue before encoding.
                    if (message.Status != Message.StatusType.Posted && message.Status != Message.StatusType.Failed)
                        message.MarkPosted(projectId, queueName);

                    // Each body begins with a header of the form =?media_type:<media
                    // type><optional subtype>?= and then the content; the media type comes from
                    // the message format and the subtype from the encoding scheme.
                    messageBodies.Bodies[cnt] = new MessageBody
                    {
                        Body = "=?media_type:" + messageFormat.ToMediaType()
                    };
                    // A file base URL forces unencoded content. Because the parameter itself is
                    // reassigned, this holds for every remaining message as well.
                    if (_httpClient.BaseUrl.IsFile)
                        encodingScheme = EncodingScheme.None;
                    // EncodingScheme.None adds no subtype, so the header holds only the media type
                    // between =?media_type: and ?=.
                    if (encodingScheme != EncodingScheme.None)
                    {
                        messageBodies.Bodies[cnt].Body += encodingScheme.ToMediaSubtype();
                    }
                    messageBodies.Bodies[cnt].Body += "?=";

                    // Unencoded bodies append the Message object, converted through its string
                    // form, while encoded bodies pass the Content text through MessageEncoder.
                    if (encodingScheme == EncodingScheme.None)
                        messageBodies.Bodies[cnt].Body += message;
                    else
                        messageBodies.Bodies[cnt].Body += MessageEncoder.EncodeMessage(encodingScheme, message.Content);
                }

                // All bodies are serialized together, so the whole batch goes out as one request
                // body.
                var body = JsonConvert.SerializeObject(messageBodies);

                // response stays null unless the reply is deserialized, and the finally block uses
                // that to tell success from any failure. pmrError stays "unknown" unless a server
                // error code is caught.
                PostMessagesResponse response = null;
                var pmrError = Unknown;

                try
                {
                    // Every message is marked Sending and one event is raised before the request,
                    // so subscribers see Sending followed by either Sent or Failed.
                    foreach (var message in messages)
                    {
                        message.MarkSending();
                    }
                    RaiseStatusChangedEvent(messages);

                    Log.Data(dbg);

                    // Headers are passed only on this call; the lambda captures the same endpoint
                    // and body, so each retry attempt resends an identical request.
                    var httpResponse = await
                        RetryPolicy.ExecuteAsync(() => _httpClient.PostAsync(endpoint, body, headers, cancellationToken),
                            cancellationToken);
                    // Deserialization is inside the try, so an exception here leaves response null
                    // and the messages are marked failed.
                    response = JsonConvert.DeserializeObject<PostMessagesResponse>(httpResponse.ResponseData);

                    // The reply is traced with a "<-" prefix to pair with the outgoing "->" trace.
                    dbg = "<-" + response;
                    Log.Data(dbg);

                    // Mark all messages in batch as sent.    
                    if (!BaseUrl.IsFile)
                    {
                        // Ids are matched to messages by position; for example, Ids [a, b] give
                        // messages[0] id a and messages[1] id b. The loop is bounded by the number
                        // of ids returned.
                        for (var idx = 0; idx < response.Ids.Length; idx++)
                        {
                            messages[idx].MarkSent(response.Ids[idx]);
                        }
                    }
                    else
                    {
                        foreach (var message in messages)
                        {
                            // On a file base URL the reply ids are not read, so each message gets
                            // "unknown" as its id.
                            message.MarkSent(Unknown);
                        }
                    }
                    // Second event of a successful post, reporting the Sent statuses.
                    RaiseStatusChangedEvent(messages);
                }
                catch (ServerErrorException ex)
                {
                    // The failure text is built before mapping, in the form <code name> (<code
                    // number>): <details>, so the finally block can store it on every message even
                    // though a different exception may be thrown.
                    pmrError = ex.ErrorCode + " (" + (int) ex.ErrorCode + "): " + ex.Details;
                    switch (ex.ErrorCode)
                    {
                        case ServerError.TokenMissing:
                        case ServerError.TokenError:
                        case ServerError.AccessDenied:
                            throw new AccessDeniedException(Resources.AuthTokenInvalidOrNoAccess, ex);

                        case ServerError.ProjectIdNotFound:
                            throw new ProjectNotFoundException(projectId,
                                string.Format(Resources.NoProjectWithIdArg1Found, projectId), ex);

                        case ServerError.QueueNameNotFound:
                            throw new QueueNotFoundException(projectId, queueName,
                                string.Format(Resources.NoQueueWithNameArg1Found, queueName), ex);

                        case ServerError.SizeLimitExceeded:
                            // A batch over the server's size limit is reported as an
                            // ArgumentException on messages, without the server exception as
                            // inner.
                            throw new ArgumentException(Resources.MaximumNoOfMessagesExceeded, nameof(messages));

                        default:
                            throw;
                    }
                }
                finally
                {
                    // Runs on every exit from the try, including network errors, cancellation and
                    // the mapped exceptions above. With no response, every message in the batch is
                    // marked failed and one more event is raised before the exception propagates.
                    if (response == null)
                    {
                        foreach (var message in messages)
                        {
                            message.MarkFailed(pmrError);
                        }
                        RaiseStatusChangedEvent(messages);
                    }
                    cts?.Dispose();
                }
                // Returned only after the Sent statuses were applied and reported.
                return response;
            }
        }

        /// <summary>
        /// Reads AssemblyFileVersionAttribute from this library's assembly to supply the version in
        /// the user agent.
        /// </summary>
        private static string GetAssemblyFileVersion()
        {
            try
            {
                // When the attribute is absent, GetCustomAttribute returns null and reading
                // Version throws, which lands in the catch below.
                var asmAttr = typeof(TaldeviaRestApi).GetTypeInfo().Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
                return asmAttr.Version;
            }
            catch (Exception exception)
            {
                Log.Error("Assemble doesn't contain AssemblyFileVersionAttribute. Check versioning.");
                Log.Error(exception);
                // Breaks into an attached debugger so a missing version is noticed; without a
                // debugger the method only logs and returns null.
                if (Debugger.IsAttached) Debugger.Break();
                return null;
            }
        }

        /// <summary>
        /// Notifies StatusChanged subscribers once per batch, passing the same message collection
        /// whose statuses were just changed.
        /// </summary>
        private void RaiseStatusChangedEvent(ICollection<Message> messages)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // subscriber list, even if handlers are removed on another thread in between.
            var handler = StatusChanged;

            // No event is raised when nobody has subscribed or when the batch is empty.
            if (handler == null || !messages.Any())
                return;

            using (Log.DebugScope(string.Format("RestApi raising StatusChanged event on {0} message(s)", messages.Count)))
            {
                try
                {
                    // All messages go in a single event args object, so one handler call covers
                    // the whole batch.
                    handler(this, new StatusChangedEventArgs(messages));
                }
                catch (Exception exception)
                {
                    // Handler exceptions are logged and swallowed, so a failing subscriber can't
                    // abort a post or, when called from the finally block, replace the real
                    // exception.
                    Log.Warn("Uncaught exception in TaldeviaRestApi StatusChanged event handler:");
                    Log.Warn(exception);
                    if (Debugger.IsAttached) Debugger.Break();
                }
            }
        }
    }
}
