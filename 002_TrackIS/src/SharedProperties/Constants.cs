namespace TrackIS.SharedProperties
{
    /// <summary>
    /// class Constants
    /// Class defininig constants
    /// </summary>
    public static class Constants
    {
        #region WCF endpoint
        /// <summary>
        /// The APIService to access interface methods of Track Intelligence webservice.
        /// </summary>
        public const string WCFEndpoint = "/APIServiceModel/service";
        #endregion WCF endpoint

        #region Log table
        /// <summary>
        /// Table for logging purposes of Track Intelligence Service.
        /// </summary>
        public const string SQLLogTable = "system_log";
        #endregion Log table
        /// <summary>
        /// Key for AES encryption.
        /// </summary>
        public const string AES = "AES_KEY_16_CHARS";
    }

    public enum ReaderStateStatus { Connected = 1, Disconnected, Offline }

    public enum RfidToDataStatus { unprocessed = 1, rocessed, error }
}
