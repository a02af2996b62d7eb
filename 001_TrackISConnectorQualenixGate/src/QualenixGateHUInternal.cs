namespace TrackIS.Connector.Qualenix.Gate
{
    /// <summary>
    /// Adds the database id and the insert time read back from QUALENIX_gate_hu.
    /// </summary>
    public class QualenixGateHUInternal : QualenixGateHU
    {
        public int ID { get; set; }
        public DateTime InsertDateTime { get; set; }

        public QualenixGateHUInternal() : base() { }
    }
}
