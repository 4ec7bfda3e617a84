/*
 * Holds one queue's identity, message format, owning client and user-defined headers, and turns
 * topic calls into client calls for that queue. Reads, queue information and deletion go straight
 * to the client. Every post overload funnels into the PostMessagesAsync that takes Message
 * objects, which validates the batch and hands non-empty batches to the subclass's
 * OnPostMessagesAsync. Headers are stored under normalized names in a concurrent dictionary and
 * exposed only through a read-only view. The type serializes as a data contract: construction and
 * deserialization share one initialization step, and a validity check runs after deserialization.
 * Every public operation throws once the topic is disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL.Common;

namespace Taldevia.PCL.Core.Client
{
    /// <summary>Manipulate a Taldevia topic.</summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(Buffered.BufferedTopic))] //WCF Bug: you cannot assign to a data member of type 'Taldevia.PCL.Core.Client.AbstractTopic'
    internal abstract class AbstractTopic : IDisposable
    {
        /// <summary>
        /// The owning client is serialized as part of the topic and must be non-null after
        /// deserialization.
        /// </summary>
        [DataMember(Name = "Client")]
        private readonly AbstractClient _client;
        [DataMember(Name = "Id")]
        private readonly TopicId _id;
        [DataMember(Name = "MessageFormat")]
        private readonly RestApi.Media.MessageFormat _messageFormat;
        /// <summary>
        /// Not readonly because the OnDeserializing callback assigns it. Keys are always stored in
        /// normalized form (trimmed, lower-case, prefixed), so every lookup must go through the
        /// same conversion.
        /// </summary>
        [DataMember(Name = "Headers")]
        private ConcurrentDictionary<string, string> _headers;

        /// <summary>
        /// One logger shared by all topic instances, named after this type.
        /// </summary>
        private readonly static Core.Logging.LogHelper Log = new Logging.LogHelper(typeof(AbstractTopic).FullName);

        /// <summary>
        /// A live view over another dictionary, not a copy. Reads pass straight through, so header
        /// changes made later show up in a view obtained earlier. Every mutating member throws
        /// NotSupportedException, and since the mutators are explicit interface implementations on
        /// a private class, callers only reach them through IDictionary.
        /// </summary>
        private sealed class ReadOnlyDictionary<TKey, TValue> : IDictionary<TKey, TValue>
        {
            private readonly IDictionary<TKey, TValue> _dictionary;

            public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
            {
                _dictionary = dictionary;
            }

            /// <summary>
            /// Reading a missing key throws KeyNotFoundException, as the wrapped dictionary does.
            /// </summary>
            TValue IDictionary<TKey, TValue>.this[TKey key]
            {
                get { return _dictionary[key]; }
                set { throw ReadOnlyException(); }
            }

            void IDictionary<TKey, TValue>.Add(TKey key, TValue value) { throw ReadOnlyException(); }
            void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) { throw ReadOnlyException(); }
            void ICollection<KeyValuePair<TKey, TValue>>.Clear() { throw ReadOnlyException(); }
            public bool Contains(KeyValuePair<TKey, TValue> item) { return _dictionary.Contains(item); }
            public bool ContainsKey(TKey key) { return _dictionary.ContainsKey(key); }
            public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) { _dictionary.CopyTo(array, arrayIndex); }
            public int Count { get { return _dictionary.Count; } }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
            public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() { return _dictionary.GetEnumerator(); }
            public bool IsReadOnly { get { return true; } }
            public ICollection<TKey> Keys { get { return _dictionary.Keys; } }
            bool IDictionary<TKey, TValue>.Remove(TKey key) { throw ReadOnlyException(); }
            bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) { throw ReadOnlyException(); }
            public bool TryGetValue(TKey key, out TValue value) { return _dictionary.TryGetValue(key, out value); }
            public ICollection<TValue> Values { get { return _dictionary.Values; } }

            /// <summary>
            /// Shared by all mutators so that each one throws the same NotSupportedException.
            /// </summary>
            private static Exception ReadOnlyException()
            {
                return new NotSupportedException("This dictionary is read-only");
            }
        }

        /// <summary>Occurs when the number of messages in the queue is changing. The number of messages in the queue is change
        /// by certain API calls of this <see cref="AbstractTopic"/>, or when other clients calll the Taldevia API. The number of 
        /// messages may stay the same, or change to zero, or be inclusively between zero and the current number of
        /// messages.</summary>
        public event EventHandler<RestApi.StatusChangedEventArgs> StatusChanged;
        protected AbstractClient Client { get { return _client; } }
        /// <summary>Gets the user-defined headers this <see cref="AbstractTopic"/> will use on the next post messages call.
        /// To modify these, use <see cref="AddHeader(string, string)" />, <see cref="RemoveHeader(string)" />, and <see cref="ClearHeaders()"/>.</summary>
        public IDictionary<string, string> Headers { get { return new ReadOnlyDictionary<string,string>(_headers); } }
        /// <summary>
        /// Supplies ProjectId and QueueName, which every client call below uses to address the
        /// queue.
        /// </summary>
        internal TopicId Id { get { return _id; } }
        /// <summary>Gets a value indicating if this <see cref="AbstractTopic"/> has been disposed.</summary>
        protected bool IsDisposed { get; private set; }
        /// <summary>Gets the media type of the messages in this topic.</summary>
        public RestApi.Media.MessageFormat MessageFormat { get { return _messageFormat; } }
        /// <summary>Gets the ProjectId of this topic, see <see cref="AbstractTopic(TopicId, AbstractClient, RestApi.Media.MessageFormat)"/>.</summary>
        public string ProjectId { get { return Id.ProjectId; } }
        /// <summary>Gets the name of the topic referred to by this <see cref="AbstractTopic"/>.</summary>
        public string QueueName { get { return Id.QueueName; } }

        protected AbstractTopic(TopicId topicId, AbstractClient taldeviaClient, RestApi.Media.MessageFormat messageFormat)
        {
            using (Log.DebugMethod(string.Format("topicId={0}, taldeviaClient={1}, messageFormat={2}", topicId, taldeviaClient, messageFormat)))
            {
                // Data-contract deserialization creates instances without running constructors or
                // field initializers. The headers dictionary is therefore created in the
                // OnDeserializing callback, and the constructor calls that same callback so both
                // paths start from an empty dictionary.
                OnDeserializing(default(StreamingContext));

                _client = taldeviaClient;
                _id = topicId;
                _messageFormat = messageFormat;
            }
        }

        /// <summary>Releases resources used by the object.</summary>
        public void Dispose()
        {
            // IsDisposed is set only after Dispose(true) returns. An override still sees the topic
            // as live while it releases resources, and if it throws, the topic stays marked
            // undisposed. Each call to Dispose runs Dispose(true) again.
            Dispose(true);
            GC.SuppressFinalize(this);
            IsDisposed = true;
        }

        /// <summary>Adds a header to be passed through on the next post message call. This header is always included in all future calls until removed using <see cref="RemoveHeader(string)"/> or <see cref="ClearHeaders()"/>.</summary>
        /// <param name="name">The name of the user-defined header.</param>
        /// <param name="value">The value of the user-defined header.</param>
        /// <exception cref="System.ObjectDisposedException" />
        /// <exception cref="ArgumentNullException" />
        public void AddHeader(string name, string value)
        {
            using (Log.DebugMethod("name=" + name + ", value=" + value))
            {
                // The disposed check comes before argument validation, so a disposed topic reports
                // ObjectDisposedException even when the arguments are also bad.
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                ThrowIf.ParamNullOrWhiteSpace(name, "name");
                ThrowIf.ParamNull(value, "value");

                // Example: name " Trace-Id " is stored as "pds-trace-id". Adding the same name
                // again replaces its value rather than adding a second entry.
                var headerName = ToTaldeviaHeaderName(name);
                _headers.AddOrUpdate(headerName, value, (k, v) => value);
            }
        }

        /// <summary>Removes all user-defined headers added by <see cref="AddHeader(string, string)"/>.</summary>
        /// <exception cref="System.ObjectDisposedException" />
        public void ClearHeaders()
        {
            using (Log.DebugMethod())
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                _headers.Clear();
            }
        }

        /// <summary>Asynchronously deletes the queue associated with this topic.</summary>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        /// <returns>Returns a task that completes when the operation completes. If successfull, the result is the value
        /// reported by the client for the delete. If unsuccessful an exceptio describing the error is thrown.</returns>
        /// <exception cref="System.OperationCanceledException">If the operation was cancelled.</exception>
        public async Task<bool> DeleteQueueAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod())
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context, so a caller that blocks on the task does not deadlock waiting for it.
                return await
                    Client.DeleteQueueAsync(ProjectId, QueueName, cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>Asynchronously gets an existing message by its ID. If the ID is not found, returns null. If successful,
        /// the result will be the message matching the ID. If unsuccessful for any reason, the task will be in a faulted 
        /// state and an exception thrown describing the error.</summary>
        /// <param name="messageId">The ID of the message to find.</param>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        /// <returns>Returns a task that completes when the operation completes. If successfull, the result is the message
        /// matching the ID. If unsuccessful an exceptio describing the error is thrown.</returns>
        /// <exception cref="System.OperationCanceledException">If the operation was cancelled.</exception>
        public async Task<RestApi.Message> GetMessageAsync(string messageId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // messageId is not validated here; it goes to the client unchanged.
            using (Log.DebugMethod("messageId=" + messageId))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                return await
                    Client.GetMessageAsync(ProjectId, QueueName, messageId, cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>Asynchronously gets information about the queue.</summary>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        /// <returns>Returns a task that completes when the operation completes. If successfull, the result is the queue information. If unsuccessful an exceptio describing the error is thrown.</returns>
        /// <exception cref="System.OperationCanceledException">If the operation was cancelled.</exception>
        public async Task<QueueInfo> GetQueueInfoAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (Log.DebugMethod())
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                // Same pattern as the other read calls: disposal check, then a direct client call
                // for this project and queue.
                return await 
                    Client.GetQueueInfoAsync(ProjectId, QueueName, cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>Posts one message. This method is equivalent to calling <see cref="PostMessagesAsync(IList{Message}, CancellationToken)"/>
        /// passing one message. If successful, the result is the posted message. If unsuccessful for any reason, 
        /// the result will be a faulted state and an exception thrown describing the error.</summary>
        /// <param name="content">The content of the message to be posted.</param>
        /// <param name="userDefined">Optional user-defined values of the message.</param>
        /// <param name="cancellationToken">Optional cancellation token. Note that cancelling the cancellation <b>does not</b>
        /// actually cancel the post. However, if is the method throws an OperationCancelledException.</param>
        /// <exception cref="System.ObjectDisposedException" />
        /// <exception cref="ArgumentNullException" />
        public Task<RestApi.Message> PostMessageAsync(string content, Dictionary<string, string> userDefined = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // This overload is not async, so the disposed check throws directly to the caller
            // instead of faulting the returned task.
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().FullName);

            // A null userDefined is passed through to the Message constructor as is.
            return PostMessageAsync(new RestApi.Message(content, userDefined), cancellationToken);
        }

        /// <summary>Asynchronously posts one message to Taldevia. This method is equivalent to calling <see cref="PostMessagesAsync(IList{Message}, CancellationToken)"/>
        /// passing one message. If successful, the result is the posted message. If unsuccessful for any reason, 
        /// the result will be a faulted state and an exception thrown describing the error.</summary>
        /// <param name="message">The message to be posted.</param>
        /// <param name="cancellationToken">Optional cancellation token. Note that cancelling the cancellation <b>does not</b>
        /// actually cancel the post. However, if is the method throws an OperationCancelledException.</param>
        /// <returns>If successful, the result is the posted message. If unsuccessful for any reason, 
        /// the result will be a faulted state and an exception thrown describing the error.</returns>
        /// <exception cref="System.ObjectDisposedException" />
        /// <exception cref="ArgumentNullException" />
        public async Task<RestApi.Message> PostMessageAsync(RestApi.Message message, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().FullName);
            ThrowIf.ParamNull(message, "message");

            // PostMessagesAsync returns the same list it received, so Single yields the very
            // Message object passed in, as updated by the subclass's post.
            return (
                await PostMessagesAsync(new[] { message }, cancellationToken)
                .ConfigureAwait(false)
                )
                .Single();
        }

        /// <summary>Posts messages to the Taldevia cloud. The operation may fail if there is a authorization error, the Topic 
        /// has already been deleted, or some error on the Taldevia infrastructure. If successful, the result is an <see cref="IList{Message}"/>
        /// of the posted messages (in the same order they were posted). If unsuccessful for any reason, the result
        /// will be a faulted state and an exception thrown describing the error.</summary>
        /// <param name="messages">The contents of the messages to be posted.</param>
        /// <param name="cancellationToken">Optional cancellation token. Note that cancelling the cancellation <b>does not</b>
        /// actually cancel the post. However, if is the method throws an OperationCancelledException.</param>
        /// <exception cref="System.ObjectDisposedException" />
        /// <exception cref="ArgumentNullException" />
        public Task<IList<RestApi.Message>> PostMessagesAsync(IList<string> messages, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Not async: disposal and argument errors are thrown synchronously, and the empty case
            // returns an already-completed task.
            using (Log.DebugMethod())
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);
                ThrowIf.ParamNull(messages, "messages");

                IList<RestApi.Message> list;
                // Each string becomes a Message with no user-defined values. An
                // ArgumentNullException raised while building them is rethrown as
                // ArgumentException naming messages.
                try { list = messages.Select(message => new RestApi.Message(message, null)).ToList(); }
                catch (ArgumentNullException) { throw new ArgumentException(Properties.Resources.OneOrMoreElementsIsNull, "messages"); }

                // Don't even bother to post an empty list.
                if (list.Count == 0) return Task.FromResult(list);

                if (list.Contains(null))
                    throw new ArgumentException(Properties.Resources.OneOrMoreElementsIsNull, "messages");
                // Forwards to the Message overload, which repeats the checks and performs the
                // post.
                return PostMessagesAsync(list, cancellationToken);
            }
        }
        /// <summary>Asynchronously posts messages to the Taldevia cloud. The operation may fail if there is a authorization error, the Topic 
        /// has already been deleted, or some error on the Taldevia infrastructure. If successful, the result is an <see cref="IList{Message}"/>
        /// of the posted messages (in the same order they were posted). If unsuccessful for any reason, the result
        /// will be a faulted state and an exception thrown describing the error.</summary>
        /// <param name="messages">The messages to be posted.</param>
        /// <param name="cancellationToken">Optional cancellation token. Note that cancelling the cancellation <b>does not</b>
        /// actually cancel the post. However, if is the method throws an OperationCancelledException.</param>
        /// <exception cref="System.ObjectDisposedException" />
        /// <exception cref="ArgumentNullException" />
        public async Task<IList<RestApi.Message>> PostMessagesAsync(IList<RestApi.Message> messages, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The log text is built before the null check, so it handles a null list itself.
            using (Log.DebugMethod("messages=[" + (messages == null ? "null" : string.Format("Count={0:#,0}", messages.Count)) + "], ProjectId=" + ProjectId + ", QueueName=" + QueueName + ")"))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);
                ThrowIf.ParamNull(messages, "messages");
                // A single null element rejects the whole batch before anything is posted.
                if (messages.Contains(null))
                    throw new ArgumentException(Properties.Resources.OneOrMoreElementsIsNull, "messages");
                // An empty list skips OnPostMessagesAsync entirely and is returned unchanged, so
                // subclasses never receive an empty batch.
                if (messages.Any())
                    await OnPostMessagesAsync(messages, cancellationToken)
                        .ConfigureAwait(false);

                // Returns the caller's own list object, not a copy. Any state OnPostMessagesAsync
                // sets on the messages is visible through it.
                return messages;
            }
        }

        /// <summary>Removes a header added by <see cref="AddHeader(string, string)"/>.</summary>
        /// <param name="name">The name of the header to remove.</param>
        /// <returns>True if the header was found and removed.</returns>
        /// <exception cref="System.ObjectDisposedException" />
        /// <exception cref="ArgumentNullException" />
        public bool RemoveHeader(string name)
        {
            using (Log.DebugMethod("name=" + name))
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);

                ThrowIf.ParamNullOrWhiteSpace(name, "name");
                string removed;
                // The name is normalized the same way as in AddHeader, so "Trace-Id" removes the
                // entry stored as "pds-trace-id". Returns false when no such entry exists.
                return _headers.TryRemove(ToTaldeviaHeaderName(name), out removed);
            }
        }

        /// <summary>Releases resources used by the object.</summary>
        /// <param name="disposing">True if the topic is being <see cref="Dispose()"/>'ed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The base implementation only logs; subclasses override it to release their own
            // resources.
            using (Log.DebugMethod("disposing=" + disposing))
            { }
        }

        /// <summary>Called when posting a list of one or more messages to the topic.</summary>
        /// <param name="messages">The list of messages to post.</param>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        protected abstract Task OnPostMessagesAsync(IList<RestApi.Message> messages, CancellationToken cancellationToken);

        /// <summary>Returns a string describing this instance.</summary>
        /// <returns>A <see cref="T:System.String"/> describing the headers count, ID, disposed state and message format.</returns>
        public override string ToString()
        {
            // Reads the count through the Headers view and does not check disposal, so it still
            // works after Dispose.
            return string.Format("{{AbstractTopic: Headers=[Count={0}], Id={1}, IsDisposed={2}, MessageFormat={3}}}", Headers.Count, Id, IsDisposed, MessageFormat);
        }

        /// <summary>
        /// Runs after all members are read. A missing client, headers or ID, or a format value
        /// outside the enum, makes the whole deserialization fail with InvalidOperationException.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            using (Log.DebugMethod("context=" + context))
            {
                if (_client == null || _headers == null || _id == null || !Enum.IsDefined(typeof(RestApi.Media.MessageFormat), _messageFormat))
                    throw new InvalidOperationException("Invalid object state after deserialization");
            }
        }

        /// <summary>
        /// Runs before members are read, so an empty dictionary is in place even when the
        /// serialized form has no Headers element.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            using (Log.DebugMethod("context=" + context))
            {
                _headers = new ConcurrentDictionary<string, string>();
            }
        }

        /// <summary>
        /// messages must be non-null whenever a handler is attached, since its Count is logged.
        /// </summary>
        internal void RaiseStatusChangedEvent(IList<RestApi.Message> messages)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot cause a NullReferenceException.
            var handler = StatusChanged;
            if (handler == null) return;
            using (Log.DebugScope(string.Format("Topic.StatusChanged callback(s) with {0} message(s)", messages.Count)))
            {
                // A handler exception is logged and swallowed, so subscriber faults never
                // propagate to the code raising the event. With several subscribers, handlers
                // after the failing one are not called. An attached debugger breaks at this point.
                try { handler(this, new RestApi.StatusChangedEventArgs(messages)); }
                catch (Exception ex)
                {
                    Log.Warn("Uncaught exception in client's StatusChanged event handler:");
                    Log.Warn(ex);
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                }
            }
        }

        /// <summary>
        /// Example: "  X-Count " becomes "pds-x-count", and "PDS-Foo" becomes "pds-foo" without a
        /// second prefix. Lower-casing happens before the prefix test, which makes the test
        /// case-insensitive. The name must be non-null, and callers validate it first.
        /// </summary>
        private static string ToTaldeviaHeaderName(string name)
        {
            name = name.Trim().ToLowerInvariant();
            if (!name.StartsWith("pds-"))
                name = "pds-" + name;
            return name;
        }
    }
}
