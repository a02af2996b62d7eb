
namespace TrackIS.SharedMethods
{
    public class AggregatorState
    {
        public bool isRunning { get; set; }
        public bool isServiceTerminated { get; set; } = false;
        /// <summary>
        /// The caller must set this, because it starts as false until then.
        /// </summary>
        public bool prestartCheckSuccessul { get; set; } //is processPOs button available
        public string prestartCheckStatusString { get; set; } //text displayed in Status textbox
        public string RFIDReadersConnectErrorsString { get; set; }
    }
}
