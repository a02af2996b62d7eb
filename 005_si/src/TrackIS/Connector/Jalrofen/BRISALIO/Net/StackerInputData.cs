namespace TrackIS.Connector.Jalrofen.BRISALIO.Net
{
    /// <summary>
    /// The answer of SAP SF_05_01 (stacker input and consumption bookings). Response.ResultNum 0
    /// means booked.
    /// </summary>
    public class StackerInputData
    {
        public class PRCSS_SF_05_01Response1
        {
            public PRCSS_SF_05_01Response Response { get; set; } = new PRCSS_SF_05_01Response();
        }

        public class PRCSS_SF_05_01Response
        {
            public int ResultNum { get; set; }
            public string ResultStr { get; set; }
        }
    }
}
