/*
 * Plain data holder pairing a tag's EPC and name with a decimal read score.
 */
using S7.Net;

namespace TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain {
    public class TagProperties {
        public string TagEPC { get; set; }
        public string TagName { get; set; }
        public decimal TagReadScore { get; set; }
    }
}
