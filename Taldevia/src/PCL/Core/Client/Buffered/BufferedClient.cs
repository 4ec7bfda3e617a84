/*
 * Client variant that buffers messages instead of sending them on the caller's thread. Its topics
 * are BufferedTopic instances that queue posted messages, and a MessageConsumer built from the
 * options, topic dictionary and REST API drains them. Topics wake the consumer through
 * SignalNewMessagesEvent, while pause, resume and flush are forwarded to the consumer as a flag
 * and two wait-handle events. The consumer is not a data member, so it is rebuilt after
 * deserialization, and on dispose it is shut down before the base client.
 */
namespace Taldevia.PCL.Core.Client.Buffered
{
    using System;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Threading.Tasks;
    using Taldevia.PCL.Core.Logging;
    using Taldevia.PCL.Core.RestApi.Media;

    /// <summary>
    /// Buffered client.  See <see cref="Client"/> for more information.
    /// </summary>
    [DataContract(IsReference = true)]
    internal sealed class BufferedClient : AbstractClient
    {
        private static readonly LogHelper Log = new LogHelper(typeof(BufferedClient).FullName);
        /// <summary>
        /// Created in the constructor and again in OnDeserialized; every override here dereferences
        /// it without a null check.
        /// </summary>
        private MessageConsumer _messageConsumer;

        /// <summary>
        /// True if the client is currently paused, false otherwise.
        /// </summary>
        public override bool Paused => _messageConsumer.Paused;

        #region Methods

        /// <summary>
        /// Client constructor.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="options"/> is null.</exception>
        internal BufferedClient(ClientOptions options) : base(options)
        {
            using (Log.DebugMethod($"{nameof(options)}={options}"))
            {
                // Make sure everything has been initialized properly.
                OnDeserializing(default(StreamingContext));

                // base(options) has already run, so the consumer receives the TopicDictionary and
                // RestApi the base class holds at this point.
                _messageConsumer = new MessageConsumer(options, TopicDictionary, RestApi);
            }
        }

        /// <summary>
        /// Signal the consumer that topics have new messages to send.
        /// </summary>
        internal void SignalNewMessagesEvent() => _messageConsumer.EventNewMessages.Set();

        /// <summary>
        /// Terminate buffers and worker threads.
        /// </summary>
        /// <param name="timeoutMsec">Milliseconds to wait.  If 0, infinite.</param>
        /// <param name="disposing">If true, currently disposing or additional disposal will occur.</param>
        protected override void Dispose(int timeoutMsec, bool disposing)
        {
            using (Log.DebugMethod($"{nameof(disposing)}={timeoutMsec},{disposing}"))
            {
                // The consumer receives the same timeout, 0 as its unlimited wait, and is stopped
                // before the base disposal runs.
                _messageConsumer.Dispose(timeoutMsec == 0 ? Timeout.Infinite : timeoutMsec);
                base.Dispose(timeoutMsec, disposing);
            }
        }

        /// <summary>
        /// Attempt to flush queue.
        /// </summary>
        /// <param name="timeoutMsec">Milliseconds to wait.  If 0, infinite.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>True if flush succeeded, false on error or timeout.</returns>
        /// <remarks>May be a long operation based on message load.</remarks>
        protected override async Task<bool> OnFlushAsync(int timeoutMsec, CancellationToken cancellationToken)
        {
            Log.Debug($"Setting signal ==| FLUSH REQUESTED |==");
            // Asks the consumer to flush, then blocks this thread on the flush-complete event for
            // up to timeoutMsec, 0 without limit; the result is false when that wait times out.
            _messageConsumer.EventFlushRequested.Set();
            Log.Debug("Waiting up to {0:hh\\:mm\\:ss\\.ffff} ({1:#,0} msec) for FLUSHED signal...", TimeSpan.FromMilliseconds(timeoutMsec), timeoutMsec);
            var result = _messageConsumer.EventFlushComplete.WaitOne(timeoutMsec == 0 ? Timeout.Infinite : timeoutMsec);
            // Task.Delay(0) returns a completed task, so the method keeps running on the current
            // thread; the blocking wait above has already happened synchronously.
            await Task.Delay(0);
            Log.Debug("...{0}", result ? "Wake up: ==| FLUSHED |==" : "** TIMED OUT WAITING FOR FLUSHED EVENT! **");
            return result;
        }

        /// <summary>
        /// Pause client functionality.
        /// </summary>
        protected override void OnPause() => _messageConsumer.Paused = true;

        /// <summary>
        /// Resume client functionality.  Client has been validated prior to calling this method.
        /// </summary>
        protected override void OnResume() => _messageConsumer.Paused = false;

        /// <summary>
        /// User has opted in/out of analytics.
        /// </summary>
        protected override void OnUserHasOptedInChanged()
        {
            // Opting out pauses a running client; opting back in does not resume it, so Resume has
            // to be called separately.
            if (!UserHasOptedIn && !Paused) Pause();
        }

        /// <summary>
        /// Topic factory method.
        /// </summary>
        /// <param name="topicId">Fully-qualified topic ID.</param>
        /// <param name="messageFormat">Message format to use.</param>
        /// <returns>New topic.</returns>
        protected override AbstractTopic TopicFactory(TopicId topicId, MessageFormat messageFormat)
        {
            // Each new topic holds this client, so its Enqueue can call SignalNewMessagesEvent.
            var topic = new BufferedTopic(topicId, this, messageFormat);
            Log.Debug("Creating new topic: {0}", topic);
            return topic;
        }

        /// <summary>
        /// Convert to a useful string.
        /// </summary>
        public override string ToString() => $"{{{nameof(BufferedClient)}: {nameof(_messageConsumer)}={_messageConsumer}, {base.ToString()}}}";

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
                // The consumer is not serialized, so a fresh one is built from the restored
                // options, topics and REST API.
                _messageConsumer = new MessageConsumer(Options, TopicDictionary, RestApi);
            }
        }

        #endregion
    }
}
