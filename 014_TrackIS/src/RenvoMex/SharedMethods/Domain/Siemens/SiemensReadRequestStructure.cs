using S7.Net;

namespace RenvoMex.SharedMethods.Domain.Siemens
{
    /// <summary>
    /// One address and type to read in ReadFromPLC.
    /// </summary>
    public class SiemensReadRequestStructure
    {
        public string address { get; set; }
        public VarType varType { get; set; }
       

    }
}
