/*
 * Wraps a ReaderState from the diagnostics controller, keeping diagnostic reader updates apart
 * from AggregatorReaderStateEventArgs.
 */
using System;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.CustomEventArgs
{
    public class DiagnosticReaderStateEventArgs : EventArgs
    {
        public DiagnosticReaderStateEventArgs(ReaderState state)
        {
            readerState = state;
        }

        public ReaderState readerState { get; set; }     
    }
}
