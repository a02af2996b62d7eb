namespace TrackIS.SharedProperties
{
    public class AggregatorState
    {
        public bool isRunning { get; set; }

        public bool isServiceTerminated { get; set; } = false;

        public bool prestartCheckSuccessul { get; set; }

        public string prestartCheckStatusString { get; set; }

        /// <summary>
        /// Ali je prišlo do napake ob povezavi na RFID čitalce
        /// </summary>
        public string RFIDReadersConnectErrorsString { get; set; }
    }
}
