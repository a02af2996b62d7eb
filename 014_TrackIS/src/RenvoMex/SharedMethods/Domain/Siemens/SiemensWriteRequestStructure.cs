/*
 * One PLC write: the address, the S7 type that picks the parse in WriteToPLC, and the value as
 * text.
 */
using S7.Net;

namespace TrackIS.SharedMethods.Domain.Siemens
{
    public class SiemensWriteRequestStructure
    {
        public string address { get; set; }
        public VarType varType { get; set; }
        public string value { get; set; }
    }
}
