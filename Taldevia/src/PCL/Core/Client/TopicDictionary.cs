namespace Taldevia.PCL.Core.Client
{
    using Taldevia.PCL.Core.Logging;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// This class represents a dictionary of known topics for a connection.  It is internal
    /// to this assembly.
    /// </summary>
    [DataContract(IsReference = true)]
    internal sealed class TopicDictionary : IDisposable
    {
        #region Private Fields

        private static readonly LogHelper Log = new LogHelper(typeof(TopicDictionary).FullName);

        [DataMember(Name = "Topics")]
        private ConcurrentDictionary<TopicId, AbstractTopic> _dictionary;

        private bool _isDisposed;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets an <see cref="IEnumerable{T}"/> whose elements are the topics in this
        /// <see cref="TopicDictionary"/>.
        /// </summary>
        public IEnumerable<AbstractTopic> Topics
        {
            get
            {
                // Returns a snapshot copy, so callers can enumerate while topics are being added
                // concurrently, and later additions do not appear in it.
                return new List<AbstractTopic>(_dictionary.Values);
            }
        }

        #endregion Public Properties

        #region Internal Constructors

        /// <summary>
        /// Constructs an instance of <see cref="TopicDictionary"/>.
        /// </summary>
        internal TopicDictionary()
        {
            using (Log.DebugMethod())
            {
                // Runs the same initialisation the serializer triggers, so a constructed instance
                // and a restored one both start with an empty dictionary; DataContract
                // deserialization does not call this constructor.
                this.OnDeserializing(default(StreamingContext));
            }
        }

        #endregion Internal Constructors

        #region Public Methods

        /// <summary>
        /// Clean up any used resources in this object.
        /// <para/>
        /// This method implements <see cref="IDisposable.Dispose"/>.
        /// </summary>
        public void Dispose()
        {
            using (Log.DebugMethod())
            {
                // A second Dispose returns here, so each topic is disposed at most once by this
                // dictionary.
                if (_isDisposed)
                {
                    return;
                }

                foreach (AbstractTopic topic in _dictionary.Values)
                {
                    topic.Dispose();
                }

                // Set only after every topic is disposed; if a topic's Dispose throws, the flag
                // stays false and a later call disposes the topics again.
                _isDisposed = true;
            }
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Add the specified topic to this dictionary.
        /// </summary>
        /// <param name="topic">The topic to be added to the dictionary.</param>
        /// <returns>True, if the add was successful.</returns>
        internal bool Add(AbstractTopic topic)
        {
            using (Log.DebugMethod(parameters: "topic=" + topic))
            {
                // TryAdd keeps the first topic for an id; adding a second topic with the same id
                // returns false and leaves the existing one in place.
                return _dictionary.TryAdd(topic.Id, topic);
            }
        }

        /// <summary>
        /// Look for the topic for the specified topic id in this dictionary.
        /// </summary>
        /// <param name="topicId">The id of the topic to be looked up.</param>
        /// <returns>The topic for the given id, or null if it is unknown.</returns>
        internal AbstractTopic Lookup(TopicId topicId)
        {
            using (Log.DebugMethod(parameters: "topicId=" + topicId))
            {
                AbstractTopic result;

                // The return value is ignored because an unknown id leaves result null, which is
                // the documented answer for a miss.
                _dictionary.TryGetValue(topicId, out result);

                return result;
            }
        }

        /// <summary>
        /// Gets a string which represents this <see cref="TopicDictionary"/>.
        /// </summary>
        /// <returns>The string which represents this <see cref="TopicDictionary"/>.</returns>
        public override string ToString()
        {
            var topics = _dictionary.Values;

            return string.Format("{{TopicDictionary: IsDisposed={0}, Topics=[Count={1}, {2}]}}",
                _isDisposed,
                topics.Count,
                string.Join(", ", topics.Select((topic) => topic.ToString())));
        }

        #endregion Internal Methods

        #region Private Methods

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            using (Log.DebugMethod("context=" + context))
            {
                // If the stream carried no "Topics" member the field stays as set during
                // deserializing, so null here means the object was left unusable and restoring
                // fails.
                if (_dictionary == null)
                {
                    throw new InvalidOperationException("Invalid object state after deserialization");
                }
            }
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            using (Log.DebugMethod("context=" + context))
            {
                // This is the only place the dictionary is created, so it must run before members
                // are read; a restored "Topics" member then replaces this empty instance.
                _dictionary = new ConcurrentDictionary<TopicId, AbstractTopic>();
            }
        }

        #endregion Private Methods
    }
}
