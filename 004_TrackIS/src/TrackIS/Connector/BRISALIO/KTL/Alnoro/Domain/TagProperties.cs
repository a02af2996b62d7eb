/*
 * One RFID tag reading: its EPC, name and read score.
 */
namespace TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain
{
    public class TagProperties
    {
        public string TagEPC;
        public string TagName;
        public decimal TagReadScore;
    }
}
