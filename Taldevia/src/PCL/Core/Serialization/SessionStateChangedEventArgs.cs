/*
 * Carries a session's state change (started, stopped or expired) as event data; the three Is
 * properties read the settable ChangeType each time, so they follow any later change to it.
 */
using System;

namespace Taldevia.PCL.Core.Serialization
{
    internal sealed class SessionStateChangedEventArgs : EventArgs
    {
        public StateChangeType ChangeType { get; set; }
        public bool IsStarted => ChangeType == StateChangeType.Started;
        public bool IsStopped => ChangeType == StateChangeType.Stopped;
        public bool IsExpired => ChangeType == StateChangeType.Expired;

        public SessionStateChangedEventArgs(StateChangeType changeType)
        {
            ChangeType = changeType;
        }

        /// <summary>
        /// Nested, so outside code names it SessionStateChangedEventArgs.StateChangeType.
        /// </summary>
        public enum StateChangeType
        {
            Started,
            Stopped,
            Expired
        }
    }
}
