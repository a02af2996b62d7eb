/*
 * Carries a reader's IP and its GPI port states. The constructor sets both in one tuple
 * assignment, and neither property can be reassigned from outside.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TrackIS.SharedMethods.Domain.Siemens;

namespace TrackIS.Service.CustomEventArgs
{
    class ReaderGPIStateEventArgs
    {
        public ReaderGPIStateEventArgs(string readerIP, List<GPIPortState> portStates) => (ReaderIP, PortStates) = (readerIP, portStates);

        public string ReaderIP { get; private set; }

        public List<GPIPortState> PortStates { get; private set; }

    }
}
