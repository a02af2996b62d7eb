using System;
using System.Collections.Generic;
using TrackIS.SharedMethods.Domain.Siemens;

namespace TrackIS.Manager.CustomEventArgs
{
    /// <summary>
    /// The GPI port states of one reader; also the POST body of SendGPIStatusToManager.
    /// </summary>
    public class AggregatorReaderGPIStateEventArgs : EventArgs
    {
        public string ReaderIP { get; set; }
        public List<GPIPortState> PortStates { get; set; }
    }
}
