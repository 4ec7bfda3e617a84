// Stand-in for the message queue server that cannot be had here: one message as stored by
// MessageQueueServer, with its body already decoded.
namespace MessageQueueStub
{
    /// <summary>
    /// A message stored in a queue of <see cref="MessageQueueServer"/>.
    /// </summary>
    public sealed class StoredMessage
    {
        public string Id { get; internal set; }

        public string ProjectId { get; internal set; }

        public string QueueName { get; internal set; }

        /// <summary>
        /// Media type from the body header without the ".b64" suffix, e.g. "application/json".
        /// </summary>
        public string MediaType { get; internal set; }

        /// <summary>
        /// True when the body header carried the ".b64" suffix and the payload was base64.
        /// </summary>
        public bool IsBase64 { get; internal set; }

        /// <summary>
        /// The payload as posted, after the "=?media_type:...?=" header.
        /// </summary>
        public string Payload { get; internal set; }

        /// <summary>
        /// The payload decoded to text (UTF-8 when base64).
        /// </summary>
        public string Text { get; internal set; }

        /// <summary>
        /// The top-level "schema" value when the text is a JSON object carrying one, else "".
        /// </summary>
        public string Schema { get; internal set; }

        public string UserAgent { get; internal set; }

        /// <summary>
        /// Unix time in milliseconds when the server stored the message.
        /// </summary>
        public long ServerTimestamp { get; internal set; }
    }
}
