/*
 * Holds one tag read: EPC, RSSI, timestamp ticks, antenna port and a discrimination-antenna flag.
 */
namespace TrackIS.Service.Domain
{
    internal class TIDInfo
    {
        public string TagEPC;
        public sbyte RSSI;
        public long TimeStampTick;

        public bool fromDiscriminationAntenna = false;
        public ushort AntennaPort = 0;
    }
}
