/*
 * Holds one result as a string and as an integer.
 */
namespace TrackIS.SharedMethods.Domain.SAP
{
    public class SAPMoveResponse
    {
        public string E_RESULT_STR { get; set; }
        public int E_RESULT_NUM { get; set; }
    }
}
