/*
 * Names a topic by its owning project id and queue name and acts as a value key: two instances
 * with the same pair are equal and hash alike, so they work as dictionary keys. Both parts are
 * required. The constructor rejects null, and after deserialization OnDeserialized throws if
 * either part is absent from the data. OnDeserializing only logs, because there are no defaults to
 * restore.
 */
namespace Taldevia.PCL.Core.Client
{
    using System;
    using System.Runtime.Serialization;
    using Taldevia.PCL.Common;
    using Taldevia.PCL.Core.Logging;

    /// <summary>
    /// Fully-qualified topic locator.
    /// </summary>
    [DataContract(IsReference = true)]
    internal sealed class TopicId : IEquatable<TopicId>
    {
        private static readonly LogHelper Log = new LogHelper(typeof(TopicId).FullName);

        /// <summary>
        /// Get the project ID that owns the topic.
        /// </summary>
        [DataMember]
        public string ProjectId { get; private set; }

        /// <summary>
        /// Get the queue name associated with the topic.
        /// </summary>
        [DataMember]
        public string QueueName { get; private set; }

        /// <summary>
        /// Construct a topic identifier.
        /// </summary>
        /// <param name="projectId">Project that owns the topic.</param>
        /// <param name="queueName">Queue name associated with the topic.</param>
        /// <exception cref="ArgumentNullException">Thrown when any arguments are null.</exception>
        internal TopicId(string projectId, string queueName)
        {
            // Make sure everything has been initialized properly.
            OnDeserializing(default(StreamingContext));

            // A null for either argument stops construction through ThrowIf.ParamNull.
            ProjectId = ThrowIf.ParamNull(projectId, nameof(projectId));
            QueueName = ThrowIf.ParamNull(queueName, nameof(queueName));
        }

        /// <summary>
        /// Test for reference and value equality.
        /// </summary>
        public bool Equals(TopicId other)
        {
            // This == is the overloaded operator, which calls static object.Equals; that method
            // handles a null side itself before calling any override, so the check cannot recurse
            // into this method.
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Ordinal, case-sensitive comparison of both parts: project "p1" with queue "Orders"
            // differs from "p1" with "orders".
            return string.Equals(ProjectId, other.ProjectId) && string.Equals(QueueName, other.QueueName);
        }

        /// <summary>
        /// Compare instances.
        /// </summary>
        /// <param name="left">Left side.</param>
        /// <param name="right">Right side.</param>
        /// <returns>True if objects are equal, false if not.</returns>
        public static bool operator ==(TopicId left, TopicId right) => Equals(left, right);

        /// <summary>
        /// Compare instances.
        /// </summary>
        /// <param name="left">Left side.</param>
        /// <param name="right">Right side.</param>
        /// <returns>True if objects are not equal, false if they are.</returns>
        public static bool operator !=(TopicId left, TopicId right) => !Equals(left, right);

        /// <summary>
        /// Test for reference and value equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // Any object that is not a TopicId becomes null under the as cast and compares
            // unequal.
            return ReferenceEquals(this, obj) || Equals(obj as TopicId);
        }

        /// <summary>
        /// Get has code for this instance.
        /// </summary>
        public override int GetHashCode() => (ProjectId.GetHashCode() * 397) ^ QueueName.GetHashCode();

        /// <summary>
        /// Convert to a useful string.
        /// </summary>
        public override string ToString() => $"{{{nameof(TopicId)}: {nameof(ProjectId)}={ProjectId}, {nameof(QueueName)}={QueueName}}}";

        #region OnDeserializing and OnDeserialized

        /// <summary>
        /// Initialize things prior to deserialization.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Only logs. Because the constructor also calls it, setup placed here would run for
            // constructed and deserialized instances alike.
            using (Log.DebugMethod($"{nameof(context)}={context}"))
            {
            }
        }

        /// <summary>
        /// Verify things post-deserialization.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            using (Log.DebugMethod($"{nameof(context)}={context}"))
            {
                // Data that lacks either member leaves it null, since DataContractSerializer skips
                // constructors; such an instance is refused here.
                if (ProjectId == null || QueueName == null) throw new InvalidOperationException("Invalid object state after deserialization");
            }
        }

        #endregion
    }
}
