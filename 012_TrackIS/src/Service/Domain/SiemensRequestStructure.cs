using S7.Net;

namespace TrackIS.Service.Domain
{
    //Struktura koju ocekujemo od Siemensa da nam vrati u zahtevu
    public class SiemensRequestStructure
    {
        /// <summary>
        /// Address of the controller memory location read or written.
        /// </summary>
        public string address;
        /// <summary>
        /// Decides how the controller bytes map to value.
        /// </summary>
        public VarType varType;
        /// <summary>
        /// Value kept as text whatever varType is.
        /// </summary>
        public string value;
    }
}
