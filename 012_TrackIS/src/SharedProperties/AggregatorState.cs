/*
 * Mutable flags and messages describing the aggregator's run state and pre-start check;
 * isServiceTerminated starts false.
 */
namespace TrackIS.SharedProperties
{
    public class AggregatorState
    {
        public bool isRunning { get; set; }

        public bool prestartCheckSuccessul { get; set; }

        public string prestartCheckStatusString { get; set; }
        public string RFIDReadersConnectErrorsString { get; set; }
        public bool isServiceTerminated { get; set; } = false;
    }
}
