/*
 * Wraps one text message from the Aggregator for MainForm.AggregatorMessageReceived handlers.
 */
using System;

namespace TrackIS.Manager.CustomEventArgs
{
    public class AggregatorMessageEventArgs : EventArgs
    {
        public AggregatorMessageEventArgs(string message)
        {
            this.message = message;
        }

        public string message { get; set; }
    }
}
