/*
 * Picks one roof tag from a batch of reads and queues it as a wash-out SAP booking request. Tags
 * that already have a request stored within the last hour are dropped from the caller's list. The
 * highest TagReadScore among the remaining tags wins, and its name is inserted through
 * PralnaLinijaSQLFunctions. Both the lookup and the insert use the same connection string and
 * runInProduction flag, so they read and write the same table.
 */
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;
using Serilog.Events;
using System.Collections.Generic;
using System;
using TrackIS.Connector.BRISALIO.PralnaLinija.Torronix.Domain;
using System.Linq;

namespace TrackIS.Connector.BRISALIO.PralnaLinija.Torronix
{
    public class PralnaLinija
    {
        /// <summary>
        /// Returns an empty string when the insert runs without an exception and also when no roof
        /// can be chosen. A non-empty error text comes only from an exception caught around the
        /// insert. The caller's roofList is modified in place.
        /// </summary>
        public static string WashOutTorronix(List<TagProperties> roofList, int readPointId, string SAPUsername, string SAPPassword, string trackISSQLConnectionString, bool runInProduction)
        {
            try
            {
                // Log začetek metode
                string inputRoofListString = string.Join(", ", roofList
                    .OrderByDescending(tag => tag.TagReadScore)
                    .Select(tag => (string)$"({tag.TagName}: {tag.TagReadScore})"));

                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Prebrane vrednosti prejete v funkciji WashOutTorronix: {inputRoofListString}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);

                // Fetch recently booked roofs
                var recentBookedRoofs = PralnaLinijaSQLFunctions.GetRecentRoofs(trackISSQLConnectionString, runInProduction);

                // Collects the batch names that already have a recent request, compared by exact
                // string equality. This list is used only for logging and for the emptiness check
                // below.
                var removedCandidates = roofList
                    .Where(tag => recentBookedRoofs.Contains(tag.TagName))
                    .Select(item => item.TagName)
                    .ToList();

                var recentBookedRoofsString = string.Join(", ", removedCandidates);

                // Remove roofs that were recently processed
                if (!string.IsNullOrEmpty(recentBookedRoofsString))
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Odstranjeni nedavno knjiženi kandidati: {recentBookedRoofsString}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);

                    // The removal mutates the caller's list, so the caller sees the filtered batch
                    // after the method returns.
                    roofList.RemoveAll(item => recentBookedRoofs.Contains(item.TagName));

                    string remainingRoofListString = string.Join(", ", roofList?.OrderByDescending(item => item.TagReadScore).Select(item => item.TagName).ToList());

                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Preostali kandidati (urejeni po TagReadScore padajoče): {remainingRoofListString}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);

                }

                string roof = "";
                if (roofList != null && roofList.Count > 0)
                {
                    // Ties go to the first tag in list order. With scores A 0.8, B 0.9 and C 0.9,
                    // maxTagScore is 0.9 and B is chosen.
                    decimal maxTagScore = roofList.Max(tag => Convert.ToDecimal(tag.TagReadScore));
                    TagProperties? maxTag = roofList.FirstOrDefault(tag => Convert.ToDecimal(tag.TagReadScore) == maxTagScore);
                    if (maxTag != null)
                        roof = maxTag.TagName;
                }

                if (!string.IsNullOrEmpty(roof))
                {
                    try
                    {
                        // The location and sub-process are passed as empty strings, and
                        // readPointId is stored with the request.
                        bool successSAPBookingInsert = PralnaLinijaSQLFunctions.InsertSAPBookingRequest(roof, trackISSQLConnectionString, SAPConstants.processTorronixWashOut, "", "", readPointId, runInProduction);
                    }
                    catch (Exception ex)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace} (LEOSS SQL Insert into SAPBookingRequest)", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                        return $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace} (LEOSS SQL Insert of SAPBookingRequest)";
                    }
                }
                else
                {
                    string readTags = roofList == null ? "empty" : string.Join(",", roofList.Select(tag => tag.TagName));
                    // Thrown only to reach the outer catch, which logs it as a warning; the method
                    // then returns an empty string.
                    throw new Exception($"No roof is acceptible for SAP Booking Request. Content of input roofList (if any): {readTags} ");
                }
            }
            catch (Exception ex)
            {
                // Every other failure stops here, so the empty return value alone does not show
                // whether a request was queued.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace} (Napaka v WashOutTorronix)", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
            }

            return "";
        }
    }
}
