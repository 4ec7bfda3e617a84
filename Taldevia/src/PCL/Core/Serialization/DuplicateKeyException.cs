using System;
using System.Runtime.Serialization;
using Taldevia.PCL.Common;

namespace Taldevia.PCL.Core.Serialization
{
    /// <summary>
    /// Exception type that is thrown when a duplicate key is added to a dictionary.
    /// </summary>
    [DataContract]
    internal sealed class DuplicateKeyException :
        InvalidOperationException
    {
        #region Public & Internal Methods and Constructors

        /// <summary>
        /// Initializes a new instance of the DuplicateKeyException class with the specified key.
        /// </summary>
        /// <param name="key">Dictionary key that caused the exception.</param>
        /// <param name="message">Error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        internal DuplicateKeyException(string key, string message = null, Exception innerException = null)
            : base(message ?? "The key '" + key + "' is already in the dictionary", innerException)
        {
            // The base constructor runs first, so with a null key it builds its message from an
            // empty key before this check throws.
            ThrowIf.ParamNull(key, "key");

            this.Key = key;
        }

        /// <summary>
        /// Returns a culture-independent string representation of this exception.
        /// </summary>
        public override string ToString()
        {
            // Wraps the base text, which already contains the message and stack trace.
            return "{DuplicateKeyException: Key=" + this.Key + ", " + base.ToString() + "}";
        }

        #endregion Public & Internal Methods and Constructors

        #region Public & Protected Properties and Events

        /// <summary>
        /// Gets the Key value passed to the DuplicateKeyException constructor.
        /// </summary>
        [DataMember]
        public string Key { get; }

        #endregion Public & Protected Properties and Events
    }
}
