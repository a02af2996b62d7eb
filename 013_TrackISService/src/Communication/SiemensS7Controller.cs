/*
 * Gives HTTP access to Siemens S7 PLCs through SiemensFunctions. It can report PLC status, list
 * the S7.Net variable type names, and batch-write or batch-read values. For reads and writes, the
 * CPU type, IP, rack and slot come from the query string and the address list comes in the body.
 * ConvertRealToIEEE754 is a standalone helper that shows how a float is stored.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Domain.Siemens;
using TrackIS.Service.Net.Communication;

namespace TrackIS.Service.Communication
{
    //This attribute will enable you to navigate from a HTTP request to this controller and its associate code functions
    [Route("TrackIS_Service/[controller]/[action]")]

    //This attribute will prevent you from accessing this through swagger interface but only through an Http request
    [HideInSwagger]

    public class SiemensS7Controller : ControllerBase
    {
        [HttpGet]
        public List<string> ShowAllPLCsStatus()
        {
            return SiemensFunctions.ShowAllPLCsStatus();
        }

        [HttpGet]
        public List<string> GetAddressVariableTypes()
        {
            // Enum.GetValues returns every VarType member, and ToString gives each one's name. The
            // returned list therefore follows the S7.Net VarType enum exactly.
            S7.Net.VarType[] VarTypes = (S7.Net.VarType[])Enum.GetValues(typeof(S7.Net.VarType));
            List<string> VarTypesStrings = new List<string>();
            foreach (S7.Net.VarType VarType in VarTypes)
            {
                string VarTypeStrings = VarType.ToString();
                VarTypesStrings.Add(VarTypeStrings);
            }
            return VarTypesStrings;
        }

        [HttpPost]
        public string WriteToPLC(S7.Net.CpuType cpuType, string siemensIP, short siemensRack, short siemensSlot, [FromBody] LinkedList<SiemensWriteRequestStructure> writeRequest)
        {
            return SiemensFunctions.WriteToPLC(cpuType, siemensIP, siemensRack, siemensSlot, writeRequest);
        }

        [HttpPost]
        public Dictionary<string, string> ReadFromPLC(S7.Net.CpuType cpuType, string siemensIP, short siemensRack, short siemensSlot, [FromBody] LinkedList<SiemensReadRequestStructure> readRequest)
        {
            return SiemensFunctions.ReadFromPLC(cpuType, siemensIP, siemensRack, siemensSlot, readRequest);
        }

        [HttpGet]
        public string ConvertRealToIEEE754(string realNumber)
        {

            // float.Parse uses the server's current culture, and input it cannot parse throws
            // FormatException. BitConverter returns the bytes in machine order, usually
            // little-endian, so 1.0 gives 00 00 80 3F. Reversing puts the most significant byte
            // first: 3F 80 00 00.
            byte[] bytes = BitConverter.GetBytes(float.Parse(realNumber));
            byte[] convertedBytes = bytes.Reverse<byte>().ToArray();

            int intValue = BitConverter.ToInt32(bytes, 0);
            byte[] int32Bytes = BitConverter.GetBytes(intValue);
            float intToFloatValue = BitConverter.ToSingle(int32Bytes, 0);
            float revertedValue = BitConverter.ToSingle(bytes, 0);

            // Prints the reversed bytes as 8-bit binary groups, so 1.0 shows as 00111111 10000000
            // 00000000 00000000.
            string result = $"Številka {float.Parse(realNumber).ToString()} binarno: {string.Join(" ", convertedBytes.Select(x => Convert.ToString(x, 2).PadLeft(8, '0')))}" +
                      $" Int32 predstava: {intValue} nazaj iz originala: {revertedValue} Nazaj iz int32 {intToFloatValue}";
            return result;
        }
    }
}
