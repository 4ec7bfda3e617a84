/*
 * Buffers a topic's messages in memory until the client's consumer sends them. Posting goes
 * through Enqueue, which marks messages posted, appends them, keeps the list sorted oldest-first
 * by PostedOn, raises status events and wakes the consumer; Dequeue then takes messages from the
 * front. QueuedCount, QueuedBytes and OldestTimestamp expose the buffer's size and age. Clear and
 * Dispose mark everything still queued as failed and report it. The list and the updates to
 * QueuedBytes are guarded by the list's SyncRoot lock, and because the queue is the only data
 * member, QueuedBytes is recomputed after deserialization.
 */
namespace Taldevia.PCL.Core.Client.Buffered
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Threading.Tasks;
    using Taldevia.PCL.Core.Logging;
    using Taldevia.PCL.Core.RestApi;
    using Taldevia.PCL.Core.RestApi.Media;

    /// <summary>
    /// Topic publisher for writing messages to a Message Queue.
    /// </summary>
    [DataContract(IsReference = true)]
    internal sealed class BufferedTopic : AbstractTopic
    {
        #region AbstractTopic implementation

        /// <summary>
        /// Immediately send messages to queue.
        /// </summary>
        /// <param name="messages">Messages to post.</param>
        /// <param name="cancellationToken">Task cancellation token.</param>
        /// <returns>Task that processes the enqueuing.</returns>
        protected override Task OnPostMessagesAsync(IList<Message> messages, CancellationToken cancellationToken)
        {
            // Posting only buffers: messages are enqueued on the calling thread and a completed
            // task is returned, so the await finishes before anything reaches the server.
            Enqueue(messages);
            return Task.FromResult<object>(null);
        }

        #endregion

        #region BufferedTopic-specific implementation

        /// <summary>
        /// Instance buffered client instance hosting this producer.
        /// </summary>
        private BufferedClient BufferedClient => (BufferedClient) Client;

        /// <summary>
        /// Get the timestamp of the oldest <see cref="RestApi.Message.StatusType.Posted"/> message, or time of instantiation if no messages are available.
        /// </summary>
        internal DateTime OldestTimestamp
        {
            get
            {
                // Only Posted messages count; if none are queued the result is DateTime.UtcNow, so
                // an empty buffer reads as just now. Example: posted messages at 10:00:01 and
                // 10:00:03 give 10:00:01.
                lock (((ICollection) _messageQueue).SyncRoot)
                    return _messageQueue
                        .Where(message => message.Status == Message.StatusType.Posted)
                        .Select(message => message.PostedOn.Value)
                        .DefaultIfEmpty(DateTime.UtcNow).Min();
            }
        }

        /// <summary>
        /// Get the total queued bytes currently buffered by this topic.
        /// </summary>
        internal long QueuedBytes { get; private set; }

        /// <summary>
        /// Get the total count currently buffered by this topic to be sent on the next batch.
        /// </summary>
        internal int QueuedCount
        {
            get
            {
                // Locked so the count agrees with concurrent Enqueue and Dequeue calls.
                lock (((ICollection) _messageQueue).SyncRoot)
                    return _messageQueue.Count;
            }
        }

        private static readonly LogHelper Log = new LogHelper(typeof(BufferedTopic).FullName);

        //NOTE: don't change the serialized name.
        [DataMember(Name = "MessageQueue")]
        private List<Message> _messageQueue;

        /// <summary>
        /// Internal constructor, manually called by the client.
        /// </summary>
        /// <param name="topicId">Fully-qualified topic name.</param>
        /// <param name="bufferedClient">Message Queue client.</param>
        /// <param name="messageFormat">Client message format.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="topicId"/> or <paramref name="bufferedClient"/> is null.</exception>
        internal BufferedTopic(TopicId topicId, BufferedClient bufferedClient, MessageFormat messageFormat) : base(topicId, bufferedClient, messageFormat)
        {
            using (Log.DebugMethod($"{nameof(topicId)}={topicId}, {nameof(bufferedClient)}={bufferedClient}, {nameof(messageFormat)}={messageFormat}"))
            {
                // Make sure everything has been initialized properly.
                OnDeserializing(default(StreamingContext));
            }
        }

        /// <summary>
        /// Clear all queued messages for this topic and raise necessary events.
        /// </summary>
        internal void Clear()
        {
            using (Log.DebugMethod())
            {
                // Messages are collected under the lock, but their event is raised after the lock
                // is released, so subscriber code does not run while the queue is locked.
                var failedMessages = new List<Message>();

                // Clear the queue while we're holding the lock.
                lock (((ICollection) _messageQueue).SyncRoot)
                {
                    Log.Debug(_messageQueue.Count > 0, "Discarding {0} unsent message(s) from topic: {1}", _messageQueue.Count, Id);
                    foreach (var message in _messageQueue)
                    {
                        // Each message is marked failed before removal, so the status event
                        // reports it as discarded.
                        message.MarkFailed("Message discarded");
                        failedMessages.Add(message);
                    }
                    _messageQueue.Clear();
                    // The byte total is reset along with the list, keeping QueuedBytes equal to
                    // the summed content length of the queued messages.
                    QueuedBytes = 0;
                }

                // Raise event for failed/discarded messages if any.
                if (failedMessages.Count > 0) RaiseStatusChangedEvent(failedMessages);
            }
        }

        /// <summary>
        /// Dequeue messages in a thread-safe manner.  If none available, an empty enumerable will be returned without blocking.
        /// </summary>
        /// <param name="maxCount">Maximum count to return.</param>
        /// <returns>Enumerable of messages to send.  May be empty but will never be null.</returns>
        /// <remarks>May be called by multiple worker threads.</remarks>
        internal IEnumerable<Message> Dequeue(int maxCount)
        {
            using (Log.DebugMethod($"{nameof(maxCount)}={maxCount:#,0} messages"))
            {
                lock (((ICollection) _messageQueue).SyncRoot)
                {
                    // Clamps the request to the range 0 through Count: a maxCount of -3 takes
                    // nothing, and 100 with 40 queued takes all 40. Taking from index 0 returns
                    // the earliest-posted messages first, because Enqueue keeps the list sorted
                    // that way.
                    var getCount = Math.Min(_messageQueue.Count, Math.Max(0, maxCount));
                    // GetRange copies the references before RemoveRange, so the returned list is
                    // independent of the queue.
                    var getRange = _messageQueue.GetRange(0, getCount);
                    _messageQueue.RemoveRange(0, getCount);
                    foreach (var message in getRange) QueuedBytes -= message.Content.Length;
                    // Floors the total at zero so the subtraction cannot leave a negative byte
                    // count.
                    QueuedBytes = Math.Max(0, QueuedBytes);
                    // Returned from inside the lock but as a separate list, so callers can
                    // enumerate it without holding the lock.
                    return getRange;
                }
            }
        }

        /// <summary>
        /// Enqueue one or more messages in a thread-safe manner.  Raises status events for the messages marked as posted.
        /// </summary>
        /// <param name="messages">Messages to enqueue.</param>
        /// <remarks>May be called from multiple worker threads.</remarks>
        internal void Enqueue(IList<Message> messages)
        {
            // messages must not be null: the log text tolerates null but the loop below does not.
            using (Log.DebugMethod($"{nameof(messages)}={(messages == null ? "(null)" : $"[{nameof(messages.Count)}={messages.Count:#,0}]")}"))
            {
                // Collects the messages marked posted in the loop; only these are reported in the
                // status event.
                IList<Message> postedMessages = new List<Message>();

                lock (((ICollection) _messageQueue).SyncRoot)
                {
                    foreach (var message in messages)
                    {
                        // Messages already Failed are still buffered but keep their status and are
                        // not reported; every other message is stamped with this topic's project
                        // and queue.
                        if (message.Status != Message.StatusType.Failed)
                        {
                            message.MarkPosted(ProjectId, QueueName);
                            postedMessages.Add(message);
                        }
                        _messageQueue.Add(message);
                        // Each message counts as its Content.Length, matching the subtraction in
                        // Dequeue.
                        QueuedBytes += message.Content.Length;
                    }
                    // Re-sorted on every call, so index 0 holds the earliest PostedOn and messages
                    // without one go to the end. List.Sort is not stable, so messages with equal
                    // timestamps may change relative order.
                    _messageQueue.Sort(OrderByPostedOnAsc.Default);
                }

                // Raise event for posted messages if any.
                if (postedMessages.Count > 0) RaiseStatusChangedEvent(postedMessages);

                // Tell the consumer thread there's new messages to publish
                BufferedClient.SignalNewMessagesEvent();
            }
        }

        /// <summary>
        /// Orders by PostedOn ascending, placing null messages or messages with no PostedOn after
        /// those that have one.
        /// </summary>
        private sealed class OrderByPostedOnAsc : IComparer<Message>
        {
            public static OrderByPostedOnAsc Default => InstanceHolder.Value;

            /// <summary>
            /// Lazy creates one shared comparer on first use, and is thread-safe by default.
            /// </summary>
            private static readonly Lazy<OrderByPostedOnAsc> InstanceHolder = new Lazy<OrderByPostedOnAsc>(() => new OrderByPostedOnAsc());

            public int Compare(Message x, Message y)
            {
                // Example: x posted at 10:00:02 against y posted at 10:00:01 gives a positive
                // value, so y sorts first; x without PostedOn against y with one returns 1,
                // placing x later.
                if ((x?.PostedOn == null && y?.PostedOn == null)
                    || ReferenceEquals(x, y))
                {
                    // Both null or same references.
                    return 0;
                }

                if (x?.PostedOn == null) return 1;
                if (y?.PostedOn == null) return -1;

                return x.PostedOn.Value.CompareTo(y.PostedOn.Value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Dispose managed/unmanaged resources, if any.
        /// </summary>
        /// <param name="disposing">True of disposing, false if shutting down.</param>
        protected override void Dispose(bool disposing)
        {
            using (Log.DebugMethod($"{nameof(disposing)}={disposing}"))
            {
                // Same discard as Clear, but logged as a warning because unsent messages are lost
                // at disposal.
                var failedMessages = new List<Message>();

                // Clear the queue while we're holding the lock.
                lock (((ICollection) _messageQueue).SyncRoot)
                {
                    Log.Warn(_messageQueue.Count > 0, "Discarding {0} unsent message(s) from topic: {1}", _messageQueue.Count, Id);
                    foreach (var message in _messageQueue)
                    {
                        message.MarkFailed("Message discarded");
                        failedMessages.Add(message);
                    }
                    _messageQueue.Clear();
                    QueuedBytes = 0;
                }

                // Raise event for failed/discarded messages if any.
                if (failedMessages.Count > 0) RaiseStatusChangedEvent(failedMessages);

                // Always call into the base method.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Convert to a useful string.
        /// </summary>
        public override string ToString()
        {
            // Monitor locks are reentrant, so reading OldestTimestamp and QueuedCount, which take
            // the same lock, works on this thread and gives one consistent snapshot.
            lock (((ICollection) _messageQueue).SyncRoot)
                return
                    $"{{{nameof(BufferedTopic)}: MessageQueue=[{nameof(_messageQueue.Count)}={_messageQueue.Count}], " +
                    $"{nameof(OldestTimestamp)}={OldestTimestamp:HH:mm:ss ffff}, " +
                    $"{nameof(QueuedBytes)}={QueuedBytes}, " +
                    $"{nameof(QueuedCount)}={QueuedCount}, {base.ToString()}}}";
        }

        #endregion

        #region OnDeserializing and OnDeserialized

        /// <summary>
        /// Initialize things prior to deserialization.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            using (Log.DebugMethod($"{nameof(context)}={context}"))
            {
                // Runs before deserialization and from the constructor, so the list exists even
                // when the data lacks MessageQueue, and a new topic starts empty.
                _messageQueue = new List<Message>();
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
                if (_messageQueue == null) throw new InvalidOperationException("Invalid object state after deserialization");

                lock (((ICollection) _messageQueue).SyncRoot)
                {
                    foreach (var message in _messageQueue)
                    {
                        // QueuedBytes is not a data member, so it starts at zero and is rebuilt
                        // from the restored messages' content lengths.
                        QueuedBytes += message.Content.Length;
                    }
                }
            }
        }

        #endregion
    }
}
