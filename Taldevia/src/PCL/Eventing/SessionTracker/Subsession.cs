/*
 * Tracks a labelled subsession whose start time and sequence number EventingEvent.StampEvent
 * copies into each event, then advances the count, so stamped events are numbered 0, 1, 2 in
 * order.
 */
using System;

namespace Taldevia.PCL.Eventing.SessionTracker
{

    internal sealed class Subsession
    {

        public Subsession(string label, DateTime sessionStart)
        {
            // Only null is rejected; an empty label is accepted.
            if (label == null)
            {
                throw new ArgumentNullException(nameof(label));
            }

            this.Label = label;
            this.SequenceNumber = 0;
            this.SessionStartTime = sessionStart;
        }

        public string Label { get; private set; }
        public int SequenceNumber { get; private set; }
        public DateTime SessionStartTime { get; private set; }

        public void IncrementSequenceNumber()
        {
            this.SequenceNumber++;
        }
    }
}
