using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using Newtonsoft.Json;
using Taldevia.PCL.Common;
using Taldevia.PCL.Core.Logging;

namespace Taldevia.PCL.Core.RestApi
{
    /// <summary>
    /// Represents a message used by the Core RestApi classes.
    /// </summary>
    [DataContract(IsReference = true)]
    internal sealed class Message : IEquatable<Message>
    {
        #region Data Members

        /// <summary>
        /// Message body.
        /// </summary>
        [DataMember]
        public string Content { get; private set; }

        /// <summary>
        /// Number of transient failures to deliver the message.
        /// </summary>
        [DataMember]
        public int FailedCount { get; private set; }

        /// <summary>
        /// Time on the local machine of the latest transient failed attempt to send the message, null if Status is not Failed.
        /// </summary>
        [DataMember]
        public DateTime? LastFailedOn { get; private set; }

        /// <summary>
        /// Reason for latest transient delivery failure, empty string if Status is not Failed.
        /// </summary>
        [DataMember]
        public string LastFailedResponse { get; private set; }

        /// <summary>
        /// Permanent unique message ID on the queue, null if message has not been posted yet.
        /// </summary>
        [DataMember]
        public string PermanentId { get; private set; }

        /// <summary>
        /// Time on the local machine when the message was created and prepared for posting.
        /// Since the distributed queue is eventually consistent, this timestamp is not always accurate.
        /// </summary>
        [DataMember]
        public DateTime? PostedOn { get; private set; }

        /// <summary>
        /// Project ID where the message was posted, null if message has not been posted yet.
        /// </summary>
        [DataMember]
        public string ProjectId { get; private set; }

        /// <summary>
        /// Queue name where the message was posted, null if message has not been posted yet.
        /// </summary>
        [DataMember]
        public string QueueName { get; private set; }

        /// <summary>
        /// Current delivery status.
        /// </summary>
        [DataMember]
        public StatusType Status { get; private set; }

        /// <summary>
        /// Time on the local machine of the successful attempt to send the message, null if Status is not Sent.
        /// </summary>
        [DataMember]
        public DateTime? SentOn { get; private set; }

        /// <summary>
        /// Transient unique message ID, unique within the application instance.
        /// </summary>
        [DataMember]
        public int TemporaryId { get; private set; }

        /// <summary>
        /// User-defined name-value pairs.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> UserDefined { get; set; }

        #endregion Data Members

        #region Static Fields

        private static readonly LogHelper Log = new LogHelper(typeof(Message).FullName);

        /// <summary>
        /// Counter used to assign TemporaryId.
        /// </summary>
        private static int _nextTemporaryId;

        #endregion

        #region Public & Internal Methods and Constructors

        /// <summary>
        /// Initializes a new instance of the Message class.
        /// </summary>
        /// <param name="content">Message body.</param>
        /// <param name="userDefined">User-defined name-value pairs; can be null.</param>
        public Message(string content, Dictionary<string, string> userDefined = null)
        {
            using (Log.DebugMethod("content=" + content + ", userDefined=" + userDefined, ".ctor"))
            {
                // The same defaults used during deserialization are applied here, so both paths
                // start with Status New and an empty failure reason.
                this.OnDeserializing(default(StreamingContext));

                this.Content = ThrowIf.ParamNull(content, "content");
                // Interlocked keeps IDs unique across threads; the first message gets 1.
                this.TemporaryId = Interlocked.Increment(ref _nextTemporaryId);
                this.UserDefined = userDefined;
            }
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(Message other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Identity is the temporary ID only, so two instances with the same ID compare equal
            // even when their content differs.
            return this.TemporaryId == other.TemporaryId;
        }

        /// <summary>
        /// Indicates whether two entity objects are equal.
        /// </summary>
        /// <param name="left">First entity object to compare.</param>
        /// <param name="right">Second entity object to compare.</param>
        public static bool operator ==(Message left, Message right)
        {
            // object.Equals handles nulls on both sides before calling the overridden Equals.
            return object.Equals(left, right);
        }

        /// <summary>
        /// Indicates whether two entity objects are different.
        /// </summary>
        /// <param name="left">First entity object to compare.</param>
        /// <param name="right">Second entity object to compare.</param>
        public static bool operator !=(Message left, Message right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>
        /// Marks the message as posted.
        /// </summary>
        /// <param name="projectId">Project ID where the message was posted.</param>
        /// <param name="queueName">Queue name where the message was posted.</param>
        internal void MarkPosted(string projectId, string queueName)
        {
            ThrowIf.ParamNull(projectId, "projectId");
            ThrowIf.ParamNull(queueName, "queueName");

            // Posting is allowed only once, from New.
            if (this.Status != StatusType.New)
            {
                throw new InvalidOperationException(string.Format("Invalid message status transition: {0} ==> Posted", this.Status));
            }

            this.PostedOn = DateTime.UtcNow;
            this.ProjectId = projectId;
            this.QueueName = queueName;
            this.Status = StatusType.Posted;
        }

        /// <summary>
        /// Marks the message as sending.
        /// </summary>
        internal void MarkSending()
        {
            // Sending may start from Posted or as a retry after Failed.
            if (this.Status != StatusType.Posted && this.Status != StatusType.Failed)
            {
                throw new InvalidOperationException(string.Format("Invalid message status transition: {0} ==> Sending", this.Status));
            }

            this.Status = StatusType.Sending;
        }

        /// <summary>
        /// Marks the message as sent.
        /// </summary>
        /// <param name="permanentId">Permanent unique message ID on the queue.</param>
        internal void MarkSent(string permanentId)
        {
            ThrowIf.ParamNull(permanentId, "permanentId");

            // Sent is reachable only from Sending, so a permanent ID is set exactly once on a
            // successful send.
            if (this.Status != StatusType.Sending)
            {
                throw new InvalidOperationException(string.Format("Invalid message status transition: {0} ==> Sent", this.Status));
            }

            this.PermanentId = permanentId;
            this.SentOn = DateTime.UtcNow;
            this.Status = StatusType.Sent;
        }

        /// <summary>
        /// Marks the message as transiently failed.
        /// </summary>
        /// <param name="reason">Reason for delivery failure.</param>
        internal void MarkFailed(string reason)
        {
            ThrowIf.ParamNull(reason, "reason");

            // A message that is New or already Sent can never become Failed.
            if (this.Status != StatusType.Posted &&
                this.Status != StatusType.Sending &&
                this.Status != StatusType.Failed)
            {
                throw new InvalidOperationException(string.Format("Invalid message status transition: {0} ==> Failed", this.Status));
            }

            // The count grows across retries and is never reset, even by a later send.
            this.FailedCount++;
            this.LastFailedOn = DateTime.UtcNow;
            this.LastFailedResponse = reason;
            this.Status = StatusType.Failed;
        }

        #endregion Public & Internal Methods and Constructors

        #region Public & Protected Methods

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this object.</param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return ReferenceEquals(this, obj) || Equals(obj as Message);
        }

        /// <summary>
        /// Returns the hash code for this entity object.
        /// </summary>
        public override int GetHashCode()
        {
            // Matches Equals, which compares only TemporaryId.
            return this.TemporaryId;
        }

        /// <summary>
        /// Returns a culture-independent string representation of this object.
        /// </summary>
        public override string ToString()
        {
            return
                "{Message: Content=" + this.Content + ", PostedOn=" + string.Format("{0:HH:mm:ss ffff}", this.PostedOn) + ", PermanentId=" + this.PermanentId + ", LastFailedResponse=" + this.LastFailedResponse + ", " +
                "Status=" + this.Status + ", TemporaryId=" + this.TemporaryId + ", UserDefined=" + this.UserDefined + "}";
        }

        #endregion Public & Protected Methods

        #region Serialization Methods

        /// <summary>
        /// Is called by the framework after deserialization.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            using (Log.DebugMethod("context=" + context, "OnDeserialized"))
            {
                // Keep new state seen but not seen again on next deserialization.
                // Raised by compare-and-swap, so a constructor's increment on another thread is
                // never rolled back.
                int seen;
                while ((seen = _nextTemporaryId) < this.TemporaryId + 1 &&
                       Interlocked.CompareExchange(ref _nextTemporaryId, this.TemporaryId + 1, seen) != seen) { }

                // Validate external state; very basic validation.
                if (this.Content == null ||
                    this.FailedCount < 0 ||
                    this.Status == StatusType.Failed && this.FailedCount == 0 ||
                    this.LastFailedOn != null && (this.Status == StatusType.New || this.Status == StatusType.Posted) ||
                    this.LastFailedOn == null && this.Status == StatusType.Failed ||
                    this.LastFailedResponse == null ||
                    this.PermanentId == null && this.Status == StatusType.Sent ||
                    this.PermanentId != null && this.Status != StatusType.Sent ||
                    this.PostedOn == null && this.Status != StatusType.New ||
                    this.PostedOn != null && this.Status == StatusType.New ||
                    this.ProjectId == null && this.Status != StatusType.New ||
                    this.ProjectId != null && this.Status == StatusType.New ||
                    this.QueueName == null && this.Status != StatusType.New ||
                    this.QueueName != null && this.Status == StatusType.New ||
                    this.SentOn == null && this.Status == StatusType.Sent ||
                    this.SentOn != null && this.Status != StatusType.Sent ||
                    !Enum.IsDefined(typeof(StatusType), this.Status) ||
                    this.TemporaryId < 0)
                {
                    throw new InvalidOperationException("Invalid object state after deserialization");
                }
            }
        }

        /// <summary>
        /// Is called by the framework during deserialization.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            using (Log.DebugMethod("context=" + context, "OnDeserializing"))
            {
                // Initialize state that has default value.
                this.LastFailedResponse = string.Empty;
                this.Status = StatusType.New;
            }
        }

        #endregion Serialization Methods

        #region Public & Internal Types

        /// <summary>
        /// Possible values of Status member.
        /// </summary>
        public enum StatusType
        {
            /// <summary>
            /// Message is created in memory but not posted to queue yet.
            /// </summary>
            New,

            /// <summary>
            /// Message is posted on a queue and to be sent; might or might not be visible to receivers.
            /// </summary>
            Posted,

            /// <summary>
            /// Message is posted on a queue and is being sent now; has been received by the receivers.
            /// </summary>
            Sending,

            /// <summary>
            /// Message is posted on a queue and has been successfully sent to at least one receiver.
            /// </summary>
            Sent,

            /// <summary>
            /// Message is posted on a queue, but failed once or more times to be sent and might be re-sent.
            /// </summary>
            Failed
        }

        #endregion Public & Internal Types
    }
}
