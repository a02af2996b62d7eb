/*
 * Bundles a reader's IP address with its GPI port states; both are set once in the constructor and
 * are read-only outside it.
 */
using System.Collections.Generic;
using TrackIS.SharedMethods.Domain.Siemens;

namespace TrackIS.Manager.SubForms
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
