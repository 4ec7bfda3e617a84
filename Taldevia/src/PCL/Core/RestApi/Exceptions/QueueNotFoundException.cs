/*
 * Error raised when a named queue is missing under a given project; it keeps both the project ID
 * and the queue name for callers.
 */
using System;
using System.Runtime.Serialization;
using Taldevia.PCL.Common;

namespace Taldevia.PCL.Core.RestApi.Exceptions
{
    [DataContract]
// ReSharper disable once ClassNeverInstantiated.Global
    internal sealed class QueueNotFoundException : BaseException
    {
        /// <summary>
        /// The ID of the project under which the queue was not found. Never null.
        /// </summary>
        public string ProjectId { get; }

        /// <summary>
        /// The name of the queue that was not found. Never null.
        /// </summary>
        public string QueueName { get; }

        /// <summary>
        /// With no message given, the text names both values; for example, queue "orders" under
        /// project "p1" gives "A queue named 'orders' under project ID 'p1' was not found".
        /// </summary>
        internal QueueNotFoundException(
            string projectId, string queueName, string message = null, Exception innerException = null) : base(
                message ??
                "A queue named '" + queueName + "' under project ID '" + projectId + "' was not found", innerException)
        {
            // Both checks run only after the base constructor has already formatted the default
            // message.
            ThrowIf.ParamNull(projectId, "projectId");
            ThrowIf.ParamNull(queueName, "queueName");

            ProjectId = projectId;
            QueueName = queueName;
        }

        public override string ToString()
        {
            return "{QueueNotFoundException: ProjectId=" + ProjectId + ", QueueName=" + QueueName + ", " +
                   base.ToString() + "}";
        }
    }
}
