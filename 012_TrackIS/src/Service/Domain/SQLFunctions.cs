/*
 * Handles database access through a fresh TrackIS_Entities context per call. Each call points the
 * context's connection string at CommonVariables.ConnectionString before querying and disposes the
 * context afterwards. The pin lookup and the link insert, paging and count methods log failures as
 * Fatal and rethrow. The pairing, menu and paired-value methods do not rethrow: they log
 * SqlException as Warning and other exceptions as Fatal, then return an ErrorMessages code.
 * Pairings live in the rfid table keyed by tag_id, and links live in rfid_to_data.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using TrackIS.SharedProperties;
using TrackIS.SharedProperties.Communication.Request;
using TrackIS.SharedProperties.Communication.Response;
using static TrackIS.SharedProperties.SharedFunctions;

namespace TrackIS.Service.Domain
{
    public static class SQLFunctions
    {
        /// <summary>
        /// Returns the full_name of the first worker whose pin matches, or null when none does.
        /// </summary>
        internal static string GetUserForPin(string pin)
        {
            try
            {
                using (TrackIS_Entities trisdb = new TrackIS_Entities())
                {

                    // Set before any query runs, so the context connects with the configured
                    // string rather than its default one.
                    trisdb.Database.Connection.ConnectionString = CommonVariables.ConnectionString;

                    var result = trisdb.worker
                            .Where(r => r.pin == pin)
                            .FirstOrDefault();

                    return result?.full_name;
                }
            }
            catch (Exception ex)
            {
                LogEvent(GetCurrentMethod(), ex, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                throw ex;
            }
        }

        /// <summary>
        /// Link data to RFID in the system for later reference.
        /// </summary>
        /// <param name="RFIDTagId"></param>
        /// <param name="productCode"></param>
        /// <param name="workOrder"></param>
        /// <returns> true | false</returns>
        internal static bool LinkDataToRFID(string RFIDTagId, string productCode, string workOrder, string json="")
        {
            try
            {
                using (TrackIS_Entities trisdb = new TrackIS_Entities())
                {

                    trisdb.Database.Connection.ConnectionString = CommonVariables.ConnectionString;

                    // Null arguments are stored as empty strings, and insert_date takes local
                    // server time. The method returns true on success and otherwise rethrows, so
                    // it never returns false.
                    trisdb.rfid_to_data.Add(new rfid_to_data { tag_id = RFIDTagId ?? "", product_code = productCode ?? "", work_order = workOrder ?? "" , json_data = json ?? "",  insert_date = DateTime.Now });
                    trisdb.SaveChanges();
                }

                return true;
            }
            catch (Exception ex)
            {
                LogEvent(GetCurrentMethod(), ex, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                throw ex;
            }
        }

        internal static List<rfid_to_data> GetLinkData(int offset, int numberOfRecords)
        {

            var result = new List<rfid_to_data>();
            try
            {
                using (TrackIS_Entities trisdb = new TrackIS_Entities())
                {

                    trisdb.Database.Connection.ConnectionString = CommonVariables.ConnectionString;
                    // Orders newest first by id, skips offset rows and returns at most
                    // numberOfRecords of them. ToList runs the query while the context is still
                    // open.
                    result = trisdb.rfid_to_data.OrderByDescending(it=>it.id).Skip(offset).Take(numberOfRecords).ToList();
                }

            }
            catch (Exception ex)
            {
                LogEvent(GetCurrentMethod(), ex, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                throw ex;
            }
            return result;
        }

        internal static int GetLinkDataCount()
        {

            try
            {
                int totalCount = 0;

                using (TrackIS_Entities trisdb = new TrackIS_Entities())
                {

                    trisdb.Database.Connection.ConnectionString = CommonVariables.ConnectionString;
                    // Counts every row in rfid_to_data; GetRFIDLinkData uses it to compute the
                    // page total.
                    totalCount = trisdb.rfid_to_data.Count();
                }

                return totalCount;
            }
            catch (Exception ex)
            {
                LogEvent(GetCurrentMethod(), ex, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                throw ex;
            }
        }

        /// <summary>
        /// Pair RFID tag with RFID tag label
        /// </summary>
        /// <param name="rfidPairingRequest"></param>
        /// <returns></returns>
        internal static RfidPairingResponse PairRfidWithRfidLabel(RfidPairingRequest rfidPairingRequest)
        {
            try
            {

                using (TrackIS_Entities trisdb = new TrackIS_Entities())
                {

                    trisdb.Database.Connection.ConnectionString = CommonVariables.ConnectionString;

                    // Collects the names of all rows with this tag_id, so a duplicate request
                    // reports every label the tag already has, joined like "A, B".
                    var tagPairs = trisdb.rfid.Where(rfid => rfid.tag_id == rfidPairingRequest.rfid).Select(tag => tag.name).ToList();

                    if (tagPairs.Count == 0)
                    {
                        // Reached only when the tag has no pairing; the empty ResultMessage
                        // signals success.
                        trisdb.rfid.Add(new rfid { tag_id = rfidPairingRequest.rfid, name = rfidPairingRequest.tagLabel });
                        trisdb.SaveChanges();
                        return new RfidPairingResponse { ResultMessage = ""  };
                    }

                    return new RfidPairingResponse { ResultMessage = ErrorMessages.RFID_TAG_ALREADY_PAIRED_WITH_LABEL, ResultMessageDetails = string.Join(", ", tagPairs) };
                }
            }
            catch (SqlException sqlx)
            {
                // The SqlException handler must come before the general one, or SQL errors would
                // be reported as application errors. Here they are logged as Warning, and the
                // driver's message goes into ResultMessageDetails.
                LogEvent(GetCurrentMethod(), sqlx, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                return new RfidPairingResponse { ResultMessage = ErrorMessages.GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG, ResultMessageDetails = sqlx.Message };
            }
            catch (Exception ex)
            {
                LogEvent(GetCurrentMethod(), ex, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                return new RfidPairingResponse { ResultMessage = ErrorMessages.GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG, ResultMessageDetails = ex.Message };
            }
        }

        /// <summary>
        /// Update RFID pairing if it already exists ... otherwise report error that it does not exist.
        /// </summary>
        /// <param name="rfidPairingRequest"></param>
        /// <returns></returns>
        internal static RfidPairingResponse UpdatePairRfidWithRfidLabel(RfidPairingRequest rfidPairingRequest)
        {
            try
            {
                using (TrackIS_Entities trisdb = new TrackIS_Entities())
                {

                    trisdb.Database.Connection.ConnectionString = CommonVariables.ConnectionString;

                    // Only the first row with this tag_id is relabelled. A tag that was never
                    // paired is refused with an error instead of being inserted.
                    var tagPairs = trisdb.rfid.Where(rfid => rfid.tag_id == rfidPairingRequest.rfid).FirstOrDefault();

                    if (tagPairs != null)
                    {
                        tagPairs.name = rfidPairingRequest.tagLabel;
                        trisdb.SaveChanges();
                        return new RfidPairingResponse { ResultMessage = "" };
                    }

                    return new RfidPairingResponse { ResultMessage = ErrorMessages.RFID_TAG_UPDATE_FAILED_NO_TID_FOUND, ResultMessageDetails = "" };
                }
            }
            catch (SqlException sqlx)
            {
                LogEvent(GetCurrentMethod(), sqlx, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                return new RfidPairingResponse { ResultMessage = ErrorMessages.GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG, ResultMessageDetails = sqlx.Message };
            }
            catch (Exception ex)
            {
                LogEvent(GetCurrentMethod(), ex, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                return new RfidPairingResponse { ResultMessage = ErrorMessages.GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG, ResultMessageDetails = ex.Message };
            }
        }

        /// <summary>
        /// Presume that the menu is already sorted by the widget order, so use unsorted list.
        /// </summary>
        /// <param name="getMenuRequest"></param>
        /// <returns></returns>
        internal static GetMenuResponse GetMenuForUser(GetMenuRequest getMenuRequest)
        {
            GetMenuResponse getMenuResponse;
            try
            {
                using (TrackIS_Entities trisdb = new TrackIS_Entities())
                {

                    trisdb.Database.Connection.ConnectionString = CommonVariables.ConnectionString;

                    // Selects the actions assigned to this worker plus those with no worker set,
                    // which apply to everyone. No ordering is applied here.
                    System.Linq.IQueryable<menu_action> menuActions = trisdb.menu_action
                            .Where(menuitem => menuitem.id_worker == getMenuRequest.worker_id || menuitem.id_worker == null);


                    if (menuActions != null)
                    {
                        getMenuResponse = new GetMenuResponse { ResultMessage = "" };

                        // Enumerating runs the query inside the using block. If no rows match,
                        // MenuItems stays null while ResultMessage is still empty.
                        foreach (var menuAction in menuActions)
                        {
                            if (getMenuResponse.MenuItems == null)
                                getMenuResponse.MenuItems = new List<GetMenuResponse.MenuItem>();
                            getMenuResponse.MenuItems.Add(new GetMenuResponse.MenuItem { action_type = menuAction.id_menu_action_type, title = menuAction.action_title });
                        }

                        return getMenuResponse;
                    }

                    return new GetMenuResponse { ResultMessage = ErrorMessages.USER_MENU_NOT_DEFINED, ResultMessageDetails = "" };
                }
            }
            catch (SqlException sqlx)
            {
                LogEvent(GetCurrentMethod(), sqlx, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                return new GetMenuResponse { ResultMessage = ErrorMessages.GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG, ResultMessageDetails = sqlx.Message };
            }
            catch (Exception ex)
            {
                LogEvent(GetCurrentMethod(), ex, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                return new GetMenuResponse { ResultMessage = ErrorMessages.GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG, ResultMessageDetails = ex.Message };
            }
        }

        internal static string GetPairedValue(string rfid)
        {
            try
            {
                using (TrackIS_Entities trisdb = new TrackIS_Entities())
                {

                    trisdb.Database.Connection.ConnectionString = CommonVariables.ConnectionString;

                    // Takes the label of the first row with this tag_id. A missing tag yields
                    // NO_VALUE_FOR_RFID_TAG_ID, and a failure yields a general error constant in
                    // place of a label.
                    var rfidItem = trisdb.rfid.Where(item => item.tag_id == rfid).FirstOrDefault();

                    if (rfidItem != null)
                    {
                        var name = rfidItem.name;
                        return name;
                    }

                    return ErrorMessages.NO_VALUE_FOR_RFID_TAG_ID;

                }
            }
            catch (SqlException sqlx)
            {
                LogEvent(GetCurrentMethod(), sqlx, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                return ErrorMessages.GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG;
            }
            catch (Exception ex)
            {
                LogEvent(GetCurrentMethod(), ex, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                return ErrorMessages.GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG;
            }
        }



    }
}
