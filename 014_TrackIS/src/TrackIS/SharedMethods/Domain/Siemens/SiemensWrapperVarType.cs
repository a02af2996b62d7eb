using S7.Net;
using System;

namespace TrackIS.SharedMethods.Domain.Siemens
{
    public static class SiemensWrapperVarType
    {
        /// <summary>
        /// Return all S7.Net.VarType values as strings.
        /// </summary>
        public static string[] GetAllVarTypes()
        {
            return Enum.GetNames(typeof(VarType));
        }
    }
}
