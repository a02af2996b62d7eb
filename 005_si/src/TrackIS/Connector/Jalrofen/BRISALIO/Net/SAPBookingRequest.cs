/*
 * Holds one queued booking row, with its payload (roof, process, locations, amount, ident,
 * workcenter, handling unit) next to its retry bookkeeping, and turns it into a single log line.
 * ConcatFields is static and names every property by hand in declaration order, so a field added
 * to the class shows up in the log only if it is added there too.
 */
using System;

namespace TrackIS.Connector.Jalrofen.BRISALIO.Net
{
    /// <summary>
    /// One row of the SAPBookingRequest_P / _Q queue that the booking workers send to SAP.
    /// </summary>
    public class SAPBookingRequest
    {
        public int id { get; set; }
        public string roof { get; set; }
        public string process { get; set; }
        public string sub_process { get; set; }
        public string microlocationTo { get; set; }
        public string microlocationFrom { get; set; }
        public DateTime insertDateTime { get; set; }
        public int retryCount { get; set; }
        public DateTime lastRetryDateTime { get; set; }
        public string lastErrorMessage { get; set; }
        public bool success { get; set; }
        public decimal? amount { get; set; }
        public string ident { get; set; }
        public string workcenter { get; set; }
        public string processType { get; set; }
        public string humnumberin { get; set; }
        public int? dependentId { get; set; }

        /// <summary>
        /// All fields as "name: value" pairs on one line, for the log.
        /// </summary>
        public static string ConcatFields(SAPBookingRequest request)
        {
            // A null row logs as the word null instead of throwing on the first member access.
            if (request == null)
            {
                return "null";
            }

            // Interpolation formats with the current culture, so the two DateTime values and
            // amount follow the machine's settings; null strings and a null amount or dependentId
            // print as empty text, e.g. "amount: , ident: ...".
            return $"id: {request.id}, roof: {request.roof}, process: {request.process}, sub_process: {request.sub_process}, " +
                $"microlocationTo: {request.microlocationTo}, microlocationFrom: {request.microlocationFrom}, insertDateTime: {request.insertDateTime}, " +
                $"retryCount: {request.retryCount}, lastRetryDateTime: {request.lastRetryDateTime}, lastErrorMessage: {request.lastErrorMessage}, " +
                $"success: {request.success}, amount: {request.amount}, ident: {request.ident}, workcenter: {request.workcenter}, " +
                $"processType: {request.processType}, humnumberin: {request.humnumberin}, dependentId: {request.dependentId}";
        }
    }
}
