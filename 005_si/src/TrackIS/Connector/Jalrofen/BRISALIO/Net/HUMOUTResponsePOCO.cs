namespace TrackIS.Connector.Jalrofen.BRISALIO.Net
{
    /// <summary>
    /// The answer of SAP HUMOUT (press output booking). EResultNum 0 means booked.
    /// </summary>
    public class HUMOUTResponsePOCO
    {
        public int EResultNum { get; set; }
        public string EResultStr { get; set; }
    }
}
