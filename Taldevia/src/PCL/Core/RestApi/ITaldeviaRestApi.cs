using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL.Core.RestApi.JsonModels;
using Taldevia.PCL.Core.RestApi.Media;
using Taldevia.PCL.Core.RestApi.TransientFaultHandling;

namespace Taldevia.PCL.Core.RestApi
{
    /// <summary>
    /// TaldeviaService interface.
    /// </summary>
    internal interface ITaldeviaRestApi :
        IDisposable
    {
        #region Properties
        /// <summary>
        /// Raised when the connection status changes; handlers run on the raising thread.
        /// </summary>
        event EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// Gets the Auth Token to use for TaldeviaRestApi.
        /// </summary>
        string AuthToken
        {
            get;
        }

        /// <summary>
        /// Gets the BaseUrl to use for TaldeviaRestApi.
        /// </summary>
        Uri BaseUrl
        {
            get;
        }

        /// <summary>
        /// Gets the retry policy.
        /// </summary>
        /// <value>The retry policy.</value>
        HttpRetryPolicy RetryPolicy
        {
            get;
        }

        /// <summary>
        /// Gets the user agent string to use for the Taldevia API.
        /// </summary>
        string UserAgent
        {
            get;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Binds the impression data to a user.
        /// </summary>
        /// <returns>The <see cref="BindResponse"/> which includes any messages.</returns>
        /// <param name="cancellationToken">Cancellation token.</param>
        Task<BindResponse> BindAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Creates the project asynchronous.
        /// </summary>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task&lt;ProjectResponse&gt;.</returns>
        Task<ProjectResponse> CreateProjectAsync(string projectName, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Creates the queue asynchronous.
        /// </summary>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="queueName">Name of the queue.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task&lt;QueueResponse&gt;.</returns>
        Task<QueueResponse> CreateQueueAsync(string projectId, string queueName, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Deletes the project asynchronous.
        /// </summary>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task&lt;bool&gt;.</returns>
        Task<bool> DeleteProjectAsync(string projectId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Deletes the queue asynchronous.
        /// </summary>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="queueName">Name of the queue.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task&lt;bool&gt;.</returns>
        Task<bool> DeleteQueueAsync(string projectId, string queueName, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the message by identifier asynchronous.
        /// </summary>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="queueName">Name of the queue.</param>
        /// <param name="messageId">The message identifier.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task&lt;GetMessageByIdResponse&gt;.</returns>
        Task<GetMessageByIdResponse> GetMessageByIdAsync(string projectId, string queueName, string messageId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the projects asynchronous.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task&lt;ProjectResponse[]&gt;.</returns>
        Task<ProjectResponse[]> GetProjectsAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the queue information.
        /// </summary>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="queueName">Name of the queue.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task&lt;QueueResponse&gt;.</returns>
        Task<QueueResponse> GetQueueInfoAsync(string projectId, string queueName, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the queues asynchronous.
        /// </summary>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task&lt;QueueResponse[]&gt;.</returns>
        Task<QueueResponse[]> GetQueuesAsync(string projectId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Posts the messages asynchronous.
        /// </summary>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="queueName">Name of the queue.</param>
        /// <param name="messages">The messages.</param>
        /// <param name="headers">The headers.</param>
        /// <param name="messageFormat">The message format.</param>
        /// <param name="encodingScheme">The encoding scheme.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task&lt;PostMessagesResponse&gt;.</returns>
        Task<PostMessagesResponse> PostMessagesAsync(
            string projectId,
            string queueName,
            IList<string> messages,
            IDictionary<string, string> headers = null,
            MessageFormat messageFormat = MessageFormat.Plain,
            EncodingScheme encodingScheme = EncodingScheme.Base64,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Posts the messages asynchronous.
        /// </summary>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="queueName">Name of the queue.</param>
        /// <param name="messages">The messages.</param>
        /// <param name="headers">The headers.</param>
        /// <param name="messageFormat">The message format.</param>
        /// <param name="encodingScheme">The encoding scheme.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task&lt;PostMessagesResponse&gt;.</returns>
        Task<PostMessagesResponse> PostMessagesAsync(
            string projectId,
            string queueName,
            IList<Message> messages,
            IDictionary<string, string> headers = null,
            MessageFormat messageFormat = MessageFormat.Plain,
            EncodingScheme encodingScheme = EncodingScheme.Base64,
            CancellationToken cancellationToken = default(CancellationToken));
        #endregion
    }
}
