/*
 * Static handlers for the read points of the KTL line. They take the roof tags read at a point and
 * check them against values in data block DB12 of a Siemens S7-1500 PLC. The robot handlers look
 * the chosen roof up in SAP, store the outcome in SQL, and then report back to the PLC through
 * data fields and a status word: DB12.DBW50 at buffer entry, DB12.DBW54 at robot entry, DB12.DBW58
 * after loading, and DB12.DBW62 after unloading and in the test write. The handlers keep no state
 * between calls. Within each handler the order matters: read from the PLC, filter and pick a roof,
 * look it up, insert into SQL, write to the PLC. All handlers except the test write return an
 * empty string on success; most failures return text that starts with ERROR:.
 */
using S7.Net;
using TrackIS.Connector.Jalrofen.BRISALIO;
using TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain;
using TrackIS.Connector.BRISALIO.PralnaLinija.Torronix;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Domain.Siemens;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog.Events;
using System.Threading.Tasks;

namespace TrackIS.Connector.BRISALIO.KTL.Alnoro
{
    /// <summary>
    /// The class has no fields and only static methods, so calls share nothing in memory. Separate
    /// calls coordinate only through DB12 on the PLC and through the SQL stores reached by the
    /// connection strings passed in.
    /// </summary>
    public class KTLBrezice
    {
        /// <summary>
        /// Calls from Robot when the robot needs to peel a roof before entry to the buffer
        /// </summary>
        /// <param name="roofList">A List of TagProperties (Element contains TagEPC, TagName (Roof, can be null) and TagReadScore)</param>
        /// <param name="readPointId">ReadPoint id from TrackIS SQL ReadPointTable, used for writing to QUANEVEL data tables</param>
        /// <param name="SAPUsername">User for connecting to SAP for RFC function module execution</param>
        /// <param name="SAPPassword">Password for connecting to SAP for RFC function module execution</param>
        /// <param name="siemensIP">Siemens PLC IP for reding status and writing values calculated (status of calculation, extracted data from SAP, update HU status)</param>
        /// <param name="trackISSQLConnectionString">QuanevelTrackingDB SQL Connection string (method QuanevelSQLFunctions has several functions for SQL query)</param>
        /// <param name="runInProduction">False for SAP QA and True for SAP P</param>
        public static async Task<string> KTLRobotBufferEntryAction(List<TagProperties> roofList, int readPointId, string SAPUsername, string SAPPassword, string siemensIP, string trackISSQLConnectionString, bool runInProduction)
        {
            // Set only when the PLC supplies the roof for OverrideRoofFromReader. Later it skips
            // the buffer filtration, because that roof did not come from a tag read, and it also
            // skips the SQL insert of the SAP result.
            var roofListReplaced = false;
            // Stays Undefined when the PLC read returns values but none under DB12.DBW0. Later
            // steps then treat it like any request that is neither empty-roof type, so the
            // filtration and the SAP lookup still run.
            var bufferRequestType = BufferRequestType.Undefined;
            try
            {
                // SIEMENS report status of Robot request

                var readResultSiemens = new Dictionary<string, string>();
                // The request format for SiemensFunctions.ReadFromPLC is a LinkedList of address
                // and type pairs. The reply is a dictionary keyed by the same address strings,
                // with the values as text, as the ContainsKey checks below rely on.
                var readRequest = new LinkedList<SiemensReadRequestStructure>();

                // DB12.DBW0 holds the request code that decides which of the paths below the call
                // takes. Every later PLC read and write in this method depends on it.
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Word, address = @"DB12.DBW0" });

                // If this read throws, or returns nothing so that the exception just below is
                // thrown, the catch at the end of this block returns the error text. In that case
                // nothing is written to DB12.DBW50.
                readResultSiemens = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, readRequest);

                // IsNullOrEmpty covers both a null dictionary and an empty one. Either way the
                // read produced nothing usable.
                if (readResultSiemens.IsNullOrEmpty())
                {
                    throw new Exception(string.Format(@"Read result for readRequest with {0} parameters resulted in no values read - something went wrong! (DB12.DBW0)",readRequest.Count));
                }

                // If the key is absent, none of the request-type branches below run and the
                // request type keeps its Undefined value.
                if (readResultSiemens.ContainsKey(@"DB12.DBW0"))
                {
                    // The text read from DB12.DBW0 is assigned directly to the request type. From
                    // here on the branches compare it against the BufferRequestType values rather
                    // than against the raw text.
                    bufferRequestType = readResultSiemens[@"DB12.DBW0"];
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), @"Status zahtevka na vhodu v buffer " + bufferRequestType);

                    // Posebnih dejanj pri BufferRequestType.ReadRFID ni (sam branje rfid tagov, kar se odvija pred temi metodami - v KTLController)
                    if (BufferRequestType.ReadRFID.Equals(bufferRequestType)) { }

                    // No work is done here for EmptyRoofWithTagReturnToPLC. It differs from other
                    // types only further down, where SAP is skipped and a synthetic result is
                    // built for the selected roof.
                    if (BufferRequestType.EmptyRoofWithTagReturnToPLC.Equals(bufferRequestType)) { }

                    // Clearing the list sends the selection step into its empty-list branch. For
                    // this request type only, that branch writes 1 to DB12.DBW50 and continues
                    // instead of failing.
                    if (BufferRequestType.EmptyRoofWithNoAction.Equals(bufferRequestType))
                    {
                        roofList.Clear(); // Clear roof List
                    }


                    // Roof is taken from the PLC and a flag is set to skip buffer filtration and insert
                    if (BufferRequestType.OverrideRoofFromReader.Equals(bufferRequestType))
                    {
                        // The dictionary and the request list are reused for a second read. The
                        // DB12.DBW0 value is not needed again on this path, because the warning
                        // check below, which reads it, excludes this request type.
                        readResultSiemens.Clear();
                        readRequest.Clear();

                        readRequest = new LinkedList<SiemensReadRequestStructure>();

                        readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD104" }); // Roof number

                        // DB12.DBD104 is also where this method later writes the chosen roof in
                        // its data write, so the value the PLC already holds replaces every tag
                        // that was read.
                        readResultSiemens = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, readRequest);

                        if (readResultSiemens.IsNullOrEmpty())
                        {
                            throw new Exception(string.Format(@"Read result for readRequest with {0} parameters resulted in no values read - something went wrong! (DB12.DBD104)",readRequest.Count));
                        }

                        if (readResultSiemens.ContainsKey(@"DB12.DBD104"))
                        {
                            // The log uses Information level because this path deliberately
                            // discards every tag read for the call.
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $@"On demand replacement of roof read results with PLC ROOF Value  (Reading DB12.DBD104 - demand created by Robot)", _Level: LogEventLevel.Information);
                            roofList.Clear(); // Clear roof List
                            // A single synthetic entry with score 1 is certain to be the maximum,
                            // so the selection below picks this PLC roof. The EPC text appears in
                            // this method only in the unpaired-tag error message.
                            roofList = new List<TagProperties>
                            {
                                new TagProperties { TagEPC = "EPC not available (source = PLC)", TagName = readResultSiemens[@"DB12.DBD104"], TagReadScore = 1 },
                            };

                            roofListReplaced = true;
                        }
                    }

                    // Any code other than the four handled types only produces a warning.
                    // Processing then goes on as for ReadRFID, since later steps test only for the
                    // two empty-roof types.
                    if (!BufferRequestType.ReadRFID.Equals(bufferRequestType) &&
                     !BufferRequestType.EmptyRoofWithTagReturnToPLC.Equals(bufferRequestType) &&
                     !BufferRequestType.EmptyRoofWithNoAction.Equals(bufferRequestType) &&
                     !BufferRequestType.OverrideRoofFromReader.Equals(bufferRequestType)
                    )
                    {
                        // The raw DB12.DBW0 text is put into the warning so the unexpected code
                        // can be found in the log.
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"Value in DB12.DBW0 is not valid -> assuming value 1 (value: {0},  expected was 1, 2 or 3) (Reading DB12.DBW0 - RobotBufferEntry)", readResultSiemens[@"DB12.DBW0"]), _Level: LogEventLevel.Warning);
                    }

                }
            }
            catch (Exception exNapaka)
            {
                // A failed or empty read of the request code ends the call here with no status
                // written to DB12.DBW50, so the PLC receives no answer for this request.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Reading DB12.DBW0 - RobotBufferEntry)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (Reading DB12.DBW0 - RobotBufferEntry)", exNapaka.Message, exNapaka.StackTrace);
            }

            // Filter roof list that were read on QR 
            // Compare to PLC roof request
            if (!roofListReplaced)
            {
                // This filtration runs for every request type except OverrideRoofFromReader,
                // including EmptyRoofWithNoAction, whose list is already empty and stays empty.
                try
                {
                    var readResultSiemens = new Dictionary<string, string>();
                    var readRequest = new LinkedList<SiemensReadRequestStructure>();

                    // Five DInt slots, 4 bytes apart from DB12.DBD300 to DB12.DBD316, hold the
                    // roof numbers the log below labels Buffer ROOFs. They are compared as text
                    // against tag names.
                    readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD300" });
                    readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD304" });
                    readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD308" });
                    readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD312" });
                    readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD316" });

                    // If this read fails, the call ends with the Filter roof error and writes
                    // nothing to DB12.DBW50.
                    readResultSiemens = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, readRequest);

                    if (readResultSiemens.IsNullOrEmpty())
                    {
                        throw new Exception(string.Format(@"Read result for readRequest with {0} parameters resulted in no values read - something went wrong!", readRequest.Count));
                    }

                    // This copy exists only so the warning below can show the list as it was
                    // before filtration.
                    var originalList = roofList.ToList();

                    // Removes every tag whose name equals any slot value. Example: tags 1203 and
                    // 1410 with slots 1203, 0, 0, 0, 0 leave only 1410, so a roof already listed
                    // in the buffer cannot be taken in again.
                    roofList = roofList.Where(item => !readResultSiemens.Values.Contains(item.TagName)).ToList();

                    // An empty result is only logged here. The failure status to the PLC is
                    // written by the selection step that follows.
                    if (roofList.Count == 0)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), @"No ROOF left after buffer content filtration of results! Content of roofList before filtration: " + string.Join(@"; ", originalList.Select(tag => $@"ROOF: {tag.TagName} SCORE: {tag.TagReadScore}")) + @" >>> Buffer ROOFs: " + string.Join(@"; ", readResultSiemens.Select(tag => @"ROOF: " + tag.Value)), _Level: LogEventLevel.Warning);
                    }
                }
                catch (Exception exNapaka)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Filter roof PLC READ BUFFER ENTRY)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                    return string.Format(@"ERROR:{0} STACK TRACE:{1} (Filter roof PLC READ BUFFER ENTRY)", exNapaka.Message, exNapaka.StackTrace);
                }
            }

            // roof stays empty unless a tag is selected. On the EmptyRoofWithNoAction path that
            // empty value is carried into the synthetic result and the SQL insert.
            var roof = @"";

            try
            {
                // On the override path the list holds only the synthetic PLC entry, so this test
                // passes and that entry is selected.
                if (roofList != null && roofList.Count > 0)
                {
                    // Select roof with Max read score 
                    var maxTagScore = roofList.Max(tag => Convert.ToDecimal(tag.TagReadScore));
                    // Both the Max and this comparison use Convert.ToDecimal, so like values are
                    // compared. FirstOrDefault returns the earliest tag in list order among ties.
                    // Example: scores 0.7, 0.9, 0.9 give a maximum of 0.9, and the second tag is
                    // picked.
                    var elementWithMaxReadScore = roofList.FirstOrDefault(tag => Convert.ToDecimal(tag.TagReadScore) == maxTagScore);

                    roof = elementWithMaxReadScore.TagName;

                    // A best tag without a roof name counts as unpaired. 12 is written to
                    // DB12.DBW50, and the throw that follows turns the call into an error return.
                    if (string.IsNullOrEmpty(roof))
                    {
                        try
                        {
                            var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                            writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW50", value = 12.ToString() });
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $@"PLC request DB12.DBW50 value: {writeRequest.First.Value.value} vartype: {writeRequest.First.Value.varType} address:{writeRequest.First.Value.address} ");
                            var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                            // WriteToPLC signals success with an empty string; any other text is
                            // its error message. Here that message is thrown and returned as the
                            // Roof not paired error.
                            if (!resultSiemens.IsNullOrEmpty())
                            {
                                throw new Exception(resultSiemens);
                            }
                        }
                        catch (Exception exNapaka)
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Roof not paired)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                            return string.Format(@"ERROR:{0} STACK TRACE:{1} (Roof not paired)", exNapaka.Message, exNapaka.StackTrace);
                        }

                        // This is reached only after the 12 was written. The outer catch logs the
                        // message and returns it.
                        throw new Exception(string.Format(@"RFID tag on ROOF selected as the best at BUFFER ENTRY is not paired. Number of results received is {0}, Selected tag EPC: {1}", roofList.Count, elementWithMaxReadScore.TagEPC));
                    }
                }
                else
                {
                    try
                    {
                        // This branch runs when nothing survived filtration, or when the list was
                        // cleared for EmptyRoofWithNoAction.
                        var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                        
                        // For EmptyRoofWithNoAction the list was cleared earlier, so that request
                        // type always takes this branch.
                        if (BufferRequestType.EmptyRoofWithNoAction.Equals(bufferRequestType))
                        {
                            // Roof with no read request (empty roof or with no bar code on it) should proceed to buffer
                            writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW50", value = 1.ToString() });
                            // This is the only empty-list path that does not fail. DB12.DBW50 gets
                            // 1, and the method continues with an empty roof.
                            var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                            if (!resultSiemens.IsNullOrEmpty())
                            {
                                throw new Exception(resultSiemens);
                            }

                            // On this path the request is logged only after the write has
                            // succeeded.
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $@"PLC request DB12.DBW50 value: {writeRequest.First.Value.value} vartype: {writeRequest.First.Value.varType} address:{writeRequest.First.Value.address} ");
                        }
                        else
                        {
                            // No QR in buffer - request not satisfied 
                            writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW50", value = 10.ToString() });
                            // Every other request type that reaches an empty list writes 10 to
                            // DB12.DBW50 here.
                            var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                            if (!resultSiemens.IsNullOrEmpty())
                            {
                                throw new Exception(resultSiemens);
                            }
                            // With 10 written, this throw lands in the catch just below. The call
                            // then returns the write description as its error under Roof not read.
                            throw new Exception($@"PLC request DB12.DBW50 value: {writeRequest.First.Value.value} vartype: {writeRequest.First.Value.varType} address:{writeRequest.First.Value.address} ");
                        }

                        
                    }
                    catch (Exception exNapaka)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Roof not read)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                        return string.Format(@"ERROR:{0} STACK TRACE:{1} (Roof not read)", exNapaka.Message, exNapaka.StackTrace);
                    }

                    if (BufferRequestType.EmptyRoofWithTagReturnToPLC.Equals(bufferRequestType))
                    {
                        throw new Exception(string.Format(@"None of the ROOF numbers in received roof list is suitable to continue with procedure. Number of roofs received is {0}, after filtration none is available (their status indicates they are in buffer already)", roofList.Count));
                    }
                }
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Filter roof BUFFER ENTRY)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (Filter roof BUFFER ENTRY)", exNapaka.Message, exNapaka.StackTrace);
            }


            // result is set on every path that reaches the insert: either by the SAP call or by
            // the synthetic result for the two empty-roof types. Every SAP failure path returns
            // before result is used.
            ZTPV_KTL_1280 result;


            // Only the two empty-roof request types skip SAP. ReadRFID, OverrideRoofFromReader and
            // any unrecognised code all look up the selected roof.
            if (!BufferRequestType.EmptyRoofWithTagReturnToPLC.Equals(bufferRequestType) &&
                !BufferRequestType.EmptyRoofWithNoAction.Equals(bufferRequestType)
            ) {
                // Execute SAP RFC function module and write response to SIEMENS PLC
                // Removed List<string> & removed foreach - selecting single roof from max score (best read)
                try
                {
                    // A new SAPCommunication is built from the credentials on every call; this
                    // method caches nothing between calls.
                    var sapCommunication = new SAPCommunication(SAPUsername, SAPPassword, runInProduction);
                    // GetRoofInfo is the only awaited call in the method. All the PLC and SQL
                    // calls here run synchronously.
                    result = await sapCommunication.GetRoofInfo(roof);

                    // E_RESULT_NUM 1 gets its own PLC code: 14 is written to DB12.DBW50. The throw
                    // below is then caught by the inner catch, which returns the SAP status text.
                    // The outer catch, and its write of 13, is not reached on this path.
                    if (result.E_RESULT_NUM == 1)
                    {
                        try
                        {
                            var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                            writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW50", value = 14.ToString() });
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $@"PLC request DB12.DBW50 value: {writeRequest.First.Value.value} vartype: {writeRequest.First.Value.varType} address:{writeRequest.First.Value.address} ");
                            var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                            if (!resultSiemens.IsNullOrEmpty())
                            {
                                throw new Exception(resultSiemens);
                            }
                            // The SAP status text and number reach the returned error through the
                            // inner catch.
                            throw new Exception(string.Format(@"Status roofa vrnjen iz GetGUM v SAP za roof {0} je {1} ({2})", roof, result.E_RESULT_STR, result.E_RESULT_NUM));
                        }
                        catch (Exception exSAPInvalid)
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (SAP Roof in invalid state - Status to PLC Write)", exSAPInvalid.Message, exSAPInvalid.StackTrace), _Level: LogEventLevel.Error);
                            return string.Format(@"ERROR:{0} STACK TRACE:{1} (SAP Roof in invalid state  - Status to PLC Write)", exSAPInvalid.Message, exSAPInvalid.StackTrace);
                        }

                    }

                    // Any other non-zero result, for example 2, goes to the outer catch and ends
                    // with 13 in DB12.DBW50. Only 0 lets the method continue.
                    if (result.E_RESULT_NUM != 0)
                    {
                        throw new Exception(result.E_RESULT_STR);
                    }
                }
                catch (Exception exNapaka)
                {
                    // 13 is written for an exception from the SAP call itself and for a non-zero
                    // result other than 1. If this write fails, its error is returned instead of
                    // the SAP error.
                    try { 
                        var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW50", value = 13.ToString() });
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $@"PLC request DB12.DBW50 value: {writeRequest.First.Value.value} vartype: {writeRequest.First.Value.varType} address:{writeRequest.First.Value.address} ");
                        var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                        if (!resultSiemens.IsNullOrEmpty())
                        {
                            throw new Exception(resultSiemens);
                        }
                    }
                    catch (Exception exSAPUnavailable)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (SAP Unavailable - Status to PLC Write)", exSAPUnavailable.Message, exSAPUnavailable.StackTrace), _Level: LogEventLevel.Error);
                        return string.Format(@"ERROR:{0} STACK TRACE:{1} (SAP Unavailable - Status to PLC Write)", exSAPUnavailable.Message, exSAPUnavailable.StackTrace);
                    }

                    // After a successful write of 13, the original SAP error is logged and
                    // returned.
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (GetHUM)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                    return string.Format(@"ERROR:{0} STACK TRACE:{1} (GetHUM)", exNapaka.Message, exNapaka.StackTrace);
                }
            } else
            {
                // Skipping the SAP entry for roof in buffer - Returning (18.12.2023) - Generated as BAPI response to speed up process later on
                result = new ZTPV_KTL_1280();
                // E_RESULT_NUM 0 lets the synthetic result pass the insert and PLC-write checks
                // below exactly as a successful SAP reply would.
                result.E_RESULT_NUM = 0;
                // The text shows which empty-roof type produced this synthetic result, so it
                // cannot be mistaken for a real SAP reply.
                result.E_RESULT_STR = BufferRequestType.EmptyRoofWithTagReturnToPLC.Equals(bufferRequestType) ? "PLC request status 3 - Roof with no material loaded (empty roof, return TAG number)" : "PLC request status 4 -Roof with no material loaded (empty roof, return WITHOUT TAG)";

                // Override result with available data
                int roofNum = -1;
                // When roof parses as an int, HUMNUMBERIN carries the roof number itself. Example:
                // roof 1410 gives 1410. The empty roof of EmptyRoofWithNoAction does not parse, so
                // HUMNUMBERIN keeps its default and the note is appended.
                if (int.TryParse(roof, out roofNum))
                {
                    result.HUMNUMBERIN = roofNum;
                }
                else
                {
                    result.E_RESULT_STR += $@". Also could not convert roof in string format to int (value parsed to int: {roof})";
                }
            }

            // Insert - skipped if result code is not 0 or roof was taken from the PLC
            if (!roofListReplaced && result != null && result.E_RESULT_NUM == 0)
            {
                // The insert runs for every zero result, real or synthetic, unless the roof came
                // from the PLC. Because it comes before the PLC data write, a SQL failure returns
                // before DB12.DBW50 receives its success value.
                try
                {
                    KTLSQLFunctions.InsertHUMInfo(roof, readPointId, trackISSQLConnectionString, result, runInProduction);
                }
                catch (Exception exNapaka)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of HUM)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                    return string.Format(@"ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of HUM)", exNapaka.Message, exNapaka.StackTrace);
                }
            }


            // Write data for Robot response (only in case of error result SAP OK or values received locally - not required only in BufferRequestType.EmptyRoofWithNoAction)
            if (!BufferRequestType.EmptyRoofWithNoAction.Equals(bufferRequestType))
            {
                // This block is reached for every request type except EmptyRoofWithNoAction, which
                // already wrote its 1 to DB12.DBW50 in the empty-list branch.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $@"Robot entry request type: {bufferRequestType} Rezultats SAP: {result.E_RESULT_NUM}");

                if (result != null && result.E_RESULT_NUM == 0)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), @"Zapis vrednosti: " + 1);

                    try
                    {
                        var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                        // The data block for the robot starts at DB12.DBD100 with HUMNUMBERIN, the
                        // roof, MATNR and WEIGHTBR. For EmptyRoofWithTagReturnToPLC, the fields
                        // other than HUMNUMBERIN come from a freshly constructed ZTPV_KTL_1280.
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = @"DB12.DBD100", value = result.HUMNUMBERIN.ToString() });
                        // The chosen roof is written from its text form as a DInt. On the override
                        // path this writes back the value that was read from this same address.
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = @"DB12.DBD104", value = roof });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = @"DB12.DBD108", value = result.MATNR.ToString() });
                        // WEIGHTBR and the surface value at DB12.DBD124 are written as Real.
                        // DB12.DBB116 and DB12.DBB128 receive the fixed unit texts kg and m2.
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Real, address = @"DB12.DBD112", value = result.WEIGHTBR.ToString() });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = @"DB12.DBB116", value = @"kg" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Real, address = @"DB12.DBD124", value = result.K_019_128300_POVRSINA.ToString() }); // Surface
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = @"DB12.DBB128", value = @"m2" });
                        // Each SAP flag becomes one PLC bit. Only the exact text 1 becomes true;
                        // anything else, including null or empty, becomes false. The bits fill
                        // DB12.DBX212.0 to .7 and then DB12.DBX213.0 to .4.
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX208.0", value = result.K_001_128300_LAKIRANJE == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Int, address = @"DB12.DBW210", value = result.K_010_128300_DEBELINA });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX212.0", value = result.K_037_128300_JEDKANJE == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX212.1", value = result.K_046_128300_RAZMASCEVANJE1 == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX212.2", value = result.K_055_128300_RAZMASCEVANJE2 == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX212.3", value = result.K_073_128300_ULTRAZVOK2 == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX212.4", value = result.K_082_128300_ULTRAZVOK3 == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX212.5", value = result.K_091_128300_ULTRAZVOK9 == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX212.6", value = result.K_100_128300_IZPIHOVANJE == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX212.7", value = result.K_109_128300_SOBE == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX213.0", value = result.K_118_128300_SPUSCANJE == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX213.1", value = result.K_127_128300_ODCEJANJE == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX213.2", value = result.K_136_128300_UPOCASNITEV == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX213.3", value = result.K_145_128300_OSCILACIJA == @"1" ? @"true" : @"false" });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX213.4", value = result.K_154_128300_SUSENJE == @"1" ? @"true" : @"false" });
                        // Temperature goes to the Int at DB12.DBW214, with the unit text C at
                        // DB12.DBB216.
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Int, address = @"DB12.DBW214", value = result.K_064_128300_TEMPERATURA.ToString() });
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = @"DB12.DBB216", value = @"C" });
                        // The success value 1 for DB12.DBW50 is the last entry in the same write
                        // request as the data fields.
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW50", value = 1.ToString() });
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $@"PLC request DB12.DBW50 value: {writeRequest.First.Value.value} vartype: {writeRequest.First.Value.varType} address:{writeRequest.First.Value.address} ");
                        var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                        // The raw write result is logged before the check, so a failed write shows
                        // up both here and in the catch.
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), @"Zapis DataReadOrWriten result " + resultSiemens);
                        if (!resultSiemens.IsNullOrEmpty())
                        {
                            throw new Exception(resultSiemens);
                        }
                    }
                    catch (Exception exNapaka)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (GetHUM TO PLC Write)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                        return string.Format(@"ERROR:{0} STACK TRACE:{1} (GetHUM TO PLC Write)", exNapaka.Message, exNapaka.StackTrace);
                    }
                }
                else
                {
                    // No data - value 0 / 00000000
                    try
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), @"Zapis Nodata");
                        var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = @"DB12.DBW50", value = 11.ToString() });
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $@"PLC request DB12.DBW50 value: {writeRequest.First.Value.value} vartype: {writeRequest.First.Value.varType} address:{writeRequest.First.Value.address} ");
                        var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), @"Zapis Nodata result " + resultSiemens);
                        if (!resultSiemens.IsNullOrEmpty())
                        {
                            throw new Exception(resultSiemens);
                        }
                    }
                    catch (Exception exNapaka)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (No data from SAP - GetHUM TO PLC Write)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                        return string.Format(@"ERROR:{0} STACK TRACE:{1} (No data from SAP - GetHUM TO PLC Write)", exNapaka.Message, exNapaka.StackTrace);
                    }
                }
            }

            // An empty string means success. Every failure path in this method returns text that
            // starts with ERROR:.
            return "";

        }


        /// <summary>
        /// Calls from Robot and determines if exit has less or more 3 or more roofs
        /// </summary>
        /// <param name="roofList">A List of TagProperties (Element contains TagEPC, TagName (Roof, can be null) and TagReadScore)</param>
        /// <param name="readPointId">ReadPoint id from TrackIS SQL ReadPointTable, used for writing to QUANEVEL data tables</param>
        /// <param name="SAPUsername">User for connecting to SAP for RFC function module execution</param>
        /// <param name="SAPPassword">Password for connecting to SAP for RFC function module execution</param>
        /// <param name="siemensIP">Siemens PLC IP for reding status and writing values calculated (status of calculation, extracted data from SAP, update HU status)</param>
        /// <param name="trackISSQLConnectionString">QuanevelTrackingDB SQL Connection string (method QuanevelSQLFunctions has several functions for SQL query)</param>
        /// <param name="runInProduction">False for SAP QA and True for SAP P</param>
        public static async Task<string> KTLRobotEntryAction(List<TagProperties> roofList, int readPointId, string SAPUsername, string SAPPassword, string siemensIP, string trackISSQLConnectionString, bool runInProduction)
        {

            // Read PLC Roof OHK - Siemens
            var robotReportedRoof = @"";
            try
            {
                var readResultSiemens = new Dictionary<string, string>();
                var readRequest = new LinkedList<SiemensReadRequestStructure>();

                // This reads the same five slots, DB12.DBD300 to DB12.DBD316, as the buffer-entry
                // filtration. The filter below keeps matching tags instead of removing them.
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD300" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD304" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD308" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD312" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD316" });

                readResultSiemens = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, readRequest);

                if (readResultSiemens.IsNullOrEmpty())
                {
                    throw new Exception(string.Format(@"Read result for readRequest with {0} parameters resulted in no values read - something went wrong!", readRequest.Count));
                }

                var originalList = roofList.ToList();

                // Keeps only tags whose name appears in one of the slots, the reverse of the
                // buffer-entry filter. Example: tags 1203 and 1410 with slots 1203, 0, 0, 0, 0
                // leave only 1203.
                roofList = roofList.Where(item => readResultSiemens.Values.Contains(item.TagName)).ToList();

                // An empty match is logged at Error level but does not stop the call; the roof
                // reported by the robot may still supply a roof below.
                if (roofList.Count == 0)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), @"No ROOF left after buffer content filtration of results! Content of roofList before filtration: " + string.Join(@"; ", originalList.Select(tag => $@"ROOF: {tag.TagName} SCORE: {tag.TagReadScore}")) + @" >>> Buffer ROOFs: " + string.Join(@"; ", readResultSiemens.Select(tag => @"ROOF: " + tag.Value)), _Level: LogEventLevel.Error);
                }

                // The last slot, DB12.DBD316, is also taken as the roof the robot reports. If the
                // key is absent, the indexer throws here and the catch below ends the call.
                robotReportedRoof = readResultSiemens[@"DB12.DBD316"];

            }
            catch (Exception exNapaka)
            {
                // Read failures in this step are logged at Warning level. They return before any
                // status is written to DB12.DBW54.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Filter roof PLC READ ROBOT ENTRY)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Warning);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (Filter roof PLC READ ROBOT ENTRY)", exNapaka.Message, exNapaka.StackTrace);
            }

            var roof = @"";

            // The text 0 from the PLC means no usable roof. Example: with no matching tags and a
            // PLC value of 1410, roof becomes 1410; with a PLC value of 0, roof stays empty and
            // the call fails below.
            if (roofList.IsNullOrEmpty() && robotReportedRoof != "0")
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Na vhodu v robotsko celico ni bilo prebranega roofa, zato se vzame roof, ki ga sporoča PLC robota (" + robotReportedRoof + ")", _Level: LogEventLevel.Warning);
                roof = robotReportedRoof;
            } else if (robotReportedRoof == "0") {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "VHOD: Robot poroča neustrezno vrednost roofa (" + robotReportedRoof + ")", _Level: LogEventLevel.Warning);
            }

            // Roof is explicitly communicated from Robot (if available), else the best option taken from the bar-code reader

            try
            {
                if (roofList != null && roofList.Count > 0)
                {
                    // Select roof with Max read score 
                    var maxTagScore = roofList.Max(tag => Convert.ToDecimal(tag.TagReadScore));
                    // As at buffer entry, a tie at the maximum score goes to the earliest tag in
                    // list order.
                    var elementWithMaxReadScore = roofList.FirstOrDefault(tag => Convert.ToDecimal(tag.TagReadScore) == maxTagScore);

                    roof = elementWithMaxReadScore.TagName;

                    // When tags remain, a non-zero PLC value wins whenever it differs from the
                    // best tag. Example: best tag 1203 with PLC 1410 gives 1410, while PLC 0 keeps
                    // 1203.
                    if (!roof.Equals(robotReportedRoof)  && robotReportedRoof != "0")
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $@"VHOD V ROBOTA: Izbrani ROOF ({roof}) se ne ujema z ROOFom iz PLCja ({robotReportedRoof}), zato se vzame vrednost iz PLCja.", _Level: LogEventLevel.Warning);
                        roof = robotReportedRoof;
                    } else if (robotReportedRoof == "0") {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "VHOD: Robot poroča neustrezno vrednost roofa (" + robotReportedRoof + ")", _Level: LogEventLevel.Warning);
                    }

                }
                else if (string.IsNullOrEmpty(roof))
                {
                    // Reached only when no tag matched and the PLC gave 0 or an empty value. 10 is
                    // written to DB12.DBW54, and the throw below returns an error.
                    try
                    {
                        var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW54", value = 10.ToString() });
                        var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                        if (!resultSiemens.IsNullOrEmpty())
                        {
                            throw new Exception(resultSiemens);
                        }
                    }
                    catch (Exception exNapaka)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Roof not read)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                        return string.Format(@"ERROR:{0} STACK TRACE:{1} (Roof not read)", exNapaka.Message, exNapaka.StackTrace);
                    }

                    // roofList was rebuilt by the filter, so the count in this message is 0 here.
                    throw new Exception(string.Format(@"None of the ROOF numbers in received roof list is suitable to continue with procedure. Number of roofs received is {0}, after filtration none is available (their status indicates they are in buffer already)", roofList.Count));
                }
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Filter roof ROBOT ENTRY)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (Filter roof ROBOT ENTRY)", exNapaka.Message, exNapaka.StackTrace);
            }

            // Execute SAP RFC function module and write response to SIEMENS PLC
            // Removed List<string> & removed foreach - selecting single roof from max score (best read)
            ZTPV_KTL_1280 result;
            try
            {
                // Unlike buffer entry, this method has no request-type check: every call that gets
                // this far looks the roof up in SAP.
                var sapCommunication = new SAPCommunication(SAPUsername, SAPPassword, runInProduction);
                result = await sapCommunication.GetRoofInfo(roof);

                if (result.E_RESULT_NUM != 0)
                {
                    // A non-zero SAP result writes 11 to DB12.DBW54 and then throws the SAP status
                    // text into the catch below.
                    var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW54", value = 11.ToString() });
                    var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                    if (!resultSiemens.IsNullOrEmpty())
                    {
                        throw new Exception(resultSiemens);
                    }

                    throw new Exception(result.E_RESULT_STR);
                }
            }
            catch (Exception exNapaka)
            {
                try
                {
                    // The catch writes 10 to DB12.DBW54 for any exception from the lookup block.
                    // If that write fails, the failure is only logged, and the original error is
                    // still logged and returned.
                    var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW54", value = 10.ToString() });
                    var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                    if (!resultSiemens.IsNullOrEmpty())
                    {
                        throw new Exception(resultSiemens);
                    }
                }
                catch (Exception siemensException)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (GetHUM PLC status write)", siemensException.Message, siemensException.StackTrace), _Level: LogEventLevel.Error);
                }

                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (GetHUM with empty result)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (GetHUM with empty result)", exNapaka.Message, exNapaka.StackTrace);
            }

            // Insert
            if (result != null && result.E_RESULT_NUM == 0)
            {
                // Failed SAP lookups have already returned, so the insert and the data write below
                // both run for every call that reaches this point.
                try
                {
                    // A SQL failure returns before the data write, so DB12.DBW54 does not receive
                    // its success value.
                    KTLSQLFunctions.InsertHUMInfo(roof, readPointId, trackISSQLConnectionString, result, runInProduction);
                }
                catch (Exception exNapaka)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of HUM)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                    return string.Format(@"ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of HUM)", exNapaka.Message, exNapaka.StackTrace);
                }
            }

            // Write data for Robot response
            if (result != null && result.E_RESULT_NUM == 0)
            {
                try
                {
                    var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                    // Same fields and order as the buffer-entry write, shifted by 300 bytes:
                    // DB12.DBD100 becomes DB12.DBD400 and DB12.DBX212 becomes DB12.DBX512. The
                    // status goes to DB12.DBW54 instead of DB12.DBW50.
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = @"DB12.DBD400", value = result.HUMNUMBERIN.ToString() });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = @"DB12.DBD404", value = roof });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = @"DB12.DBD408", value = result.MATNR.ToString() });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Real, address = @"DB12.DBD412", value = result.WEIGHTBR.ToString() });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = @"DB12.DBB416", value = @"kg" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Real, address = @"DB12.DBD424", value = result.K_019_128300_POVRSINA.ToString() }); // Surface
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = @"DB12.DBB428", value = @"m2" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX508.0", value = result.K_001_128300_LAKIRANJE == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Int, address = @"DB12.DBW510", value = result.K_010_128300_DEBELINA });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX512.0", value = result.K_037_128300_JEDKANJE == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX512.1", value = result.K_046_128300_RAZMASCEVANJE1 == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX512.2", value = result.K_055_128300_RAZMASCEVANJE2 == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX512.3", value = result.K_073_128300_ULTRAZVOK2 == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX512.4", value = result.K_082_128300_ULTRAZVOK3 == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX512.5", value = result.K_091_128300_ULTRAZVOK9 == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX512.6", value = result.K_100_128300_IZPIHOVANJE == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX512.7", value = result.K_109_128300_SOBE == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX513.0", value = result.K_118_128300_SPUSCANJE == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX513.1", value = result.K_127_128300_ODCEJANJE == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX513.2", value = result.K_136_128300_UPOCASNITEV == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX513.3", value = result.K_145_128300_OSCILACIJA == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = @"DB12.DBX513.4", value = result.K_154_128300_SUSENJE == @"1" ? @"true" : @"false" });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Int, address = @"DB12.DBW514", value = result.K_064_128300_TEMPERATURA.ToString() });
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = @"DB12.DBB516", value = @"C" });
                    // The success value 1 for DB12.DBW54 travels in the same request as the data
                    // fields.
                    writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW54", value = 1.ToString() });
                    var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                    if (!resultSiemens.IsNullOrEmpty())
                    {
                        throw new Exception(resultSiemens);
                    }

                }
                catch (Exception exNapaka)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (GetHUM TO PLC Write)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                    return string.Format(@"ERROR:{0} STACK TRACE:{1} (GetHUM TO PLC Write)", exNapaka.Message, exNapaka.StackTrace);
                }
            }

            // An empty string means success; every failure above returns ERROR: text.
            return "";
        }


        /// <summary>
        /// Calls from Robot when completing loading on Caldan - reading from TOP and BOTTOM quality box (on robot PLC) and writing to local TrackIS database (independent of SAP BApi call)
        /// </summary>
        /// 
        public static string KTLRobotFinishedCaldanLoadingAction(string SAPUsername, string SAPPassword, string siemensIP, string trackISSQLConnectionString, int readPointId, bool runInProduction)
        {
            // Declared outside the try because both SQL steps after it compare the number of
            // values returned with the number requested.
            var readResultSiemens = new Dictionary<string, string>();
            var readRequest = new LinkedList<SiemensReadRequestStructure>();
            try
            {
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD700" });               // Roof number
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD704" });               // Bobbin number
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD708" });               // Article number
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = @"DB12.DBD712" });               // Weight
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = @"DB12.DBB716", optionalStringLength = 2 });       // Unit of weight

                // Each group of five is followed by a Real and a two-character string. Group plus
                // pair repeat every 36 bytes: groups at 700, 736 and 772, pairs at 724, 760 and
                // 796.
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = @"DB12.DBD724" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = @"DB12.DBB728", optionalStringLength = 2 });

                // Ostalo za 4 RFID branja - tako je mogoče vseh 12 tagov prebrati hkrati in sicer iz HMI
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD736" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD740" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD744" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = @"DB12.DBD748" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = @"DB12.DBB752", optionalStringLength = 2 });

                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = @"DB12.DBD760" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = @"DB12.DBB764", optionalStringLength = 2 });

                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD772" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD776" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD780" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = @"DB12.DBD784" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = @"DB12.DBB788", optionalStringLength = 2 });

                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = @"DB12.DBD796" });
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = @"DB12.DBB800", optionalStringLength = 2 });

                // From DB12.DBX808 on, the flags, the Int at DB12.DBW810, the Int at DB12.DBW814
                // and the unit at DB12.DBB816 sit at the buffer-entry write's offsets from
                // DB12.DBX208 onward, shifted by 600 bytes.
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX808.0" });             // K_001_128300_LAKIRANJE
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Int, address = @"DB12.DBW810" });              // K_010_128300_DEBELINA

                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX812.0" });             // K_037_128300_JEDKANJE
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX812.1" });             // K_046_128300_RAZMASCEVANJE1
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX812.2" });             // K_055_128300_RAZMASCEVANJE2
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX812.3" });             // K_073_128300_ULTRAZVOK2
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX812.4" });             // K_082_128300_ULTRAZVOK3
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX812.5" });             // K_091_128300_ULTRAZVOK9
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX812.6" });             // K_100_128300_IZPIHOVANJE
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX812.7" });             // K_109_128300_SOBE
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX813.0" });             // K_118_128300_SPUSCANJE
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX813.1" });             // K_127_128300_ODCEJANJE
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX813.2" });             // K_136_128300_UPOCASNITEV
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX813.3" });             // K_145_128300_OSCILACIJA
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = @"DB12.DBX813.4" });             // K_154_128300_SUSENJE
                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.Int, address = @"DB12.DBW814" });              // K_064_128300_TEMPERATURA

                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = @"DB12.DBB816", optionalStringLength = 2 }); // Unit

                // Every address goes into a single read. The SQL functions below receive the whole
                // dictionary of text values keyed by address.
                readResultSiemens = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, readRequest);

                if (readResultSiemens.IsNullOrEmpty())
                {
                    throw new Exception(string.Format(@"Read result for readRequest with {0} parameters resulted in no values read - something went wrong!", readRequest.Count));
                }

                // Roof status app send confirmation for reading 
                var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                // 1 in DB12.DBW58 confirms the read. It is written as soon as the read returns any
                // value, before the count check and the SQL inserts, so the PLC is acknowledged
                // even when those later steps return an error.
                writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW58", value = 1.ToString() });

                var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                if (!resultSiemens.IsNullOrEmpty())
                {
                    throw new Exception(@"Error writing PLC status Error (DB12.DBW58) " + resultSiemens);
                }
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Reading of triplets on Robot PLC)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} ((Reading of triplets on Robot PLC))", exNapaka.Message, exNapaka.StackTrace);
            }

            // The triplet insert needs a value for every requested address. A partial read is
            // refused rather than stored.
            try
            {
                //Triplets will be found if associated with the roof number in the same data pack. If roof not associated in the same data pack or generally not found (because not read at AOR, see the string) there will be an error thrown
                if ((!readResultSiemens.IsNullOrEmpty()) && (readResultSiemens.Count == readRequest.Count))
                {
                    // Store triplet on Quanevel server (requires name string for roof, bobbin and article - obtained from read tags)
                    KTLSQLFunctions.InsertTripletsInfo(trackISSQLConnectionString, readResultSiemens, runInProduction);
                }
                else
                {
                    // In a partial read, an entry under the key -1 is thrown as the error message
                    // in place of the count message.
                    if (readResultSiemens.ContainsKey("-1"))
                    {
                        throw new Exception(readResultSiemens["-1"]);
                    }
                    // Otherwise the error reports the requested count against the count that came
                    // back.
                    throw new Exception(string.Format(@"Number of requests ({0}) resulted in unequal number of responses ({1})", readRequest.Count, readResultSiemens.Count));
                }
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of triplets)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of triplets)", exNapaka.Message, exNapaka.StackTrace);
            }

            // BAPI Booking for triplets from Robot_Caldan_Exit_Triplet
            try
            {
                //Triplets will be found if associated with the roof number in the same data pack. If roof not associated in the same data pack or generally not found (because not read at AOR, see the string) there will be an error thrown
                if ((!readResultSiemens.IsNullOrEmpty()) && (readResultSiemens.Count == readRequest.Count))
                {
                    // Store bapi request on Quanevel server (requires name string for roof, bobbin and article - obtained from read tags)
                    KTLSQLFunctions.InsertSAPBookingRequestsForTriplet(trackISSQLConnectionString, readResultSiemens, SAPConstants.processKTLMOVE, SAPConstants.locationKTLIN, SAPConstants.processKTLIN, readPointId, runInProduction);
                }
            }
            catch (Exception exNapaka)
            {
                // Only a failure of the booking insert reaches this catch. By then the triplet
                // insert above has already run.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert into SAPBookingRequest)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of SAPBookingRequest)", exNapaka.Message, exNapaka.StackTrace);
            }

            return "";

        }


        /// <summary>
        /// Calls from Robot and determines if at CALDAN UNLOADING and writes STATUS (3 for WITHOUT TAG for ROOF, 1 ok, 2 NOK...) to PLC
        /// </summary>
        public static string KTLRobotFinishedCaldanUnloadingAction(List<TagProperties> roofList, string siemensIP, string trackISSQLConnectionString, int readPointId, bool runInProduction)
        {
            // Stays empty if the read below fails. That failure is only logged, and the method
            // continues with the tag reads alone.
            var robotReportedRoof = @"";
            try
            {
                var readResultSiemens = new Dictionary<string, string>();
                var readRequest = new LinkedList<SiemensReadRequestStructure>();

                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = @"DB12.DBD1004" });

                readResultSiemens = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, readRequest);

                if (readResultSiemens.IsNullOrEmpty())
                {
                    throw new Exception(string.Format(@"Read result for readRequest with {0} parameters resulted in no values read - something went wrong! (DB12.DBD1004)", readRequest.Count));
                }

                // A missing key throws here and goes to the same catch, which only logs.
                robotReportedRoof = readResultSiemens[@"DB12.DBD1004"];

            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Reading ROOF number from PLC - compare test)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
            }

            // Exclude roofs from roofList - from selection of TOP ROOF in last 40 minutes in V_SAPBookings2 where APARATURE is KTLOUT
            try
            {
                // Roofs found by this lookup are dropped from the candidates. If the lookup
                // throws, the failure is logged and the list stays as it was.
                var excludeRoofs = KTLSQLFunctions.getRoofsFromRecentSAPBookingsKTLOUT(trackISSQLConnectionString, runInProduction);
                // faultyRoofs is built only to name the removed roofs in the warning; tags with a
                // null name are left out of it.
                List<string> faultyRoofs = roofList.Where(item => item.TagName != null && excludeRoofs.Contains(item.TagName)).Select(item => item.TagName).ToList();
                if (faultyRoofs.Count > 0)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Removing candidates because they were recently used " + string.Join(", ", faultyRoofs) , _Level: LogEventLevel.Warning);
                    roofList = roofList.Where(item => !excludeRoofs.Contains(item.TagName)).ToList();
                }

            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Exclude recent roofs)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
            }

            var roof = @"";

            // Same fallback as at robot entry, with 0 meaning no usable roof.
            if (roofList.IsNullOrEmpty() && robotReportedRoof != "0")
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Na izhodu iz robotske celice ni bilo prebranega roofa, zato se vzame roof, ki ga sporoča PLC robota (" + robotReportedRoof + ")", _Level: LogEventLevel.Warning);
                roof = robotReportedRoof;
            }
            else if (robotReportedRoof == "0")
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "IZHOD: Robot poroča neustrezno vrednost roofa (" + robotReportedRoof + ")", _Level: LogEventLevel.Warning);
            }

            // Roof explicitly reported from Robot takes precedence (if there is no explicit roof > 0 -> it means 1) no roof read by Robot algo or 2) conveyor in Robot area was removed from Camera area

            try
            {
                if (roofList != null && roofList.Count > 0)
                {
                    // Select roof with Max read score 
                    var maxTagScore = roofList.Max(tag => Convert.ToDecimal(tag.TagReadScore));
                    // A tie goes to the earliest tag. A null name becomes an empty string, so the
                    // Equals call below never runs on null.
                    var elementWithMaxReadScore = roofList.FirstOrDefault(tag => Convert.ToDecimal(tag.TagReadScore) == maxTagScore);

                    roof = elementWithMaxReadScore.TagName ?? @"";

                    // A non-zero PLC roof replaces a differing tag. Example: a PLC value of 1410
                    // replaces a best tag of 1203.
                    if (!roof.Equals(robotReportedRoof) && robotReportedRoof != "0")
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $@"IZHOD ROBOTA: Izbrani ROOF ({roof}) se ne ujema z ROOFom iz PLCja ({robotReportedRoof}), zato se vzame vrednost iz PLCja.", _Level: LogEventLevel.Warning);
                        roof = robotReportedRoof;
                    } else if (robotReportedRoof == "0")
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "IZHOD: Robot poroča neustrezno vrednost roofa (" + robotReportedRoof + ")", _Level: LogEventLevel.Warning);
                    }

                    // The best-read tag has no roof name paired and the PLC gave no usable roof.
                    if (string.IsNullOrEmpty(roof))
                    {
                        // 10 is written to DB12.DBW62. A failure of this write and the
                        // unpaired-tag error both end in the outer catch with the Filter roof
                        // message.
                        var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW62", value = 10.ToString() });
                        var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                        if (!resultSiemens.IsNullOrEmpty())
                        {
                            throw new Exception(@"Error writing PLC status Error (DB12.DBW62 - no roof)" + resultSiemens);
                        }

                        throw new Exception(string.Format(@"RFID tag on ROOF selected as the best at CALDAN UNLOADING is not paired. Number of results received is {0}, Selected tag EPC: {1}", roofList.Count, elementWithMaxReadScore.TagEPC));
                    }

                }
                else
                {
                    try
                    {
                        // An empty candidate list, whether nothing was read or everything was
                        // excluded as recently booked, writes 10 to DB12.DBW62 and ends in an
                        // error.
                        var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW62", value = 10.ToString() });
                        var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                        if (!resultSiemens.IsNullOrEmpty())
                        {
                            throw new Exception(@"Error writing PLC status Error (DB12.DBW62 - no roof)" + resultSiemens);
                        }
                    }
                    catch (Exception exNapaka)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Writing status of confirmation)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                        return string.Format(@"ERROR:{0} STACK TRACE:{1} (Writing status of confirmation)", exNapaka.Message, exNapaka.StackTrace);
                    }

                    throw new Exception(string.Format(@"None of the ROOF numbers in received roof list is suitable to continue with procedure. Number of roofs received is {0}, after filtration none is available (their status indicates they are in buffer already)", roofList.Count));
                }
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Filter roof KTLRobotFinishedCaldanUnloadingAction)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (Filter roof KTLRobotFinishedCaldanUnloadingAction)", exNapaka.Message, exNapaka.StackTrace);
            }

            // Write confirmation status
            try
            {
                var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                // 1 goes to DB12.DBW62 only after a roof has been chosen, and before the booking
                // request is queued.
                writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW62", value = 1.ToString() });
                var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                if (!resultSiemens.IsNullOrEmpty())
                {
                    throw new Exception(@"Error writing PLC status Error (DB12.DBW62 - Acknowledge) " + resultSiemens);
                }

            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Writing status of confirmation)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (Writing status of confirmation)", exNapaka.Message, exNapaka.StackTrace);
            }

            // Triggers the BAPI booking after the exit is read with the selected roof
            PralnaLinijaSQLFunctions.InsertSAPBookingRequest(roof, trackISSQLConnectionString, SAPConstants.processKTLOUT, @"", @"", readPointId, runInProduction);

            // Success is returned once the acknowledgement is written and the booking call has
            // returned. That call is outside any try, so an exception from it leaves the method.
            return @"";

        }

        /// <summary>
        /// Calls from Presa / Pralnica read point - queues a SAP booking request (process and target location as given) for the roof, worked off by the SAP booking worker
        /// </summary>
        public static string PresaInPralnicaSAPBookingRequestAction(string roof, string SAPProcess, string SAPLocation, string trackISSQLConnectionString, int readPointId, bool runInProduction)
        {
            try
            {
                // A null or empty roof is rejected before any SQL call. The empty third text
                // argument passed to the insert is the same as in the unloading call.
                if (string.IsNullOrEmpty(roof))
                {
                    throw new Exception(string.Format(@"No ROOF received for SAP booking request (process: {0}, location: {1}, read point: {2})", SAPProcess, SAPLocation, readPointId));
                }

                // The bool result of InsertSAPBookingRequest decides success here; false becomes
                // an error return.
                if (!PralnaLinijaSQLFunctions.InsertSAPBookingRequest(roof, trackISSQLConnectionString, SAPProcess, SAPLocation, @"", readPointId, runInProduction))
                {
                    throw new Exception(string.Format(@"Insert of SAP booking request FAILED for ROOF {0} (process: {1}, location: {2}) - see log", roof, SAPProcess, SAPLocation));
                }
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Presa in Pralnica SAP booking request)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (Presa in Pralnica SAP booking request)", exNapaka.Message, exNapaka.StackTrace);
            }

            return @"";
        }

        /// <summary>
        /// Calls from paint process at entry. Inserts the triplet into the external paint line database
        /// </summary>
        public static string KTLPaintProcessEntryAction(List<TagProperties> roofList, string trackISSQLConnectionString, string miroNorDBConnectionString, bool runInProduction)
        {
            // Roofs that a short list does not fill stay as empty strings. The oven entry leaves
            // them null instead, and GetTripletParameters receives whichever applies.
            var roofA = @"";
            var roofB = @"";
            var roofC = @"";
            
            try
            {
                // Sorting is by TagReadScore, highest first. OrderByDescending is stable, so tied
                // tags keep their list order. Example: scores 5, 9, 7, 9 give roofA from the
                // second tag, roofB from the fourth and roofC from the third.
                if (roofList != null && roofList.Count > 0)
                {
                    // Sort descending by tag score and select the first 3 roofs
                    var selectedRoofs = roofList.OrderByDescending(tag => tag.TagReadScore).Take(3).ToList();
                    
                    // Assign the roofs
                    if (selectedRoofs.Count >= 1) roofA = selectedRoofs[0].TagName;
                    if (selectedRoofs.Count >= 2) roofB = selectedRoofs[1].TagName;
                    if (selectedRoofs.Count >= 3) roofC = selectedRoofs[2].TagName;
                }
                else
                {
                    // A null list also ends in the catch below, since any exception in this block
                    // is logged and returned as the selection error.
                    throw new Exception(string.Format(@"There were no roofs read on KTL PROCESS ENTRY", roofList.Count));
                }
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Select roofs A B C on KTL PROCESS ENTRY)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (Select roofs A B C on KTL PROCESS ENTRY)", exNapaka.Message, exNapaka.StackTrace);
            }

            // Get Triplet parameters with roof A
            Triplet triplet = KTLSQLFunctions.GetTripletParameters(roofA, roofB, roofC, trackISSQLConnectionString, @"identified_at_KTL_Entry", runInProduction);

            // GetTripletParameters is called outside any try, so its exceptions leave the method.
            // A null return means no triplet matched the three roofs.
            if (triplet != null)
            {
                // InsertTripletToMiroNor reports failure through its bool result. The details
                // are in its own log, and this method returns the roof list as the error.
                if (!KTLPostGreSQLFunctions.InsertTripletToMiroNor(triplet, MiroNorConstants.locationBeforeKTL, miroNorDBConnectionString, runInProduction))
                {
                    // This message and the no-triplet one are returned without the ERROR: prefix
                    // that the selection failure above carries.
                    var errorMessage = string.Format(@"Insert of triplet FAILED ROOFA {0} ROOFB: {1} ROOFC: {2} - see log", roofA, roofB, roofC);
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), errorMessage, _Level: LogEventLevel.Warning);
                    return errorMessage;
                }
                else
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $@"Insert of triplet to PeterSample {roofA} ROOFB: {roofB} ROOFC: {roofC} OK.", _Level: LogEventLevel.Information);
                }
            }
            else
            {
                // A missing triplet is logged as a warning, and the roofs that were tried are
                // returned.
                var errorMessage = string.Format(@"No triplet information found for input ROOFA: {0} ROOFB: {1} ROOFC: {2}", roofA, roofB, roofC);
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), errorMessage, _Level: LogEventLevel.Warning);
                return errorMessage;
            }

            return @"";
        }

        /// <summary>
        /// Follows the paint entry's steps for the oven entry: pick up to three roofs by score,
        /// fetch the triplet with the identified_at_oven_entry text, and insert it with
        /// locationBeforeOven.
        /// </summary>
        public static string KTLOvenProcessEntryAction(List<TagProperties> roofList, string trackISSQLConnectionString, string miroNorDBConnectionString, bool runInProduction)
        {
            // Any roof that a list of fewer than three tags does not fill stays null.
            string roofA = null, roofB = null, roofC = null;  // Initialize variables

            try
            {
                if (roofList != null && roofList.Count > 0)
                {
                    // Sort the roofs by TagScore in descending order and take the first three
                    var selectedRoofs = roofList.OrderByDescending(tag => tag.TagReadScore).Take(3).ToList();

                    // Assign the roofs based on the selection
                    if (selectedRoofs.Count >= 1) roofA = selectedRoofs[0].TagName;
                    if (selectedRoofs.Count >= 2) roofB = selectedRoofs[1].TagName;
                    if (selectedRoofs.Count >= 3) roofC = selectedRoofs[2].TagName;
                }
                else
                {
                    throw new Exception($@"There were no roofs read on KTL OVEN ENTRY");
                }
            }
            catch (Exception exNapaka)
            {
                // The error text is built once and used both for the log and for the return.
                var errorMessage = $@"ERROR:{exNapaka.Message} STACK TRACE:{exNapaka.StackTrace} (Select roofs A B C on KTL OVEN ENTRY)";
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), errorMessage, _Level: LogEventLevel.Error);
                return errorMessage;
            }
            
            // Get Triplet parameters with roof A
            Triplet triplet = KTLSQLFunctions.GetTripletParameters(roofA, roofB, roofC, trackISSQLConnectionString, "identified_at_oven_entry", runInProduction);

            if (triplet != null)
            {
                // On success this method writes no log entry, unlike the paint entry.
                if (!KTLPostGreSQLFunctions.InsertTripletToMiroNor(triplet, MiroNorConstants.locationBeforeOven, miroNorDBConnectionString, runInProduction))
                {
                    var errorMessage = string.Format(@"Insert of triplet FAILED ROOFA {0} ROOFB: {1} ROOFC: {2} - see log", roofA, roofB, roofC);
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), errorMessage, _Level: LogEventLevel.Warning);
                    return errorMessage;
                }
            }
            else
            {
                var errorMessage = string.Format(@"No triplet information found for input ROOFA: {0} ROOFB: {1} ROOFC: {2}", roofA, roofB, roofC);
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), errorMessage, _Level: LogEventLevel.Warning);
                return errorMessage;
            }

            return @"";
        }

        /// <summary>
        ///  Test method for writing only with PLC API without reading (Was invoked from an enumerator (if disconnected from PLC without TIA portal were installed in Brezice))
        /// </summary>
        /// 
        public static string TestWriteStatusFromEnumerator(string siemensIP)
        {
            try
            {
                // Writes 1 to DB12.DBW62 without any read first, the same value the unloading call
                // writes as its acknowledgement.
                var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = @"DB12.DBW62", value = 1.ToString() });

                var resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeRequest);
                if (!resultSiemens.IsNullOrEmpty())
                {
                    throw new Exception(@"Error writing PLC status Error (DB12.DBW62 - TEST) " + resultSiemens);
                }

            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format(@"ERROR:{0} STACK TRACE:{1} (Test write from enum)", exNapaka.Message, exNapaka.StackTrace), _Level: LogEventLevel.Error);
                return string.Format(@"ERROR:{0} STACK TRACE:{1} (Test write from enum)", exNapaka.Message, exNapaka.StackTrace);
            }


            // On success this returns fixed text rather than the empty string the other methods
            // return.
            return "DB12.DBW62 -> OK";
        }

    }
}
