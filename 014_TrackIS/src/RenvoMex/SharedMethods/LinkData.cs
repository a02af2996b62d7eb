namespace TrackIS.SharedMethods
{
    /// <summary>
    /// Optional product and work order references.
    /// </summary>
    public class LinkData
    {
        /// <summary>
        /// product_code string, value is not mandatory
        /// </summary>
        public string product_code { get; set; }

        /// <summary>
        /// work_order string, value is not mandatory
        /// </summary>
        public string work_order { get; set; }
    }
}
