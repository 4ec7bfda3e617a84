using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using Taldevia.PCL.Common;
using Taldevia.PCL.Core.Logging;
using Taldevia.PCL.Core.RestApi;
using Taldevia.PCL.Core.RestApi.JsonModels;
using Taldevia.PCL.Core.RestApi.Communication;
using Taldevia.PCL.Core.RestApi.Media;
using Taldevia.PCL.Core.Client.Buffered;
using Exceptions = Taldevia.PCL.Core.RestApi.Exceptions;

namespace Taldevia.PCL.Core.Client
    {
    /// <summary>
    /// IsReference keeps shared object references intact when the state is written and read back.
    /// KnownType lets the serializer, which is created for AbstractClient, write and read a
    /// BufferedClient instance. Any other concrete subclass that gets serialized needs its own
    /// KnownType entry.
    /// </summary>
    [DataContract (IsReference = true)]
    [KnownType (typeof (BufferedClient))]
    internal abstract class AbstractClient : IDisposable
        {
        #region Constants

        /// <summary>
        /// The default is ten seconds, expressed in milliseconds.
        /// </summary>
        public const int DefaultFlushTimeoutMsec = 10 * 1000;

        #endregion

        #region Private Members

        private static readonly LogHelper Log = new LogHelper (typeof (AbstractClient).FullName);
        /// <summary>
        /// The explicit Name keeps saved state readable if the field is renamed. Changing the Name
        /// string breaks restoring state that was saved earlier.
        /// </summary>
        [DataMember (Name = "Options")]
        private readonly ClientOptions _options;
        /// <summary>
        /// The opt-in choice is persisted, so a restored client keeps whether Resume is allowed.
        /// </summary>
        [DataMember (Name = "UserHasOptedIn")]
        private bool _userHasOptedIn;

        #endregion

        #region Properties

        public abstract bool Paused
            {
            get;
            }

        #endregion

        #region Protected Properties

        protected abstract void OnPause ();
        protected abstract void OnResume ();
        protected abstract AbstractTopic TopicFactory (TopicId topicId, MessageFormat messageFormat);

        protected bool IsDisposed
            {
            get;
            private set;
            }

        #endregion

        #region Public Properties

        public ClientOptions Options
            {
            get
                {
                // Callers get a copy, so changing the returned options cannot alter the options
                // this client and its RestApi were built from.
                return new ClientOptions (_options);
                }
            }

        #endregion

        #region Internal Properties

        internal ITaldeviaRestApi RestApi
            {
            get;
            private set;
            }

        /// <summary>
        /// The topic bindings are persisted with the client. OnDeserializing creates an empty
        /// dictionary before the members are read back into it.
        /// </summary>
        [DataMember]
        internal TopicDictionary TopicDictionary
            {
            get;
            private set;
            }

        #endregion

        #region Constructors


        protected AbstractClient (ClientOptions options)
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("options={0}", options))) {
                // DataContractSerializer never runs a constructor, so the setup in OnDeserializing
                // is shared by both paths. Calling it here first gives a freshly constructed
                // client the same empty TopicDictionary that a restored one gets. The call must
                // come before anything below that might touch TopicDictionary.
                OnDeserializing (default(StreamingContext));
                // The null check runs after OnDeserializing, which does not use the options.
                // RestApi is then built from the validated argument.
                _options = ThrowIf.ParamNull (options, nameof (options));
                RestApi = TaldeviaRestApiFrom (options);
                // This subscription is the only path by which server status changes reach the
                // bound topics.
                RestApi.StatusChanged += OnStatusChanged;
                }
            }
        #endregion

        #region Public Methods

        /// <summary>
        /// This runs the disposal logic with disposing set to true, then suppresses finalization.
        /// After it returns, every public method that checks IsDisposed throws
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose (int timeoutMsec)
            {
            Dispose (timeoutMsec, true);
            GC.SuppressFinalize (this);
            // IsDisposed becomes true only after Dispose(int, bool) returns. Code running inside
            // the overrides still sees it as false.
            IsDisposed = true;
            }

        /// <summary>
        ///     Obtains as topic (AbstractTopic) object from a specified project ID and queue name, creating it automatically as necessary.
        /// </summary>
        /// <param name="projectId">The ID of the project the desired topic belongs to. For example: 562ed2421ba2db22c43bf345</param>
        /// <param name="queueName">The desired topic's queue name, within the context of the project it belongs to. For example: MyTopic</param>
        /// <param name="messageFormat">Optional message format to use for the topic. Default: JSON</param>
        /// <returns>An AbstractTopic object with the specified topic ID. (Never returns null.)</returns>
        public AbstractTopic BindTopic (string projectId, string queueName, MessageFormat messageFormat = MessageFormat.Json)
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("projectId={0}, queueName={1}, messageFormat={2}", projectId, queueName, messageFormat))) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                var topicId = new TopicId (projectId, queueName);
                // Binding is idempotent per TopicId. A second call with the same project and queue
                // returns the existing instance rather than creating a duplicate.
                var result = TopicDictionary.Lookup (topicId);
                if (result == null) {
                    // The subclass decides the concrete topic type. The new topic is registered so
                    // that later lookups and status routing find it.
                    result = TopicFactory (topicId, messageFormat);
                    TopicDictionary.Add (result);
                    }
                else {
                    // A topic keeps the format it was first bound with. Rebinding with a different
                    // format throws instead of silently returning a topic that would use the old
                    // format.
                    if (result.MessageFormat != messageFormat) {
                        var message = string.Format (Properties.Resources.PreviouslyBoundTopicArg1CannotBeChangedToFormatArg2, result, messageFormat);
                        throw new NotSupportedException (message);
                        }
                    }
                return result;
                }
            }

        /// <summary>
        ///     Creates a new project, with the specified display name, and assigns it a new, arbitrary project ID.
        /// </summary>
        /// <param name="projectName">The display name for the new project. Valid characters include both alphabetic and numeric, and underscores, hyphens and embedded spaces. Maximum length is 64 characters.</param>
        /// <returns>The newly-created project's complete information, including its arbitrary project ID and the specified display name.</returns>
        /// <exception cref="Taldevia.PCL.Core.RestApi.Exceptions.AccessDeniedException">
        ///     The attempt to create a new project failed because the API
        ///     token was invalid, or because the owner's account has been suspended.
        /// </exception>
        /// <exception cref="Taldevia.PCL.Core.RestApi.Exceptions.InvalidNameException">
        ///     The specified <paramref name="projectName" /> was either
        ///     blank, too long, or contained invalid characters.
        /// </exception>
        /// <exception cref="Taldevia.PCL.Core.RestApi.Exceptions.ObjectExistsException">
        ///     The server already has a project registered with the
        ///     specified <paramref name="projectName" />.
        /// </exception>
        public async Task<ProjectInfo> CreateProjectAsync (string projectName)
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("projectName={0}", projectName))) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                ThrowIf.ParamNull (projectName, nameof (projectName));
                try {
                    // ConfigureAwait(false) keeps the continuation off the caller's
                    // synchronization context, so a caller that blocks on the task from a UI
                    // thread does not deadlock.
                    var jsonResponse = await RestApi.CreateProjectAsync (projectName).ConfigureAwait (false);
                    AbstractClient.Log.Debug ("New project '{0}' created successfully:", projectName);
                    AbstractClient.Log.Debug ("{0}", jsonResponse);
                    return new ProjectInfo (jsonResponse.ProjectId, jsonResponse.ProjectName);
                    }
                catch (Exceptions.AccessDeniedException x) {
                    AbstractClient.Log.Warn ("Failed to create new project '{0}':", projectName);
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (Exceptions.InvalidNameException x) {
                    AbstractClient.Log.Warn ("Project name '{0}' is blank, too long, or contains invalid characters:", projectName);
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (Exceptions.ObjectExistsException x) {
                    AbstractClient.Log.Warn ("A project named \"{0}\" already exists on the server:", projectName);
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (HttpRequestException x) {
                    AbstractClient.Log.Error ("UNHANDLED HttpRequestException occurred creating new project:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                catch (Exception x) {
                    AbstractClient.Log.Error ("UNEXPECTED EXCEPTION occurred creating new project:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                }
            }

        /// <summary>
        ///     Creates a new queue within the specified project, with the specified display name, and assigns it a new, arbitrary queue ID.
        /// </summary>
        /// <param name="projectId">The ID of an existing project to create the queue within. For example: MyProject</param>
        /// <param name="queueName">The display name for the new queue. Valid characters include both alphabetic and numeric, and underscores, hyphens and embedded spaces. Maximum length is 64 characters.</param>
        /// <returns>The newly-created queue's complete information, including its arbitrary queue ID and the specified display name.</returns>
        /// <exception cref="Taldevia.PCL.Core.RestApi.Exceptions.AccessDeniedException">
        ///     The attempt to create a new queue failed because the API
        ///     token was invalid, or because the owner's account has been suspended
        ///     or because you're not allowed to write to the specified project.
        /// </exception>
        /// <exception cref="Taldevia.PCL.Core.RestApi.Exceptions.InvalidNameException">
        ///     The specified <paramref name="queueName" /> was either
        ///     blank, too long, or contained invalid characters.
        /// </exception>
        /// <exception cref="Taldevia.PCL.Core.RestApi.Exceptions.ObjectExistsException">
        ///     The specified project already has a queue registered with
        ///     the specified <paramref name="queueName" />.
        /// </exception>
        /// <exception cref="Taldevia.PCL.Core.RestApi.Exceptions.ProjectNotFoundException">
        ///     The specified <paramref name="projectId" /> doesn't match
        ///     an existing project that has the correct API token.
        /// </exception>
        public async Task<QueueInfo> CreateQueueAsync (string projectId, string queueName)
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("projectId={0}, queueName={1}", projectId, queueName))) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                // The API call takes its project and queue values from the TopicId, so both go
                // through the same construction that binding uses.
                var topicId = new TopicId (projectId, queueName);
                try {
                    var jsonResponse = await RestApi.CreateQueueAsync (topicId.ProjectId, topicId.QueueName).ConfigureAwait (false);
                    AbstractClient.Log.Debug ("New queue '{0}' created successfully:", queueName);
                    AbstractClient.Log.Debug ("{0}", jsonResponse);
                    return new QueueInfo (jsonResponse.QueueId, jsonResponse.QueueName, jsonResponse.ProjectId, jsonResponse.UniqueName);
                    }
                catch (Exceptions.AccessDeniedException x) {
                    AbstractClient.Log.Warn ("Failed to create new queue '{0}':", queueName);
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (Exceptions.InvalidNameException x) {
                    AbstractClient.Log.Warn ("Queue name '{0}' is blank, too long, or contains invalid characters", queueName);
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (Exceptions.ObjectExistsException x) {
                    AbstractClient.Log.Warn ("The specified project already contains a queue named \"{0}\"", queueName);
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (Exceptions.ProjectNotFoundException x) {
                    AbstractClient.Log.Warn ("Failed to create new queue '{0}':", queueName);
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (HttpRequestException x) {
                    AbstractClient.Log.Error ("UNHANDLED HttpRequestException occurred creating new queue:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                catch (Exception x) {
                    AbstractClient.Log.Error ("UNEXPECTED EXCEPTION occurred creating new queue:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                }
            }

        /// <summary>
        ///     Deletes a project, permanently.
        /// </summary>
        /// <param name="projectId">The ID of the project to be deleted. This ID MUST be one of the project IDs that were returned by the GetProjectListAsync method.</param>
        /// <param name="cancellationToken">Optional cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>True if the operation succeeds, false if it fails.</returns>
        public async Task<bool> DeleteProjectAsync (string projectId, CancellationToken cancellationToken = default(CancellationToken))
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("projectId={0}", projectId))) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                // Only the project ID is checked here. The server reports a missing project or a
                // refused deletion through the caught exceptions.
                ThrowIf.ParamNull (projectId, nameof (projectId));
                try {
                    return await RestApi.DeleteProjectAsync (projectId, cancellationToken).ConfigureAwait (false);
                    }
                catch (Exceptions.AccessDeniedException x) {
                    AbstractClient.Log.Warn ("Failed to delete a project:");
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (HttpRequestException x) {
                    AbstractClient.Log.Error ("UNHANDLED HttpRequestException occurred attempting to delete a project:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                catch (Exception x) {
                    AbstractClient.Log.Error ("UNEXPECTED EXCEPTION occurred attempting to delete a project:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                }
            }

        /// <summary>
        ///     Deletes a queue, permanently.
        /// </summary>
        /// <param name="projectId">The ID of the project containing the queue to be deleted. This ID MUST be one of the project IDs that were returned by the GetProjectListAsync method.</param>
        /// <param name="queueName">The queue name. This is the queue name passed to CreateQueueAsync.</param>
        /// <param name="cancellationToken">Optional cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>True if the operation succeeds, false if it fails. (Never returns null.)</returns>
        public async Task<bool> DeleteQueueAsync (string projectId, string queueName, CancellationToken cancellationToken = default(CancellationToken))
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("projectId={0}, queueName={1}", projectId, queueName))) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                // The queue is addressed through a TopicId built from the project and queue name.
                // This does not require the topic to be bound on this client.
                var topicId = new TopicId (projectId, queueName);
                try {
                    return await RestApi.DeleteQueueAsync (topicId.ProjectId, topicId.QueueName, cancellationToken).ConfigureAwait (false);
                    }
                catch (Exceptions.AccessDeniedException x) {
                    AbstractClient.Log.Warn ("Failed to delete queue:");
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (Exceptions.QueueNotFoundException x) {
                    AbstractClient.Log.Warn ("Failed to delete queue:");
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (HttpRequestException x) {
                    AbstractClient.Log.Error ("UNHANDLED HttpRequestException occurred attempting to delete a queue:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                catch (Exception x) {
                    AbstractClient.Log.Error ("UNEXPECTED EXCEPTION occurred attempting to delete a queue:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                }
            }

        /// <summary>
        ///     This method only has meaning when dealing with buffered topics, otherwise it just returns immediately, with a value of true.
        /// </summary>
        /// <param name="timeoutMsec">Maximum amount of time to wait for the flush operation to succeed, in milliseconds.</param>
        /// <param name="cancellationToken">Optional cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>True if the operation succeeds, false if it fails. (Never returns null.)</returns>
        public Task<bool> FlushAsync (int timeoutMsec = DefaultFlushTimeoutMsec, CancellationToken cancellationToken = default(CancellationToken))
            {
            Debug.Assert (Log != null);
            // The timeout is logged with thousands grouping, so the default appears as "10,000
            // msec".
            using (Log.DebugMethod (string.Format ("timeoutMsec={0:#,0} msec", timeoutMsec))) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                return OnFlushAsync (timeoutMsec, cancellationToken);
                }
            }

        /// <summary>
        ///     Returns the Message with the specified messageId, or null if no such message currently exists.
        /// </summary>
        /// <param name="projectId">The ID of a project that contains queues. For example: 562ed2421ba2db22c43bf345</param>
        /// <param name="queueName">The name of a queue under the specified project. For example: MyTopic</param>
        /// <param name="messageId">The hash ID of the message you're requesting. NOTE that this is not the ID of the topic the message came from.</param>
        /// <param name="cancellationToken">Optional cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>The Message that has the specified messageId, or null if it doesn't current exist.</returns>
        public async Task<Message> GetMessageAsync (string projectId, string queueName, string messageId, CancellationToken cancellationToken = default(CancellationToken))
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("projectId={0}, queueName={1}, messageId={2}", projectId, queueName, messageId))) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                var topicId = new TopicId (projectId, queueName);
                ThrowIf.ParamNull (messageId, nameof (messageId));
                try {
                    var jsonMessage = await RestApi.GetMessageByIdAsync (topicId.ProjectId, topicId.QueueName, messageId, cancellationToken).ConfigureAwait (false);
                    // A null response means the message does not exist. The method returns null
                    // rather than throwing.
                    if (jsonMessage == null) {
                        AbstractClient.Log.Debug ("Message with ID {0} not found", messageId);
                        return null;
                        }
                    AbstractClient.Log.Debug ("Message with ID {0} queried successfully:", messageId);
                    AbstractClient.Log.Debug ("{0}", jsonMessage);
                    // The returned message is moved through posted, sending and sent in this
                    // order, so it reads as already delivered and carries the server's ID. The
                    // order matters if the Mark methods check the previous state.
                    var result = new Message (jsonMessage.Body);
                    result.MarkPosted (projectId, queueName);
                    result.MarkSending ();
                    result.MarkSent (jsonMessage.Id);
                    return result;
                    }
                catch (Exceptions.AccessDeniedException x) {
                    AbstractClient.Log.Warn ("Failed to query message by ID:");
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (Exceptions.ProjectNotFoundException x) {
                    AbstractClient.Log.Warn ("Failed to query message by ID:");
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (Exceptions.QueueNotFoundException x) {
                    AbstractClient.Log.Warn ("Failed to query message by ID:");
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (HttpRequestException x) {
                    AbstractClient.Log.Error ("UNHANDLED HttpRequestException occurred querying message by ID:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                catch (Exception x) {
                    AbstractClient.Log.Error ("UNEXPECTED EXCEPTION occurred querying message by ID:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                }
            }

        /// <summary>
        ///     Gets a list of the current user's accessible projects. One or more of these results can be passed to the CreateQueueAsync method to create queues.
        /// </summary>
        /// <param name="cancellationToken">Optional cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>If successful, a ProjectInfoCollection of ProjectInfo objects, wrapped in a Task. If no projects were accessible, the ProjectInfoCollection is empty. (Never returns null.)</returns>
        public async Task<ProjectInfoCollection> GetProjectListAsync (CancellationToken cancellationToken = default(CancellationToken))
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod ()) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                try {
                    var jsonResponse = await RestApi.GetProjectsAsync (cancellationToken).ConfigureAwait (false);
                    AbstractClient.Log.Debug ("Successfully queried the list of projects:");
                    AbstractClient.Log.Debug ("Responses: [Count={0:#,0}]", jsonResponse.Length);
                    // An empty server response produces an empty collection, not null.
                    return jsonResponse.Select (response => new ProjectInfo (response.ProjectId, response.ProjectName)).AsProjectInfoCollection ();
                    }
                catch (Exceptions.AccessDeniedException x) {
                    AbstractClient.Log.Warn ("Failed to query the list of projects:");
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (HttpRequestException x) {
                    AbstractClient.Log.Error ("UNHANDLED HttpRequestException occurred querying the list of projects:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                catch (Exception x) {
                    AbstractClient.Log.Error ("UNEXPECTED EXCEPTION occurred querying the list of projects:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                }
            }

        /// <summary>
        ///     Queries the server for detailed information about a particular queue, based on the specified project ID and queue name..
        /// </summary>
        /// <param name="projectId">The ID of the project you're querying the queue list for.</param>
        /// <param name="queueName">The name of the queue you're querying the queue list for.</param>
        /// <param name="cancellationToken">Optional cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>If successful, a QueueInfo object, wrapped in a Task. If no such queue exists under the specified project, null.</returns>
        public async Task<QueueInfo> GetQueueInfoAsync (string projectId, string queueName, CancellationToken cancellationToken = default(CancellationToken))
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("projectId={0}, queueName={1}", projectId, queueName))) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                var topicId = new TopicId (projectId, queueName);
                try {
                    var jsonResponse = await RestApi.GetQueueInfoAsync (topicId.ProjectId, topicId.QueueName, cancellationToken).ConfigureAwait (false);
                    // A missing queue yields null here rather than an exception, which matches the
                    // documented return value.
                    if (jsonResponse == null) {
                        AbstractClient.Log.Debug ("A queue named \"{0}\" not found under the specified project", queueName);
                        return null;
                        }
                    AbstractClient.Log.Debug ("Successfully queried detailed info about a queue:");
                    AbstractClient.Log.Debug ("{0}", jsonResponse);
                    return new QueueInfo (jsonResponse.QueueId, jsonResponse.QueueName, jsonResponse.ProjectId, jsonResponse.UniqueName);
                    }
                catch (Exceptions.AccessDeniedException x) {
                    AbstractClient.Log.Warn ("Failed to query detailed info about a queue:");
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (Exceptions.ProjectNotFoundException x) {
                    AbstractClient.Log.Warn ("Failed to query detailed info about a queue:");
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (HttpRequestException x) {
                    AbstractClient.Log.Error ("UNHANDLED HttpRequestException occurred querying detailed info about a queue:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                catch (Exception x) {
                    AbstractClient.Log.Error ("UNEXPECTED EXCEPTION occurred querying detailed info about a queue:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                }
            }

        /// <summary>
        ///     Queries the server for a list of queues with the specified project.
        /// </summary>
        /// <param name="projectId">The ID of the project you're querying the queue list for.</param>
        /// <param name="cancellationToken">Optional cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>If successful, a QueueInfoCollection of QueueInfo objects, wrapped in a Task. If no queues were accessible, the QueueInfoCollection is empty. (Never returns null.)</returns>
        public async Task<QueueInfoCollection> GetQueueListAsync (string projectId, CancellationToken cancellationToken = default(CancellationToken))
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("projectId={0}", projectId))) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                ThrowIf.ParamNull (projectId, nameof (projectId));
                try {
                    var jsonResponse = await RestApi.GetQueuesAsync (projectId, cancellationToken).ConfigureAwait (false);
                    AbstractClient.Log.Debug ("Successfully queried a project's list of queues:");
                    AbstractClient.Log.Debug ("Responses: [Count={0:#,0}]", jsonResponse.Length);
                    // Each server entry maps one-to-one to a QueueInfo. No entries produces an
                    // empty collection.
                    return jsonResponse.Select (response => new QueueInfo (response.QueueId, response.QueueName, response.ProjectId, response.UniqueName)).AsQueueInfoCollection ();
                    }
                catch (Exceptions.AccessDeniedException x) {
                    AbstractClient.Log.Warn ("Failed to query a project's list of queues:");
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (Exceptions.ProjectNotFoundException x) {
                    AbstractClient.Log.Warn ("Failed to query a project's list of queues:");
                    AbstractClient.Log.Warn (x);
                    throw;
                    }
                catch (HttpRequestException x) {
                    AbstractClient.Log.Error ("UNHANDLED HttpRequestException occurred querying a project's list of queues:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                catch (Exception x) {
                    AbstractClient.Log.Error ("UNEXPECTED EXCEPTION occurred querying a project's list of queues:");
                    AbstractClient.Log.Error (x);
                    throw;
                    }
                }
            }

        public void Pause ()
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod ()) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                // Pausing an already paused client does nothing, so OnPause runs only on an actual
                // transition.
                if (!Paused) {
                    OnPause ();
                    }
                }
            }

        public void Resume ()
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod ()) {
                if (IsDisposed)
                    throw new ObjectDisposedException (GetType ().FullName);
                // Resuming requires both that the client is paused and that the user has opted in.
                // Without consent the client stays paused even when asked to resume.
                if (Paused && UserHasOptedIn) {
                    OnResume ();
                    }
                else {
                    // The warning is logged only when a resume was refused for lack of consent. A
                    // Resume call on a client that is not paused does nothing and logs nothing.
                    Log.Warn ((Paused && !UserHasOptedIn), "Ignoring Resume request, because UserHasOptedIn is false");
                    }
                }
            }

        public string SerializeState ()
            {
            var buffer = new StringBuilder ();
            using (XmlWriter writer = XmlWriter.Create (buffer)) {
                // The serializer is built for the abstract base type rather than GetType(), so the
                // saved XML names this contract as its root. It relies on the KnownType list to
                // handle the concrete subclass.
                var serializer = new DataContractSerializer (typeof (AbstractClient));
                serializer.WriteObject (writer, this);
                }
            return buffer.ToString ();
            }

        #endregion

        #region Protected Methods

        protected virtual void Dispose (int timeoutMsec, bool disposing)
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("disposing={0}", disposing))) {
                // The base disposal releases every bound topic. Overrides should call the base so
                // the topics are disposed.
                TopicDictionary.Dispose ();
                }
            }

        /// <summary>
        /// Unbuffered clients have nothing to flush, so the default reports success at once.
        /// Buffered subclasses override this.
        /// </summary>
        protected virtual Task<bool> OnFlushAsync (int timeoutMsec, CancellationToken cancellationToken)
            {
            return Task.FromResult (true);
            }

        protected virtual void OnUserHasOptedInChanged ()
            {
            }

        #endregion

        #region Public Properties

        public bool UserHasOptedIn
            {
            get
                {
                return _userHasOptedIn;
                }
            set
                {
                // The hook fires only on a real change. Setting the property to the value it
                // already has triggers nothing.
                bool userHasOptedInChanged = (_userHasOptedIn != value);
                _userHasOptedIn = value;
                if (userHasOptedInChanged) {
                    OnUserHasOptedInChanged ();
                    }
                }
            }

        #endregion

        #region Public Methods

        public override string ToString ()
            {
            // ToString reads Options, which builds a copy each time, and the abstract Paused
            // property. Subclass state must therefore be usable by the time this is called.
            return $"{{AbstractClient: IsDisposed={IsDisposed}, Options={Options}, Paused={Paused}, RestApi={RestApi}, TopicDictionary={TopicDictionary}, UserHasOptedIn={UserHasOptedIn}}}";
            }

        #endregion

        #region Serialization Support Methods

        [OnDeserialized]
        private void OnDeserialized (StreamingContext context)
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("context={0}", context))) {
                // RestApi is not a data member, so it is absent from the serialized state. It is
                // rebuilt from the restored options and re-subscribed to StatusChanged, the same
                // way the constructor does it. Without this a restored client would have no REST
                // connection and would never route status events to its topics. Missing options
                // are refused first, since the REST layer is built from them.
                if (_options == null)
                    throw new InvalidOperationException ("Invalid object state after deserialization");
                RestApi = TaldeviaRestApiFrom (_options);
                RestApi.StatusChanged += OnStatusChanged;
                }
            }

        /// <summary>
        ///     Implements the OnDeserializing method, allowing the object's data members and properties to be deserialized.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing (StreamingContext context)
            {
            Debug.Assert (Log != null);
            using (Log.DebugMethod (string.Format ("context={0}", context))) {
                TopicDictionary = new TopicDictionary ();
                }
            }

        #endregion

        #region IDispose Support Methods

        public void Dispose ()
            {
            // A timeout of -1 is passed through to Dispose(int, bool). Overrides decide what that
            // value means for flushing.
            Dispose (-1);
            }

        #endregion

        #region Notification Support Methods

        private void OnStatusChanged (object sender, StatusChangedEventArgs e)
            {
            // Server status reports can mix messages from several topics. They are grouped by
            // TopicId so each topic receives a single event carrying only its own messages. For
            // example, three messages spread across queues A, A and B become one event for A with
            // two messages and one event for B with one.
            var messagesByTopicId = new Dictionary<TopicId, IList<Message>> ();
            foreach (var message in e.Messages) {
                // Messages that lack a project ID or a queue name cannot be mapped to a topic, so
                // they are dropped from the notification.
                if (message.ProjectId != null && message.QueueName != null) {
                    var topicId = new TopicId (message.ProjectId, message.QueueName);
                    if (!messagesByTopicId.ContainsKey (topicId))
                        messagesByTopicId.Add (topicId, new List<Message> ());
                    messagesByTopicId [topicId].Add (message);
                    }
                }
            foreach (var topicId in messagesByTopicId.Keys) {
                var topic = TopicDictionary.Lookup (topicId);
                // A topic that is not bound on this client is skipped without any error.
                topic?.RaiseStatusChangedEvent (messagesByTopicId [topicId]);
                }
            }

        #endregion

        private static ITaldeviaRestApi TaldeviaRestApiFrom (ClientOptions options)
            {
            // The user agent is built from the app name and version in the options. The retry
            // policy from the options is handed to the REST layer, so retries happen there and not
            // in this class.
            return new TaldeviaRestApi (options.ServerUrl, options.ValidationToken, new UserAgent (options.AppName, options.AppVersion), options.RetryPolicy);
            }
        }
    }
