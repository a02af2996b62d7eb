/*
 * Holds one tag sighting: EPC, RSSI, tick timestamp and antenna flag.
 */
namespace TrackIS.Service.Domain
{
    class TIDInfo
    {
        public string TagEPC;
        public sbyte RSSI;        
        public long TimeStampTick;
        public bool fromDiscriminationAntenna;
    }
}
