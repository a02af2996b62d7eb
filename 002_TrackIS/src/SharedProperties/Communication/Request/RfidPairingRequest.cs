namespace TrackIS.SharedProperties.Communication.Request
{
    public class RfidPairingRequest
    {
        public string rfid;

        /// <summary>
        /// Unikatna lahko zaporedna številka tega taga
        /// </summary>
        public string tagLabel;
    }
}
