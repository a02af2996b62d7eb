using S7.Net;

namespace TrackIS.SharedMethods.Domain.Siemens
{
    /// <summary>
    /// One address and type to read in ReadFromPLC.
    /// </summary>
    public class SiemensReadRequestStructure
    {
        public string address { get; set; }
        public VarType varType { get; set; }
        /// <summary>
        /// For VarType.String: the number of characters to read instead of the length stored in the PLC; 0 reads the stored length.
        /// </summary>
        public int optionalStringLength { get; set; }
       

    }
}
