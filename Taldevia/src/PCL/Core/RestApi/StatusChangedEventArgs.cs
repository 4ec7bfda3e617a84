using System;
using System.Collections.Generic;

namespace Taldevia.PCL.Core.RestApi
{
    /// <summary>
    /// Carries the messages whose status changed after a post.
    /// </summary>
    internal sealed class StatusChangedEventArgs : EventArgs
    {
        internal StatusChangedEventArgs(ICollection<Message> messages)
        {
            Messages = messages;
        }

        /// <summary>
        /// The messages whose status changed.
        /// </summary>
        public ICollection<Message> Messages { get; }
    }
}
