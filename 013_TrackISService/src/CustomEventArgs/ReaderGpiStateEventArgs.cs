/*
 * Carries a reader IP and the list of GPI port states given for it, both fixed once the
 * constructor sets them.
 */
using System.Collections.Generic;
using TrackIS.SharedMethods.Domain.Siemens;

namespace TrackIS.Service.CustomEventArgs
{
    public class ReaderGPIStateEventArgs
    {
        public ReaderGPIStateEventArgs(string readerIP, List<GPIPortState> portStates)
        {
            ReaderIP = readerIP;
            PortStates = portStates;
        }

        public string ReaderIP { get; private set; }
        public List<GPIPortState> PortStates { get; private set; }
    }
}
