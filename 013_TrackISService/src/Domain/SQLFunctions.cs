/*
 * Reads and writes the service's database for worker PIN lookup, RFID tag data and labels, user
 * menus, mobile settings, stored web queries and work place setup. Each method creates its own
 * TrackIS_Entities context, sets its connection string from
 * CommonVariables.Instance.ConnectionString before the first query, and disposes it at the end of
 * a using block, so no context or transaction is shared between calls. Failures are logged through
 * SharedFunctions.LogEvent together with the program version. After that, each method either
 * rethrows, returns an error response, returns null or false, or throws a new exception that
 * carries only a message. The two pairing methods also update TrackISWindowsService.validTAGS
 * after a successful save, which keeps that in-memory tag map in step with the rfid table.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using TrackIS.DataModel;
using TrackIS.Service.Net;
using TrackIS.Sharedthods.Communication.Response;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Communication.Request;
using TrackIS.SharedMethods.Communication.Response;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Domain.Communication.Request;
using TrackIS.SharedMethods.Domain.Communication.Response;

namespace TrackIS.Service.Domain
{
    public static class SQLFunctions
    {

        /// <summary>
        /// Returns the id of the worker whose pin equals the argument, or null when no worker has
        /// that pin. When several workers share a pin, FirstOrDefault picks one of them with no
        /// ordering given. Any exception is logged as Fatal and thrown again to the caller.
        /// </summary>
        internal static int? GetUserForPin(string pin)
        {

            string userName = string.Empty;
            int? userId = null;
            try
            {
                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    // The connection string is replaced before any query runs, so the context
                    // opens against the configured database and not the one baked into the model.
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
                    // The null-conditional operators turn "no matching worker" into null rather
                    // than a NullReferenceException.
                    userName = trackisEntities.worker.Where(r => r.pin == pin).FirstOrDefault()?.full_name;
                    userId = trackisEntities.worker.Where(r => r.pin == pin).FirstOrDefault()?.id;
                }

            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                throw ex;
            }
            return userId;
        }

        /// <summary>
        /// Inserts one rfid_to_data row linking a tag to a product code, work order and optional
        /// JSON. It returns true on success; on any error it logs and rethrows, so it never returns
        /// false.
        /// </summary>
        internal static bool LinkDataToRFID(string RFIDTagId, string productCode, string workOrder, string json = "")
        {
            try
            {
                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    // Null arguments are stored as empty strings, so these columns never receive
                    // null from this method. For example, workOrder = null is saved as "".
                    trackisEntities.rfid_to_data.Add(new rfid_to_data
                    {
                        tag_id = RFIDTagId ?? "",
                        product_code = productCode ?? "",
                        work_order = workOrder ?? "",
                        json_data = json ?? "",
                        insert_date = DateTime.Now

                    });
                    // Nothing is written until SaveChanges; if it throws, the catch below logs and
                    // rethrows, and the disposed context discards the pending row.
                    trackisEntities.SaveChanges();
                }

                return true;
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                throw ex;
            }
        }

        /// <summary>
        /// Returns one page of rfid_to_data rows, newest first by id. Together with
        /// GetLinkDataCount it supports paging, for example offset 20 with numberOfRecords 10
        /// yields the 21st to 30th newest rows. An offset past the end yields an empty list.
        /// </summary>
        internal static List<rfid_to_data> GetLinkData(int offset, int numberOfRecords)
        {
            List<rfid_to_data> retVal = new List<rfid_to_data>();
            try
            {

                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    // The ordering must come before Skip and Take. Entity Framework needs an
                    // ordered query to apply Skip, and the descending order is what puts the
                    // highest ids on the first page.
                    retVal = trackisEntities.rfid_to_data.OrderByDescending(it => it.id).Skip(offset).Take(numberOfRecords).ToList();
                }

                return retVal;

            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                throw ex;
            }
        }

        /// <summary>
        /// Counts all rfid_to_data rows, typically to work out how many pages GetLinkData can
        /// serve. Errors are logged as Fatal and rethrown.
        /// </summary>
        internal static int GetLinkDataCount()
        {
            try
            {
                int count = 0;
                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    count = trackisEntities.rfid_to_data.Count();
                }

                return count;

            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                throw ex;
            }
        }

        /// <summary>
        /// Creates a new tag-to-label pairing only if the tag id is not yet in the rfid table. An
        /// empty resultMessage means success. Otherwise resultMessage holds an error constant and
        /// resultMessageDetails holds the labels already bound to that tag. Exceptions are not
        /// thrown to the caller but returned as responses, with SqlException logged as Warning and
        /// anything else as Fatal.
        /// </summary>
        internal static RfidPairingResponse PairRfidWithRfidLabel(RfidPairingRequest rfidPairingRequest)
        {
            List<string> rfidsWithDifferentTagLabel;
            RfidPairingResponse rfidPairingResponse;
            try
            {

                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    // All existing labels for the tag are collected, not just the first, so the
                    // error details can list every conflict.
                    rfidsWithDifferentTagLabel = trackisEntities.rfid.Where(rfid => rfid.tag_id == rfidPairingRequest.rfid)
                                               .Select(tag => tag.name).ToList();


                    // Only a tag with no rows at all is inserted. A second request for the same
                    // tag, even with the same label, takes the else branch.
                    if (rfidsWithDifferentTagLabel.Count == 0)
                    {
                        trackisEntities.rfid.Add(new rfid
                        {
                            tag_id = rfidPairingRequest.rfid,
                            name = rfidPairingRequest.tagLabel
                        });

                        // The database write comes first, so validTAGS changes only after the row
                        // has been saved; a failing save jumps to the catch blocks and leaves the
                        // map untouched.
                        trackisEntities.SaveChanges();

                        // A stale entry is removed first so the Add below does not collide with an
                        // existing key. The map entry then always ends up with the new label.
                        if (TrackISWindowsService.validTAGS.ContainsKey(rfidPairingRequest.rfid))
                        {
                            TrackISWindowsService.validTAGS.Remove(rfidPairingRequest.rfid);
                        }

                        TrackISWindowsService.validTAGS.Add(rfidPairingRequest.rfid, rfidPairingRequest.tagLabel);

                        rfidPairingResponse = new RfidPairingResponse
                        {
                            resultMessage  = ""
                        };

                    }
                    else
                    {
                        // For example, if the tag already carries labels "A" and "B",
                        // resultMessageDetails becomes "A, B".
                        rfidPairingResponse = new RfidPairingResponse
                        {
                            resultMessage = ErrorMessages.RFID_TAG_ALREADY_PAIRED_WITH_LABEL,
                            resultMessageDetails = string.Join(", ", rfidsWithDifferentTagLabel)
                        };
                    }

                    return rfidPairingResponse;
                }
            }
            catch (SqlException ex)
            {
                // Database errors are logged at Warning rather than Fatal and reported back with
                // the exception text as details.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);

                rfidPairingResponse = new RfidPairingResponse()
                {
                    resultMessage = ErrorMessages.GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG,
                    resultMessageDetails = ex.Message
                };

                return rfidPairingResponse;
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                rfidPairingResponse = new RfidPairingResponse()
                {
                    resultMessage = ErrorMessages.GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG,
                    resultMessageDetails = ex.Message
                };

                return rfidPairingResponse;
            }
        }

        /// <summary>
        /// Changes the label of an already paired tag. An empty resultMessage means success. A tag
        /// id not present in the rfid table yields RFID_TAG_UPDATE_FAILED_NO_TID_FOUND. Errors are
        /// handled the same way as in PairRfidWithRfidLabel.
        /// </summary>
        internal static RfidPairingResponse UpdatePairRfidWithRfidLabel(RfidPairingRequest rfidPairingRequest)
        {
            rfid rfid;
            RfidPairingResponse rfidPairingResponse;
            try
            {
                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    // Only the first matching row is updated; any other rows with the same tag id
                    // keep their old name.
                    rfid = trackisEntities.rfid.FirstOrDefault(rfid => rfid.tag_id == rfidPairingRequest.rfid);

                    if (rfid != null)
                    {
                        rfid.name = rfidPairingRequest.tagLabel;
                        trackisEntities.SaveChanges();

                        // Unlike pairing, the in-memory map is only updated when it already holds
                        // the tag; a tag missing from validTAGS is not added here.
                        if (TrackISWindowsService.validTAGS.ContainsKey(rfid.tag_id))
                        {
                            TrackISWindowsService.validTAGS[rfid.tag_id] = rfid.name;
                        }

                        rfidPairingResponse = new RfidPairingResponse
                        {
                            resultMessage = ""
                        };
                    }
                    else
                    {
                        rfidPairingResponse = new RfidPairingResponse
                        {
                            resultMessage = ErrorMessages.RFID_TAG_UPDATE_FAILED_NO_TID_FOUND,
                            resultMessageDetails = string.Empty
                        };
                    }


                    return rfidPairingResponse;
                }
            }
            catch (SqlException ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);

                rfidPairingResponse = new RfidPairingResponse()
                {
                    resultMessage = ErrorMessages.GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG,
                    resultMessageDetails = ex.Message
                };

                return rfidPairingResponse;
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                rfidPairingResponse = new RfidPairingResponse()
                {
                    resultMessage = ErrorMessages.GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG,
                    resultMessageDetails = ex.Message
                };

                return rfidPairingResponse;
            }
        }

        /// <summary>
        /// Builds the menu for a worker from the menu_action rows assigned to that worker plus the
        /// rows with no worker, which apply to everyone. Each row becomes a MenuItem carrying its
        /// action type id and title.
        /// </summary>
        internal static GetMenuResponse GetMenuForUser(GetMenuRequest getMenuRequest)
        {
            IQueryable<menu_action> menuItems;
            GetMenuResponse getMenuResponse;
            try
            {
                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    // This is a deferred query; nothing runs against the database until the
                    // foreach below enumerates it, which must happen before the context is
                    // disposed at the end of the using block.
                    menuItems = trackisEntities.menu_action.Where(menuitem => menuitem.id_worker == getMenuRequest.worker_id || menuitem.id_worker == null);

                    if (menuItems != null)
                    {
                        getMenuResponse = new GetMenuResponse()
                        {
                            ResultMessage = ""
                        };

                        foreach (menu_action menuitem in menuItems)
                        {
                            // The list is created lazily, so when no rows match, the response has
                            // an empty ResultMessage and MenuItems left null rather than an empty
                            // list.
                            if (getMenuResponse.MenuItems == null) getMenuResponse.MenuItems = new List<GetMenuResponse.MenuItem>();
                            getMenuResponse.MenuItems.Add(new GetMenuResponse.MenuItem()
                            {
                                action_type = menuitem.id_menu_action_type,
                                title = menuitem.action_title
                            });
                        }

                        return getMenuResponse;
                    }

                    return new GetMenuResponse()
                    {
                        ResultMessage = ErrorMessages.USER_MENU_NOT_DEFINED,
                        ResultMessageDetails = ""
                    };
                }
            }
            catch (SqlException ex)
            {
                // SQL failures are logged as Warning and returned in the response, not thrown.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                return new GetMenuResponse()
                {
                    ResultMessage = ErrorMessages.GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG,
                    ResultMessageDetails = ex.Message
                };
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                return new GetMenuResponse()
                {
                    ResultMessage = ErrorMessages.GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG,
                    ResultMessageDetails = ex.Message
                };
            }
        }

        /// <summary>
        /// Looks up the label paired with one tag id. The same string result carries either the
        /// label or an ErrorMessages constant for "not found" and for failures, so a caller can
        /// tell them apart only by comparing with those constants. A row whose name is null returns
        /// null.
        /// </summary>
        internal static string GetPairedValue(string rfid)
        {
            TrackIS.DataModel.rfid rfidRecord;
            try
            {
                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    rfidRecord = trackisEntities.rfid.FirstOrDefault(rfidItem => rfidItem.tag_id == rfid);

                    if (rfidRecord != null)
                    {
                        return rfidRecord.name;
                    }
                    else
                    {
                        return ErrorMessages.NO_VALUE_FOR_RFID_TAG_ID;
                    }
                }
            }
            catch (SqlException ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                return ErrorMessages.GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG;
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);

                return ErrorMessages.GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG;
            }
        }
        /// <summary>
        /// Resolves a batch of tag ids to RfidItem entries, running one query per tag against the
        /// same context. The output keeps the input order and has one entry per input string,
        /// duplicates included. Tags without a row get a null productName.
        /// </summary>
        internal static List<RfidItem> GetPairedValues(List<string> rfidList)
        {
            List<RfidItem> rfidItemList = new List<RfidItem>();
            rfid rfid;
            try
            {
                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    foreach (string rfidTag in rfidList)
                    {
                        rfid = trackisEntities.rfid.FirstOrDefault(dbRfid => dbRfid.tag_id == rfidTag);
                        if (rfid != null)
                        {
                            rfidItemList.Add(new RfidItem
                            (
                                epc: rfidTag, productName: rfid.name
                            ));
                        }
                        else
                        {
                            rfidItemList.Add(new RfidItem
                            (
                                epc: rfidTag, productName: null
                            ));
                        }

                    }
                }
            }
            catch (SqlException ex)
            {
                // The original exception is only logged; the caller receives a new Exception whose
                // message is the error constant, with no inner exception.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                      CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                throw new Exception(ErrorMessages.GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG);
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                       CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);

                throw new Exception(ErrorMessages.GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG);
            }

            // Reached only when the whole loop completed, so a partial list is never returned.
            return rfidItemList;
        }

        /// <summary>
        /// Returns the option-value pairs for one mobile setting id, falling back to another
        /// setting set when the requested id has none. Errors from either query are logged at Error
        /// level and produce null, so callers must tell null (failure) from an empty list (no data
        /// at all).
        /// </summary>
        internal static List<GetMobileSettingsResponse> GetMobileSettingsForId(int mobile_setting_id)
        {
            try
            {
                List<GetMobileSettingsResponse> getMobileSettingsResponses = new List<GetMobileSettingsResponse>();
                List<mobile_setting_value> mobile_setting_values;
                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    mobile_setting_values = trackisEntities.mobile_setting_value.Where(it => it.mobile_setting_id == mobile_setting_id).ToList();

                    //ako nemam podatke u bazi za dani setting ide defaultni
                    if (mobile_setting_values.Count == 0)
                    {
                        // The fallback set is the one with the smallest mobile_setting_id in the
                        // table. For example, a request for id 7 with rows only for ids 2 and 5
                        // returns the rows of id 2.
                        int? minSettingId = trackisEntities.mobile_setting_value.Min(it => it.mobile_setting_id);

                        // If no smallest id is found, mobile_setting_values stays the empty list
                        // from the first query and an empty result is returned.
                        if (minSettingId.HasValue)
                        {
                            mobile_setting_values = trackisEntities.mobile_setting_value.Where(it => it.mobile_setting_id == minSettingId).ToList();
                        }
                    }

                    foreach (var item in mobile_setting_values)
                    {
                        getMobileSettingsResponses.Add(new GetMobileSettingsResponse()
                        {
                            mobile_setting_option_id = item.mobile_setting_option_id,
                            setting_value = item.setting_value
                        });
                    }

                    return getMobileSettingsResponses;
                }

            }
            catch (SqlException ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                                ex,
                                CommonVariables.Instance.ProgramVersion,
                                Serilog.Events.LogEventLevel.Error);
                return null;

            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                                ex,
                                CommonVariables.Instance.ProgramVersion,
                                Serilog.Events.LogEventLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Saves a URL and its HTML as one mobile_query_store row. It returns true when the save
        /// succeeds and false after logging any failure, never throwing.
        /// </summary>
        internal static bool StoreWebQueryInfo(StoreWebQueryRequest request)
        {
            try
            {
                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    trackisEntities.mobile_query_store.Add(new mobile_query_store
                    {
                        url = request.url,
                        html = request.html
                    });
                    trackisEntities.SaveChanges();
                }

                return true;
            }
            catch (SqlException ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                  CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return false;
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                  CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return false;
            }

        }
        /// <summary>
        /// Loads the work places whose barcode matches, each with its devices and bins, in a single
        /// projected query. Every matching work place is returned, so duplicate barcodes yield
        /// several entries. No match yields an empty list and a failure yields null.
        /// </summary>
        internal static List<GetWorkPlaceSettingsResponse> GetWorkPlaceSettingsForBarcode(string barcode)
        {
            try
            {
                var getWorkPlaceSettingsResponses = new List<GetWorkPlaceSettingsResponse>();

                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    // The projection runs on the database side, so the nested Select calls over
                    // work_place_devices and work_place_bin become part of one SQL statement
                    // rather than lazy loads after the context is gone.
                    var query = trackisEntities.work_place.Where(wp => wp.barcode == barcode)
                        .Select(wp => new GetWorkPlaceSettingsResponse
                        {
                            Id = wp.id,
                            Description = wp.description,
                            Barcode = wp.barcode,
                            OptionalData = wp.optional_data,
                            Devices = wp.work_place_devices.Select(dev => new DeviceDto
                            {
                                Id = dev.id,
                                DeviceIP = dev.device_ip,
                                OutputPinsCsv = dev.output_pins_csv,
                                DeviceType = dev.work_place_device_types.type_name
                            }).ToList(),
                            WorkPlaceBins = wp.work_place_bin.Select(bin => new WorkPlaceBinDto
                            {
                                Id = bin.id,
                                IdWorkPlace = bin.id_work_place,
                                Barcode = bin.barcode,
                                BinNumber = bin.bin_number
                            }).ToList()
                        }).ToList();

                    getWorkPlaceSettingsResponses.AddRange(query);
                }

                return getWorkPlaceSettingsResponses;
            }
            catch (SqlException ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                      CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return null;
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                      CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Finds the work places that own a bin with the given barcode and returns them in the same
        /// shape as GetWorkPlaceSettingsForBarcode. Each response lists all bins of its work place,
        /// not only the bins that matched.
        /// </summary>
        internal static List<GetWorkPlaceSettingsResponse> GetWorkPlaceSettingsForBinBarcode(string binBarcode)
        {
            try
            {
                var getWorkPlaceSettingsResponses = new List<GetWorkPlaceSettingsResponse>();

                using (TrackIS_Entities trackisEntities = new TrackIS_Entities())
                {
                    trackisEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    // The query goes from bins to their owning work place and then de-duplicates.
                    // For example, bins 4 and 5 both with barcode "X" in work place 2 give one
                    // response for work place 2 instead of two.
                    var query = trackisEntities.work_place_bin.Where(bin => bin.barcode == binBarcode)
                        .Select(bin => bin.work_place)
                        .Distinct() 
                        .Select(wp => new GetWorkPlaceSettingsResponse
                        {
                            Id = wp.id,
                            Description = wp.description,
                            Barcode = wp.barcode,
                            OptionalData = wp.optional_data,
                            Devices = wp.work_place_devices.Select(dev => new DeviceDto
                            {
                                Id = dev.id,
                                DeviceIP = dev.device_ip,
                                OutputPinsCsv = dev.output_pins_csv,
                                DeviceType = dev.work_place_device_types.type_name
                            }).ToList(),
                            WorkPlaceBins = wp.work_place_bin.Select(bin => new WorkPlaceBinDto
                            {
                                Id = bin.id,
                                IdWorkPlace = bin.id_work_place,
                                Barcode = bin.barcode,
                                BinNumber = bin.bin_number
                            }).ToList()
                        })
                        .ToList(); 

                    getWorkPlaceSettingsResponses.AddRange(query);
                }

                return getWorkPlaceSettingsResponses;
            }
            catch (SqlException ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                      CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                // As with the barcode lookup, null signals a failure, while an empty list means no
                // bin carries that barcode.
                return null;
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex,
                                      CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return null;
            }
        }



    }
}
