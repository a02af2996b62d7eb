/*
 * Two event-argument wrappers, one for the Aggregator's overall state and one for a single
 * reader's state, each stored as given and raised through MainForm events.
 */
using System;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.CustomEventArgs
{
    public class AggregatorStateEventArgs : EventArgs
    {
        public AggregatorStateEventArgs(AggregatorState state)
        {
            aggregatorState = state;
        }

        public AggregatorState aggregatorState { get; set; }
    }

    public class AggregatorReaderStateEventArgs : EventArgs
    {
        public AggregatorReaderStateEventArgs(ReaderState state)
        {
            readerState = state;
        }

        public ReaderState readerState { get; set; }
    }
}
