namespace TrackIS.SharedProperties
{
    /// <summary>
    /// class LinkData
    /// Class defininig structure of data fro upload
    /// </summary>
    public class LinkData
    {
        public string product_code { get; set; }
        public string work_order { get; set; }
    }
}
