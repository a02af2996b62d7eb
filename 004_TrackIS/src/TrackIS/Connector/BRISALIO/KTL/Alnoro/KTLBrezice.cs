/*
 * Turns line events that come with RFID reads into traffic with a Siemens S7-1500 PLC and into
 * database records. Each static method handles one event. It picks roof numbers from the
 * TagProperties list by read score, and sometimes by the roof numbers the PLC holds in data block
 * 12. It may fetch roof data from SAP, store records through KTLSQLFunctions or
 * KTLPostGreSQLFunctions, and write values and a status word back to the PLC. Most steps sit in
 * their own try block that logs the exception and returns an "ERROR:" string, which ends the
 * method; an empty string means success. The class keeps no state of its own.
 */
using Microsoft.IdentityModel.Tokens;
using S7.Net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using TrackIS.Connector.Jalrofen.BRISALIO;
using TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.Siemens;

namespace TrackIS.Connector.BRISALIO.KTL.Alnoro
{
    /// <summary>
    /// A stateless holder of static event handlers with no fields. Every PLC call passes
    /// CpuType.S71500, the caller's siemensIP and the same two numeric arguments, so all handlers
    /// address one PLC and one data block (DB12). Where a handler succeeds, it reports this by
    /// writing 1 into a status word; the status words are DBW50 for buffer entry, DBW54 for robot
    /// entry, DBW58 for finished loading and DBW62 for finished unloading.
    /// </summary>
    public class KTLBrezice
    {
        
        /// <summary>
        /// Action upon robot entry into buffer
        /// </summary>
        /// <param name="roofList"></param>
        /// <param name="readPointId"></param>
        /// <param name="SAPUsername"></param>
        /// <param name="SAPPassword"></param>
        /// <param name="siemensIP"></param>
        /// <param name="trackISSQLConnectionString"></param>
        /// <param name="runInProduction"></param>
        /// <returns></returns>
        public static string KTLRobotBufferEntryAction(List<TagProperties> roofList, int readPointId, string SAPUsername, string SAPPassword, string siemensIP, string trackISSQLConnectionString, bool runInProduction)
        {

            // Declared outside the try blocks because the SAP lookup, the SQL insert and the PLC
            // write run in separate blocks and all need them. The write list later reads
            // getRoofResult.Result again; on a completed task that returns the same result object
            // without a second SAP call.
            Task<ZTPV_KTL_1280> getRoofResult = null;     
            ZTPV_KTL_1280 sapResult = null;

            // roofNumber stays empty until a tag is chosen. roofNumberFromPLC becomes true only
            // when DB12.DBW0 asks for the PLC's own roof number; that skips the buffer filtration
            // and the HUM SQL insert further down.
            string roofNumber = "";
            bool roofNumberFromPLC = false;
            try
            {
                Dictionary<string, string> PLCROOFValue = new Dictionary<string, string>();
                LinkedList<SiemensReadRequestStructure> bufferEntryDataList = new LinkedList<SiemensReadRequestStructure>();
                // DB12.DBW0 chooses where the roof number comes from, and the reply is compared as
                // a string: "1" keeps the RFID list, "2" replaces it with the number stored at
                // DB12.DBD104, and any other value is logged and handled like "1".
                bufferEntryDataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Word, address = "DB12.DBW0" });
                PLCROOFValue = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, bufferEntryDataList);
                // IsNullOrEmpty comes from the Microsoft.IdentityModel.Tokens namespace and is
                // true for a null or empty collection, so a read that returns nothing and a read
                // that returns null both end in the same exception and error string.
                if (PLCROOFValue.IsNullOrEmpty())
                {
                    throw new Exception(string.Format("Read result for readRequest with {0} parameters resulted in no values read - something went wrong! (DB12.DBW0)", bufferEntryDataList.Count));
                }
                // When the dictionary has entries but no DB12.DBW0 key, none of the branches below
                // run and the method goes on with the RFID list, the same as for "1".
                if (PLCROOFValue.ContainsKey("DB12.DBW0"))
                {
                    // Value "1" needs no action here. Control simply falls through to the buffer
                    // filtration below with roofNumberFromPLC still false.
                    if ("1".Equals(PLCROOFValue["DB12.DBW0"]))
                    {
                        //On robot demand read sequence
                    }
                    else if ("2".Equals(PLCROOFValue["DB12.DBW0"]))
                    {
                        PLCROOFValue.Clear();
                        bufferEntryDataList.Clear();
                        //Get roof number from PLC instead what is scanned automatically
                        bufferEntryDataList = new LinkedList<SiemensReadRequestStructure>();
                        // DB12.DBD104 is the same address this method later fills with the chosen
                        // roof number, so here it reads back the roof number the PLC currently
                        // holds at that place. It is read as a DInt and arrives as its string
                        // form.
                        bufferEntryDataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD104" });
                        PLCROOFValue = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, bufferEntryDataList);
                        if (PLCROOFValue.IsNullOrEmpty())
                        {
                            throw new Exception(string.Format("Read result for readRequest with {0} parameters resulted in no values read - something went wrong! (DB12.DBD104)", bufferEntryDataList.Count));
                        }
                        if (PLCROOFValue.ContainsKey("DB12.DBD104"))
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "On demand replacement of roof read results with PLC ROOF Value  (Reading DB12.DBD104 - demand created by Robot)", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);
                            // roofList refers to the caller's list, so Clear empties that list for
                            // the caller as well. The next line then points the local variable at
                            // a new one-entry list, and the caller's object no longer changes.
                            roofList.Clear();
                            // The single tag carries a fixed text instead of an EPC and a score of
                            // 1. Because it is the only entry, the max-score selection below
                            // always picks it, so roofNumber becomes the PLC's DB12.DBD104 value.
                            roofList = new List<TagProperties>() { new TagProperties() { TagEPC = "EPC not available (source = PLC)", TagName = PLCROOFValue["DB12.DBD104"], TagReadScore = Convert.ToDecimal(1) } };
                            roofNumberFromPLC = true;
                        }
                    }
                    else
                    {
                        // Example: a DB12.DBW0 reading of "0" or "3" lands here. It logs a warning
                        // that quotes the value and continues with the RFID list exactly as for
                        // "1".
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("Value in DB12.DBW0 is not valid -> assuming value 1 (value: {0},  expected was 1 or 2) (Reading DB12.DBW0 - RobotBufferEntry)", PLCROOFValue["DB12.DBW0"]), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the source check, including an empty read of DB12.DBD104, returns
                // here. Nothing has been written to the PLC yet, so the status word DB12.DBW50 is
                // left as it was.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Reading DB12.DBW0 - RobotBufferEntry)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (Reading DB12.DBW0 - RobotBufferEntry)", ex.Message, ex.StackTrace);
            }

            // Buffer filtration applies only to RFID-chosen roofs. A roof number supplied by the
            // PLC is used as is.
            if (!roofNumberFromPLC)
            {
                try
                {
                    Dictionary<string, string> readResultSiemens = new Dictionary<string, string>();                    
                    LinkedList<SiemensReadRequestStructure> dataList = new LinkedList<SiemensReadRequestStructure>();
                    // Five DInt slots, 4 bytes apart from DB12.DBD300 to DB12.DBD316, hold the
                    // roof numbers the PLC reports for the buffer. The error text below calls them
                    // "Buffer ROOFs".
                    dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD300" });
                    dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD304" });
                    dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD308" });
                    dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD312" });
                    dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD316" });
                    readResultSiemens = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, dataList);

                    if (readResultSiemens.IsNullOrEmpty())
                    {
                        throw new Exception(string.Format("Read result for readRequest with {0} parameters resulted in no values read - something went wrong!", dataList.Count));
                    }
                    // The unfiltered copy is kept only so that the exception below can list every
                    // tag with its score next to the buffer contents.
                    List<TagProperties> roofListOriginal = roofList.ToList();
                    // Drops every tag whose TagName equals one of the five buffer values, using
                    // exact string comparison. Example: tags "5001" and "5002" with buffer values
                    // "5002","0","0","0","0" leave only "5001". A slot reading "0" removes only a
                    // tag named exactly "0".
                    roofList = roofList.Where(item => (readResultSiemens.Values.Contains(item.TagName) == false)).ToList();
                    // If every tag is already in the buffer, the method stops with an exception.
                    // Its message lists each original tag as "ROOF: x SCORE: y" followed by the
                    // buffer values, and the catch below turns it into the returned error string.
                    if (roofList.Count == 0)
                    {
                        throw new Exception("No ROOF left after buffer content filtration of results! Content of roofList before filtration: " + String.Join("; ", roofListOriginal.Select(tag => string.Format("ROOF: {0} SCORE: {1}", tag.TagName, tag.TagReadScore))) + " >>> Buffer ROOFs: " + String.Join("; ", readResultSiemens.Select(tag => "ROOF: " + tag.Value)));
                    }
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Filter roof PLC READ BUFFER ENTRY)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                    return string.Format("ERROR:{0} STACK TRACE:{1} (Filter roof PLC READ BUFFER ENTRY)", ex.Message, ex.StackTrace);
                }
            }

            try
            {
                // Picks the roof with the highest read score. Max converts each score to decimal,
                // and FirstOrDefault returns the first tag in list order that has that score.
                // Example: scores 0.70, 0.95, 0.95 give the second tag's TagName.
                if (roofList != null && roofList.Count > 0)

                {
                    decimal maxTagScore = roofList.Max(tag => Convert.ToDecimal(tag.TagReadScore));
                    TagProperties roofTag = roofList.FirstOrDefault(tag => Convert.ToDecimal(tag.TagReadScore) == maxTagScore);
                    roofNumber = roofTag.TagName;
                }
                else
                {
                    //ROOF NOT READ - WRITE PLC error 10!
                    try
                    {
                        // When no tag is left, the code writes 10 into the status word DB12.DBW50
                        // before failing. If that write fails, the inner catch returns a "Roof not
                        // read" error. If it succeeds, the throw below is caught by the outer
                        // catch and returns a "Filter roof BUFFER ENTRY" error, so both paths end
                        // the method.
                        LinkedList<SiemensWriteRequestStructure> dataList = new LinkedList<SiemensWriteRequestStructure>();
                        dataList.AddLast(new SiemensWriteRequestStructure
                        {
                            varType = VarType.Word,
                            address = "DB12.DBW50",
                            value = 10.ToString()
                        });
                        string writeResult = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, dataList);
                        if (!writeResult.IsNullOrEmpty())
                        {
                            throw new Exception(writeResult);
                        }
                    }
                    catch (Exception ex)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Roof not read)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                        return string.Format("ERROR:{0} STACK TRACE:{1} (Roof not read)", ex.Message, ex.StackTrace);
                    }

                    // The message reports roofList.Count, which is the size of the list after the
                    // steps above.
                    throw new Exception(string.Format("None of the ROOF numbers in received roof list is suitable to continue with procedure. Number of roofs received is {0}, after filtration none is available (their status indicates they are in buffer already)", roofList.Count));
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Filter roof BUFFER ENTRY)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (Filter roof BUFFER ENTRY)", ex.Message, ex.StackTrace);
            }

            #region GetRoofInfo
            try
            {
                // A new SAPCommunication is built for each call from the credentials and the
                // runInProduction flag. Result blocks this thread until GetRoofInfo completes; a
                // faulted task surfaces as an AggregateException, which the catch logs. A non-zero
                // E_RESULT_NUM is turned into an exception whose message is E_RESULT_STR.
                SAPCommunication sapConn = new SAPCommunication(SAPUsername, SAPPassword, runInProduction);
                getRoofResult = sapConn.GetRoofInfo(roofNumber);
                sapResult = getRoofResult.Result;

                if(sapResult.E_RESULT_NUM != 0)
                {
                    throw new Exception(sapResult.E_RESULT_STR);
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (GetHUM)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (GetHUM)", ex.Message, ex.StackTrace);
            }
            #endregion

            // The HUM record is inserted only for a roof chosen from RFID reads; a PLC-supplied
            // roof number skips the insert and goes straight to the PLC write.
            if (!roofNumberFromPLC && sapResult != null &&sapResult.E_RESULT_NUM == 0)
            {
                try
                {
                    // If this insert throws, the method returns before the PLC write. The PLC then
                    // receives neither the roof data nor a status value in DB12.DBW50.
                    KTLSQLFunctions.InsertHUMInfo(roofNumber, readPointId, trackISSQLConnectionString, sapResult, runInProduction);
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of HUM)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                    return string.Format("ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of HUM)", ex.Message, ex.StackTrace);
                }
            }

            // On a successful SAP result, the roof data is written; otherwise the else branch
            // writes code 11 into the status word.
            if(sapResult != null && sapResult.E_RESULT_NUM == 0)
            { 
            ////PLC - write values into Siemens instance (instance 1)
            try
            {
                // Layout of the roof data at DB12 offsets 100–216. DInts at 100, 104 and 108 take
                // HUMNUMBERIN, the roof number and MATNR. A Real at 112 takes WEIGHTBR, followed
                // by the text "kg" at 116. A Real at 124 takes the POVRSINA field, followed by
                // "m2" at 128. Flags sit at bits 208.0 and 212.0–213.4, Ints at 210 and 214, and
                // "C" at 216. RobotEntry writes the same pattern shifted by 300 bytes.
                LinkedList<SiemensWriteRequestStructure> writeList = new LinkedList<SiemensWriteRequestStructure>();
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = "DB12.DBD100", value = getRoofResult.Result.HUMNUMBERIN.ToString() });
                // The roof number is the TagName string, and it is written into a DInt slot. For a
                // PLC-supplied roof, this is the value just read from the same address.
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = "DB12.DBD104", value = roofNumber });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = "DB12.DBD108", value = getRoofResult.Result.MATNR.ToString() });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Real, address = "DB12.DBD112", value = getRoofResult.Result.WEIGHTBR.ToString() });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = "DB12.DBB116", value = "kg" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Real, address = "DB12.DBD124", value = getRoofResult.Result.K_019_128300_POVRSINA.ToString() });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = "DB12.DBB128", value = "m2" });
                // Each flag is "true" only when its SAP field equals exactly "1"; null, "0", or
                // any other text gives "false".
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX208.0", value = getRoofResult.Result.K_001_128300_LAKIRANJE == "1" ? "true" : "false" });
                // Unlike the other numeric fields, DEBELINA is passed without ToString.
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Int, address = "DB12.DBW210", value = getRoofResult.Result.K_010_128300_DEBELINA });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX212.0", value = getRoofResult.Result.K_037_128300_JEDKANJE == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX212.1", value = getRoofResult.Result.K_046_128300_RAZMASCEVANJE1 == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX212.2", value = getRoofResult.Result.K_055_128300_RAZMASCEVANJE2 == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX212.3", value = getRoofResult.Result.K_073_128300_ULTRAZVOK2 == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX212.4", value = getRoofResult.Result.K_082_128300_ULTRAZVOK3 == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX212.5", value = getRoofResult.Result.K_091_128300_ULTRAZVOK9 == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX212.6", value = getRoofResult.Result.K_100_128300_IZPIHOVANJE == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX212.7", value = getRoofResult.Result.K_109_128300_SOBE == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX213.0", value = getRoofResult.Result.K_118_128300_SPUSCANJE == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX213.1", value = getRoofResult.Result.K_127_128300_ODCEJANJE == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX213.2", value = getRoofResult.Result.K_136_128300_UPOCASNITEV == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX213.3", value = getRoofResult.Result.K_145_128300_OSCILACIJA == "1" ? "true" : "false" });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX213.4", value = getRoofResult.Result.K_154_128300_SUSENJE == "1" ? "true" : "false" });
                // TEMPERATURA goes into the Int at DB12.DBW214, and the unit text "C" follows it
                // at DB12.DBB216.
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Int, address = "DB12.DBW214", value = getRoofResult.Result.K_064_128300_TEMPERATURA.ToString() });
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = "DB12.DBB216", value = "C" });
                // The success status 1 for DB12.DBW50 is the last entry in the list, after every
                // data value, and goes out in the same WriteToPLC call.
                writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = "DB12.DBW50", value = 1.ToString() });
                // WriteToPLC reports success with a null or empty string. Any other return is
                // treated as error text and rethrown, so the method returns the "GetHUM TO PLC
                // Write" error.
                string writeResult = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeList);
                if (!writeResult.IsNullOrEmpty())
                {
                    throw new Exception(writeResult);
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (GetHUM TO PLC Write)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (GetHUM TO PLC Write)", ex.Message, ex.StackTrace);
            }
            }else
            {
                ////PLC error with no data from SAP - robot needs to exit without info written!
                try
                {
                    // Code 11 in DB12.DBW50 tells the PLC that there is no SAP data. If this write
                    // succeeds, the method still returns an empty string, because only a failed
                    // write produces an error here.
                    LinkedList<SiemensWriteRequestStructure> writeError = new LinkedList<SiemensWriteRequestStructure>();
                    writeError.AddLast(new SiemensWriteRequestStructure
                    {
                        varType = VarType.String,
                        address = "DB12.DBW50",
                        value = 11.ToString()
                    });
                    string writeResult = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeError);
                    if (!writeResult.IsNullOrEmpty())
                    {
                        throw new Exception(writeResult);
                    }
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (No data from SAP - GetHUM TO PLC Write)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                    return string.Format("ERROR:{0} STACK TRACE:{1} (No data from SAP - GetHUM TO PLC Write)", ex.Message, ex.StackTrace);
                }
            }
            // An empty string is the success result. Every failure path above returns a string
            // starting with "ERROR:".
            return "";
        }





        /// <summary>
        /// Action upon robot entry into Caldan
        /// </summary>
        /// <param name="roofList"></param>
        /// <param name="readPointId"></param>
        /// <param name="SAPUsername"></param>
        /// <param name="SAPPassword"></param>
        /// <param name="siemensIP"></param>
        /// <param name="trackISSQLConnectionString"></param>
        /// <param name="runInProduction"></param>
        /// <returns></returns>
        public static string KTLRobotEntryAction(List<TagProperties> roofList, int readPointId, string SAPUsername, string SAPPassword, string siemensIP, string trackISSQLConnectionString, bool runInProduction)
        {

            // Follows the same sequence as KTLRobotBufferEntryAction, but the roof number always
            // comes from the RFID list, and the status and data addresses sit 4 and 300 bytes
            // higher.
            Task<ZTPV_KTL_1280> getRoofResult = null;    
            ZTPV_KTL_1280 sapResult = null;

            string roofNumber = "";
            try
            {
                //Roof number selection
                Dictionary<string, string> readResultSiemens = new Dictionary<string, string>();
                LinkedList<SiemensReadRequestStructure> dataList = new LinkedList<SiemensReadRequestStructure>();
                // Reads the same five buffer slots, DB12.DBD300–316, as the buffer-entry handler.
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD300" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD304" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD308" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD312" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD316" });
                readResultSiemens = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, dataList);
                if (readResultSiemens.IsNullOrEmpty())
                {
                    throw new Exception(string.Format("Read result for readRequest with {0} parameters resulted in no values read - something went wrong!", dataList.Count));
                }
                List<TagProperties> roofListOriginal = roofList.ToList();
                // This is the inverse of the buffer-entry filter: it keeps only tags whose TagName
                // equals one of the buffer values. Example: tags "5001" and "5002" with buffer
                // values "5002","0","0","0","0" leave only "5002".
                roofList = roofList.Where(item => (readResultSiemens.Values.Contains(item.TagName))).ToList();
                // An empty result means no RFID tag matches the buffer. The exception message
                // lists both sets, and the catch returns a "Filter roof PLC READ ROBOT ENTRY"
                // error.
                if (roofList.Count == 0)
                {
                    throw new Exception("No ROOF left after buffer content filtration of results! Content of roofList before filtration: " + String.Join("; ", roofListOriginal.Select(tag => string.Format("ROOF: {0} SCORE: {1}", tag.TagName, tag.TagReadScore))) + " >>> Buffer ROOFs: " + String.Join("; ", readResultSiemens.Select(tag => "ROOF: " + tag.Value)));
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Filter roof PLC READ ROBOT ENTRY)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (Filter roof PLC READ ROBOT ENTRY)", ex.Message, ex.StackTrace);
            }

            try
            {
                if (roofList != null && roofList.Count > 0)

                {
                    // Same selection rule as in buffer entry: highest decimal score wins, and ties
                    // go to the earliest tag in the list.
                    decimal maxTagScore = roofList.Max(tag => Convert.ToDecimal(tag.TagReadScore));
                    TagProperties roofTag = roofList.FirstOrDefault(tag => Convert.ToDecimal(tag.TagReadScore) == maxTagScore);
                    roofNumber = roofTag.TagName;
                }
                else
                {
                    //ROOF NOT READ - WRITE PLC error 10!
                    try
                    {
                        // Writes code 10 into this handler's own status word, DB12.DBW54. Then it
                        // fails through the throw below, or, if the write itself fails, through
                        // the inner catch.
                        LinkedList<SiemensWriteRequestStructure> dataList = new LinkedList<SiemensWriteRequestStructure>();
                        dataList.AddLast(new SiemensWriteRequestStructure
                        {
                            varType = VarType.Word,
                            address = "DB12.DBW54",
                            value = 10.ToString()
                        });
                        string writeResult = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, dataList);
                        if (!writeResult.IsNullOrEmpty())
                        {
                            throw new Exception(writeResult);
                        }
                    }
                    catch (Exception ex)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Roof not read)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                        return string.Format("ERROR:{0} STACK TRACE:{1} (Roof not read)", ex.Message, ex.StackTrace);
                    }

                    throw new Exception(string.Format("None of the ROOF numbers in received roof list is suitable to continue with procedure. Number of roofs received is {0}, after filtration none is available (their status indicates they are in buffer already)", roofList.Count));
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Filter roof ROBOT ENTRY)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (Filter roof ROBOT ENTRY)", ex.Message, ex.StackTrace);
            }

            #region GetRoofInfo
            try
            {
                SAPCommunication sapConn = new SAPCommunication(SAPUsername, SAPPassword, runInProduction);
                getRoofResult = sapConn.GetRoofInfo(roofNumber);
                // Blocks until the SAP lookup completes. A missing or failed result, or a non-zero
                // E_RESULT_NUM, ends the method with a "GetHUM" error before anything is stored or
                // written.
                sapResult = getRoofResult.Result;

                if (sapResult.E_RESULT_NUM != 0)
                {
                    throw new Exception(sapResult.E_RESULT_STR);
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (GetHUM)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (GetHUM)", ex.Message, ex.StackTrace);
            }
            #endregion

            // There is no PLC-source path here, so the HUM record is inserted for every roof that
            // reaches this point.
            if (sapResult != null && sapResult.E_RESULT_NUM == 0)
            {
                try
                {
                    KTLSQLFunctions.InsertHUMInfo(roofNumber, readPointId, trackISSQLConnectionString, sapResult, runInProduction);
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of HUM)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                    return string.Format("ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of HUM)", ex.Message, ex.StackTrace);
                }
            }


            // This block has no else branch, so this handler never writes code 11. If SAP data
            // were missing, the method would reach the final empty return without a status write.
            if (sapResult != null && sapResult.E_RESULT_NUM == 0)
            {
                ////PLC - write values into Siemens instance (instance 1)
                try
                {
                    // Uses the same field order, types and unit texts as buffer entry, shifted to
                    // offsets 400–428 and 508–516.
                    LinkedList<SiemensWriteRequestStructure> writeList = new LinkedList<SiemensWriteRequestStructure>();
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = "DB12.DBD400", value = getRoofResult.Result.HUMNUMBERIN.ToString() });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = "DB12.DBD404", value = roofNumber });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.DInt, address = "DB12.DBD408", value = getRoofResult.Result.MATNR.ToString() });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Real, address = "DB12.DBD412", value = getRoofResult.Result.WEIGHTBR.ToString() });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = "DB12.DBB416", value = "kg" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Real, address = "DB12.DBD424", value = getRoofResult.Result.K_019_128300_POVRSINA.ToString() });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = "DB12.DBB428", value = "m2" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX508.0", value = getRoofResult.Result.K_001_128300_LAKIRANJE == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Int, address = "DB12.DBW510", value = getRoofResult.Result.K_010_128300_DEBELINA });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX512.0", value = getRoofResult.Result.K_037_128300_JEDKANJE == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX512.1", value = getRoofResult.Result.K_046_128300_RAZMASCEVANJE1 == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX512.2", value = getRoofResult.Result.K_055_128300_RAZMASCEVANJE2 == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX512.3", value = getRoofResult.Result.K_073_128300_ULTRAZVOK2 == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX512.4", value = getRoofResult.Result.K_082_128300_ULTRAZVOK3 == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX512.5", value = getRoofResult.Result.K_091_128300_ULTRAZVOK9 == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX512.6", value = getRoofResult.Result.K_100_128300_IZPIHOVANJE == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX512.7", value = getRoofResult.Result.K_109_128300_SOBE == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX513.0", value = getRoofResult.Result.K_118_128300_SPUSCANJE == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX513.1", value = getRoofResult.Result.K_127_128300_ODCEJANJE == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX513.2", value = getRoofResult.Result.K_136_128300_UPOCASNITEV == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX513.3", value = getRoofResult.Result.K_145_128300_OSCILACIJA == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = "DB12.DBX513.4", value = getRoofResult.Result.K_154_128300_SUSENJE == "1" ? "true" : "false" });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Int, address = "DB12.DBW514", value = getRoofResult.Result.K_064_128300_TEMPERATURA.ToString() });
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.String, address = "DB12.DBB516", value = "C" });
                    // The success status 1 goes into DB12.DBW54 as the last entry of the same
                    // write call.
                    writeList.AddLast(new SiemensWriteRequestStructure { varType = VarType.Word, address = "DB12.DBW54", value = 1.ToString() });
                    string writeResult = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, writeList);
                    if (!writeResult.IsNullOrEmpty())
                    {
                        throw new Exception(writeResult);
                    }
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (GetHUM TO PLC Write)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                    return string.Format("ERROR:{0} STACK TRACE:{1} (GetHUM TO PLC Write)", ex.Message, ex.StackTrace);
                }
            }
            return "";
        }



        /// <summary>
        /// Action upon robot finished laoding caldan
        /// </summary>
        /// <param name="SAPUsername"></param>
        /// <param name="SAPPassword"></param>
        /// <param name="siemensIP"></param>
        /// <param name="trackISSQLConnectionString"></param>
        /// <param name="runInProduction"></param>
        /// <returns></returns>
        public static string KTLRobotFinishedCaldanLoadingAction(string SAPUsername, string SAPPassword, string siemensIP, string trackISSQLConnectionString, bool runInProduction)
        {
            // Declared outside the try because the later blocks compare readResultSiemens.Count
            // with dataList.Count to decide whether to store anything.
            var readResultSiemens = new Dictionary<string, string>();
            //Roof number selection
            var dataList = new LinkedList<SiemensReadRequestStructure>();
            try
            {
                // Builds 38 read requests. Three groups of seven fields start at 700, 736 and 772,
                // each 36 bytes apart: three DInts, a Real, a two-character string, a Real and a
                // two-character string. Their offsets repeat the layout of the roof data written
                // at 100–128, once for each of three roofs.
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD700" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD704" }); 
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD708" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = "DB12.DBD712" });
                // optionalStringLength 2 limits each unit text to two characters, which fits "kg"
                // and "m2".
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = "DB12.DBB716", optionalStringLength = 2 });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = "DB12.DBD724" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = "DB12.DBB728", optionalStringLength = 2 });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD736" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD740" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD744" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = "DB12.DBD748" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = "DB12.DBB752", optionalStringLength = 2 });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = "DB12.DBD760" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = "DB12.DBB764", optionalStringLength = 2 });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD772" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD776" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD780" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = "DB12.DBD784" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = "DB12.DBB788", optionalStringLength = 2 });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Real, address = "DB12.DBD796" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = "DB12.DBB800", optionalStringLength = 2 });

                // These 17 requests use the flag, Int and string pattern written at 208–216,
                // placed here at 808–816, and they appear only once for the whole group.
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX808.0" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Int, address = "DB12.DBW810" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX812.0" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX812.1" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX812.2" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX812.3" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX812.4" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX812.5" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX812.6" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX812.7" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX813.0" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX813.1" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX813.2" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX813.3" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Bit, address = "DB12.DBX813.4" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.Int, address = "DB12.DBW814" });
                dataList.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = "DB12.DBB816", optionalStringLength = 2 });




                // The result is keyed by address string, with each value in its string form. The
                // count check below relies on one entry per request.
                readResultSiemens = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, dataList);
                if (readResultSiemens.IsNullOrEmpty())
                {
                    throw new Exception(string.Format("Read result for readRequest with {0} parameters resulted in no values read - something went wrong!", dataList.Count));
                }
                //Writeback
                LinkedList<SiemensWriteRequestStructure> dataListWB = new LinkedList<SiemensWriteRequestStructure>();
                // The acknowledgement 1 in DB12.DBW58 is written as soon as the read returns
                // anything. This happens before the count check and the SQL inserts, so the PLC is
                // acknowledged even when a later step fails.
                dataListWB.AddLast(new SiemensWriteRequestStructure
                {
                    varType = VarType.Word,
                    address = "DB12.DBW58",
                    value = 1.ToString()
                });
                // A non-empty return is error text. The exception prefixes it with the status
                // word's address, and the catch returns the triplet-read error.
                string writeResultWB = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, dataListWB);
                if (!writeResultWB.IsNullOrEmpty())
                {
                    throw new Exception("Error writing PLC status Error (DB12.DBW58) " + writeResultWB);
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Reading of triplets on Robot PLC)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} ((Reading of triplets on Robot PLC))", ex.Message, ex.StackTrace);
            }


            try
            {
                // All 38 values are required. Example: 37 entries skip the insert. If one of the
                // keys is "-1", the code treats its value as error text and throws it; otherwise
                // it reports "38" against "37".
                if (!readResultSiemens.IsNullOrEmpty() && readResultSiemens.Count == dataList.Count)
                {
                    // The whole dictionary is passed on, so the SQL layer receives every value
                    // under its DB12 address.
                    KTLSQLFunctions.InsertTripletsInfo(trackISSQLConnectionString, readResultSiemens, runInProduction);
                }
                else
                {
                    if (readResultSiemens.ContainsKey("-1"))
                    {
                        throw new Exception(readResultSiemens["-1"]);
                    }
                    else
                    {
                        throw new Exception(string.Format("Number of requests ({0}) resulted in unequal number of responses ({1})", dataList.Count, readResultSiemens.Count));
                    }
                }

            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of triplets)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of triplets)", ex.Message, ex.StackTrace);
            }

            try
            {
                if (!readResultSiemens.IsNullOrEmpty() && readResultSiemens.Count == dataList.Count)
                {
                    // Runs only after the triplet insert succeeded, because a failure there
                    // already returned. It passes the KTL move and KTL-in constants from
                    // SAPConstants for the booking requests.
                    KTLSQLFunctions.InsertSAPBookingRequestsForTriplet(trackISSQLConnectionString, readResultSiemens, SAPConstants.processKTLMOVE, SAPConstants.locationKTLIN, SAPConstants.processKTLIN, runInProduction);
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert into SAPBookingRequest)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (QUANEVEL SQL Insert of SAPBookingRequest)", ex.Message, ex.StackTrace);
            }


            return "";
        }





        /// <summary>
        /// Action Robot unloading caldan finished
        /// </summary>
        /// <param name="roofList"></param>
        /// <param name="siemensIP"></param>
        /// <param name="trackISSQLConnectionString"></param>
        /// <param name="runInProduction"></param>
        /// <returns></returns>
        public static string KTLRobotFinishedCaldanUnloadingAction(List<TagProperties> roofList, string siemensIP, string trackISSQLConnectionString, bool runInProduction)
        {
            // This handler uses only the RFID list. There is no buffer filtration and no SAP
            // lookup.
            string roofNumber = "";
            try
            {
                // Same rule as the entry handlers: highest decimal score wins, and ties go to the
                // first tag in list order.
                if (roofList != null && roofList.Count > 0)

                {
                    decimal maxTagScore = roofList.Max(tag => Convert.ToDecimal(tag.TagReadScore));
                    TagProperties roofTag = roofList.FirstOrDefault(tag => Convert.ToDecimal(tag.TagReadScore) == maxTagScore);
                    roofNumber = roofTag.TagName;
                }
                else
                {
                    //ROOF NOT READ - WRITE PLC error 10!
                    try
                    {
                        //Writeback 10
                        LinkedList<SiemensWriteRequestStructure> dataListNoRoof = new LinkedList<SiemensWriteRequestStructure>();
                        // With no roof chosen, code 10 goes into DB12.DBW62, and the method
                        // returns without writing the acknowledgement below.
                        dataListNoRoof.AddLast(new SiemensWriteRequestStructure
                        {
                            varType = VarType.Word,
                            address = "DB12.DBW62",
                            value = 10.ToString()
                        });
                        string writeResult = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, dataListNoRoof);
                        if (!writeResult.IsNullOrEmpty())
                        {
                            throw new Exception("Error writing PLC status Error (DB12.DBW62 - no roof)" + writeResult);
                        }
                    }
                    catch (Exception ex)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Writing status of confirmation)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                        return string.Format("ERROR:{0} STACK TRACE:{1} (Writing status of confirmation)", ex.Message, ex.StackTrace);
                    }

                    // Reached only after code 10 has been written. The outer catch turns this
                    // exception into an error string that names this method.
                    throw new Exception(string.Format("None of the ROOF numbers in received roof list is suitable to continue with procedure. Number of roofs received is {0}, after filtration none is available (their status indicates they are in buffer already)", roofList.Count));
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Filter roof {2})", ex.Message, ex.StackTrace, "KTLRobotFinishedCaldanUnloadingAction"), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (Filter roof {2})", ex.Message, ex.StackTrace, "KTLRobotFinishedCaldanUnloadingAction");
            }
            try
            {
                //Writeback Acknowledge
                LinkedList<SiemensWriteRequestStructure> dataList = new LinkedList<SiemensWriteRequestStructure>();
                // The acknowledgement 1 in DB12.DBW62 is written before the PLC comparison and the
                // booking insert, so neither of those steps can hold it back.
                dataList.AddLast(new SiemensWriteRequestStructure
                {
                    varType = VarType.Word,
                    address = "DB12.DBW62",
                    value = 1.ToString()
                });
                string writeResult = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, dataList);
                if (!writeResult.IsNullOrEmpty())
                {
                    throw new Exception("Error writing PLC status Error (DB12.DBW62 - Acknowledge) " + writeResult);
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Writing status of confirmation)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (Writing status of confirmation)", ex.Message, ex.StackTrace);
            }


            //Compare read value from PLC with ROOF in input message
            try
            {
                // Cross-checks the RFID choice against the roof number the PLC reports at
                // DB12.DBD1004, using string equality. A mismatch only logs a warning; the RFID
                // value is still used for booking.
                Dictionary<string, string> PLCROOFValue = new Dictionary<string, string>();
                LinkedList<SiemensReadRequestStructure> unloadingDataList = new LinkedList<SiemensReadRequestStructure>();
                unloadingDataList.AddLast(new SiemensReadRequestStructure { varType = VarType.DInt, address = "DB12.DBD1004" });
                PLCROOFValue = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensIP, 0, 1, unloadingDataList);
                if (PLCROOFValue.IsNullOrEmpty())
                {
                    throw new Exception(string.Format("Read result for readRequest with {0} parameters resulted in no values read - something went wrong! (DB12.DBD1004)", unloadingDataList.Count));
                }
                // If the reply has entries but no DB12.DBD1004 key, the indexer throws a
                // KeyNotFoundException, which lands in the catch below.
                if (!(roofNumber.Equals(PLCROOFValue["DB12.DBD1004"])))
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "WARNING: ROOF value from PLC on Robot exit is not the same as RFID detected value! PLC VALUE: " + PLCROOFValue["DB12.DBD1004"] + " RFID GATE VALUE: " + roofNumber, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                }
            }
            catch (Exception ex)
            {
                // This catch logs and does not return, so a failed or missing comparison never
                // stops the booking insert that follows.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Reading ROOF number from PLC - compare test)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }


            //*** INSERT into SAPBookingRequest
            KTLSQLFunctions.InsertSAPBookingRequest(roofNumber, trackISSQLConnectionString, SAPConstants.processKTLOUT, "", "", runInProduction);


            // Reaching here means the booking insert finished. That call is not wrapped in a try,
            // so its exceptions reach the caller instead of becoming an error string.
            return "";
        }


        /// <summary>
        /// Action paint process entry
        /// </summary>
        /// <param name="roofList"></param>
        /// <param name="trackISSQLConnectionString"></param>
        /// <param name="miroNorDBConnectionString"></param>
        /// <param name="runInProduction"></param>
        /// <returns></returns>
        public static string KTLPaintProcessEntryAction(List<TagProperties> roofList, string trackISSQLConnectionString, string miroNorDBConnectionString, bool runInProduction)
        {
            // These stay null for positions that the read list cannot fill. Example: two tags
            // leave roofNumberC null, and it is passed on as null.
            string roofNumberA = null;
            string roofNumberB = null;
            string roofNumberC = null;

            try
            {
                if (roofList != null && roofList.Count > 0)
                {
                    // OrderByDescending is a stable sort, so tags with equal scores keep their
                    // input order before Take(3) cuts the list. Example: scores 0.9, 0.5, 0.9, 0.8
                    // give A the first tag, B the third and C the fourth.
                    List<TagProperties> roofListTop3 = roofList.OrderByDescending(tag => tag.TagReadScore).Take(3).ToList();
                    if (roofListTop3.Count >= 1)
                    {
                        roofNumberA = roofListTop3[0].TagName;
                    }
                    if (roofListTop3.Count >= 2)
                    {
                        roofNumberB = roofListTop3[1].TagName;
                    }
                    if (roofListTop3.Count >= 3)
                    {
                        roofNumberC = roofListTop3[2].TagName;
                    }

                }
                else
                {
                    // This branch is also reached when roofList is null. Reading Count then throws
                    // a NullReferenceException, which the same catch turns into the error string.
                    throw new Exception(string.Format("There were no roofs read on KTL PROCESS ENTRY", roofList.Count));
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Select roofs A B C on KTL PROCESS ENTRY)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (Select roofs A B C on KTL PROCESS ENTRY)", ex.Message, ex.StackTrace);
            }

            // This lookup is not in a try, so its exceptions reach the caller. A null triplet
            // returns a warning text without the "ERROR:" prefix, which is still a non-empty
            // result.
            Triplet triplet = KTLSQLFunctions.GetTripletParameters(roofNumberA, roofNumberB, roofNumberC, trackISSQLConnectionString, runInProduction);
            if (triplet != null)
            {
                // The triplet is stored under locationBeforeKTL. A false return becomes a warning
                // message naming the three roofs, and the details are left to the log.
                if (!KTLPostGreSQLFunctions.InsertTripletToMiroNor(triplet, Domain.MiroNorConstants.locationBeforeKTL, miroNorDBConnectionString, runInProduction))
                {
                    string resultString = string.Format("Insert of triplet FAILED ROOFA {0} ROOFB: {1} ROOFC: {2} - see log", roofNumberA, roofNumberB, roofNumberC);
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), resultString, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                    return resultString;
                }
            }
            else
            {
                string resultString = string.Format("No triplet information found for input ROOFA: {0} ROOFB: {1} ROOFC: {2}", roofNumberA, roofNumberB, roofNumberC);
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), resultString, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                return resultString;
            }

            return "";
        }



        /// <summary>
        /// Action Bake started
        /// </summary>
        /// <param name="roofList"></param>
        /// <param name="trackISSQLConnectionString"></param>
        /// <param name="miroNorDBConnectionString"></param>
        /// <param name="runInProduction"></param>
        /// <returns></returns>
        public static string KTLOvenProcessEntryAction(List<TagProperties> roofList, string trackISSQLConnectionString, string miroNorDBConnectionString, bool runInProduction)
        {
            // Works exactly like KTLPaintProcessEntryAction: it picks the top three tags by score
            // and looks up the triplet. The one difference is that the triplet is stored under
            // locationBeforeOven.
            string roofNumberA = null;
            string roofNumberB = null;
            string roofNumberC = null;

            try
            {
                if (roofList != null && roofList.Count > 0)
                {
                    // Sorting is stable, so ties keep input order. Fewer than three tags leave the
                    // later roof numbers null.
                    List<TagProperties> roofListTop3 = roofList.OrderByDescending(tag => tag.TagReadScore).Take(3).ToList();
                    if (roofListTop3.Count >= 1)
                    {
                        roofNumberA = roofListTop3[0].TagName;
                    }
                    if (roofListTop3.Count >= 2)
                    {
                        roofNumberB = roofListTop3[1].TagName;
                    }
                    if (roofListTop3.Count >= 3)
                    {
                        roofNumberC = roofListTop3[2].TagName;
                    }

                }
                else
                {
                    // Same text as the paint handler. A null list ends here too, through the
                    // NullReferenceException from Count.
                    throw new Exception(string.Format("There were no roofs read on KTL PROCESS ENTRY", roofList.Count));
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Select roofs A B C on KTL PROCESS ENTRY)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (Select roofs A B C on KTL PROCESS ENTRY)", ex.Message, ex.StackTrace);
            }

            // Exceptions from this lookup propagate to the caller. A null triplet returns a
            // non-empty warning text.
            Triplet triplet = KTLSQLFunctions.GetTripletParameters(roofNumberA, roofNumberB, roofNumberC, trackISSQLConnectionString, runInProduction);
            if (triplet != null)
            {
                // Only the location constant differs from the paint-entry insert; a failed insert
                // returns a text naming all three roofs.
                if (!KTLPostGreSQLFunctions.InsertTripletToMiroNor(triplet, Domain.MiroNorConstants.locationBeforeOven, miroNorDBConnectionString, runInProduction))
                {
                    string resultString = string.Format("Insert of triplet FAILED ROOFA {0} ROOFB: {1} ROOFC: {2} - see log", roofNumberA, roofNumberB, roofNumberC);
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), resultString, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                    return resultString;
                }
            }
            else
            {
                string resultString = string.Format("No triplet information found for input ROOFA: {0} ROOFB: {1} ROOFC: {2}", roofNumberA, roofNumberB, roofNumberC);
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), resultString, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                return resultString;
            }

            return "";
        }



        /// <summary>
        /// Writes the same value 1 into DB12.DBW62 that the unloading handler uses as its
        /// acknowledgement. Unlike the event handlers, it returns "DB12.DBW62 -&gt; OK" on success
        /// instead of an empty string, and on failure returns an error string tagged "Test write
        /// from enum".
        /// </summary>
        public static string TestWriteStatusFromEnumerator(string siemensIP)
        {
            try
            {
                LinkedList<SiemensWriteRequestStructure> dataList = new LinkedList<SiemensWriteRequestStructure>();
                dataList.AddLast(new SiemensWriteRequestStructure
                {
                    varType = VarType.Word,
                    address = "DB12.DBW62",
                    value = 1.ToString()
                });
                string writeResult = SiemensFunctions.WriteToPLC(CpuType.S71500, siemensIP, 0, 1, dataList);
                if (!writeResult.IsNullOrEmpty())
                {
                    throw new Exception("Error writing PLC status Error (DB12.DBW62 - TEST) " + writeResult);
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} (Test write from enum)", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return string.Format("ERROR:{0} STACK TRACE:{1} (Test write from enum)", ex.Message, ex.StackTrace);
            }
            return "DB12.DBW62 -> OK";
        }


    }

}
