/*
 * Carries the boolean pulse flag from SetPulseController to MainForm.PulseReceived handlers.
 */
using System;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.CustomEventArgs
{
    public class PulseEventArgs : EventArgs
    {
        public PulseEventArgs(bool pulse)
        {
            this.Pulse = pulse;
        }

        public bool Pulse { get; set; }
    }
}
