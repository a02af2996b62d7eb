namespace TrackIS.SharedProperties
{
    public class AnaylseResultProperties
    {
        /// <summary>
        /// Parameter name is an property name (e.g RSSI, TAG name, Antenna id, etc) that can be used inside a plugin definition
        /// </summary>
        string propertyName;
        public string PropertyName { get => propertyName; set => propertyName = value; }
        /// <summary>
        /// Parameter id is an unique analyser property identificator that is used in sql querys and is persisted in a fatabase
        /// </summary>
        int propertyId;
        public int PropertyId { get => propertyId; set => propertyId = value; }
    }
}
