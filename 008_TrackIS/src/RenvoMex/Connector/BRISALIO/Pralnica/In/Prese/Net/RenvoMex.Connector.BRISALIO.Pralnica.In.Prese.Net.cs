/*
 * Coordinates a Siemens S7 PLC, a MOXA digital-output unit, a vision camera, SAP and the database
 * for the press input, press stacker activation and deactivation, press output and wash stations.
 * Each station operation looks up the workplace's devices in the database. The press operations
 * then read or write per-bin PLC addresses taken from two static maps, DB991 for input and DB995
 * for output, and queue SAP booking requests through PralnicaInPreseSQLFunctions. A MOXA output
 * pattern is set for the outcome. Most PLC calls run on Task.Run and get five seconds. A press
 * failure writes an HMIError code to the matching PLC error word with a fire-and-forget write,
 * sets a failure pattern, and returns false, an empty list or an error string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using S7.Net;
using TrackIS.Connector.Process.BRISALIO.Net;
using TrackIS.Connector.Jalrofen.BRISALIO;
using TrackIS.Connector.Jalrofen.BRISALIO.Net;
using TrackIS.DataModel;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Domain.Siemens;
using TrackIS.SharedMethods.Domain.Zebra;
using TrackIS.SharedMethods.Domain.MOXA;
using Serilog.Events;

namespace TrackIS.Connector.BRISALIO.Pralnica.In.Prese.Net
{
    /// <summary>
    /// Holds only static members, so there is no per-call instance state. The address maps and
    /// error-address fields are static and are read by every call, so editing them changes the
    /// behaviour of all operations at once.
    /// </summary>
    public class PralnicaInPreseBrezice
    {
  
        /// <summary>
        /// Output-side error flag bit and error-code word in DB995. ReportErrorToTargetPLC_Output
        /// sets the bit to true and writes the HMIError number to the word; for example,
        /// plcReadTimeout puts 3 into DB995.DBW2.
        /// </summary>
        public static string errorAddressOutput = "DB995.DBX0.2";
		public static string errorIdOutput = "DB995.DBW2";
        /// <summary>
        /// Input-side counterparts in DB991, written in the same way by
        /// ReportErrorToTargetPLC_Input on every failing input path.
        /// </summary>
        public static string errorAddressInput = "DB991.DBX0.2";
        public static string errorIdInput = "DB991.DBW2";


        /// <summary>
        /// Result of reading one input bin. Error stays "" on a good read. On failure,
        /// GetBinProductsFromTargetPLC_Input returns a single entry whose Error holds the message
        /// plus the stack trace and whose Products list is empty. Callers test Error before they
        /// trust the other fields.
        /// </summary>
        public class BinContentInput
        {
            public string Error { get; set; } = "";
            public string BinNumber { get; set; } = "";
            /// <summary>
            /// Stays -1 until the PLC value is read. A ROOF of 0 makes the reader throw, so an
            /// entry without Error carries a nonzero ROOF.
            /// </summary>
            public int ROOF { get; set; } = -1;
            public List<ProductInput> Products { get; set; } = new List<ProductInput>();
        }

        /// <summary>
        /// One product slot of an input bin. When built from SAP data, only Ident, AmountInitial
        /// and ME are filled. When read back from the PLC, all three numbers are set, with -1 for
        /// any value that did not parse.
        /// </summary>
        public class ProductInput
        {
            public string Ident { get; set; } = "";
            /// <summary>
            /// A null AmountInitial makes WriteBinProductDetailsToTargetPLC_Input skip this
            /// product's PLC slot entirely.
            /// </summary>
            private Nullable<int> _amountInitial = null;
            private Nullable<int> _amountRemaing = null;
            public Nullable<int> AmountRemaing { get => _amountRemaing ; set => _amountRemaing = value; }
            public Nullable<int> AmountInitial { get => _amountInitial ; set => _amountInitial = value; }
            /// <summary>
            /// ME is held as text although its PLC address is a DWord. From SAP it carries
            /// hu.Humnumberin. From the PLC it carries the parsed integer as text, so a failed
            /// parse appears as "-1".
            /// </summary>
            public String ME { get; set; } = "";
        }

        /// <summary>
        /// Result of reading one output bin, with the same Error convention as BinContentInput.
        /// AutomaticPressOutput also writes camera and booking failures into the first entry's
        /// Error before returning the list.
        /// </summary>
        public class BinContentOutput
        {
            public string Error { get; set; } = "";
            public string BinNumber { get; set; } = "";
            public List<ProductOutput> Products { get; set; } = new List<ProductOutput>();
        }

        /// <summary>
        /// Amount is -1 when the PLC value did not parse as an integer.
        /// </summary>
        public class ProductOutput
        {
            public string Ident { get; set; } = "";
             private Nullable<int> _amount = null;
            public Nullable<int> Amount { get => _amount; set => _amount = value; }
        }


        public class PalleteStatus
        {
            public bool PalleteActive { get; set; } = new bool();
            public bool PalleteInactive { get; set; } = new bool();
        }

        /// <summary>
        /// Address strings of one input product slot: a String ident at the slot start, and DWords
        /// at +20 (remaining), +24 (initial) and +28 (ME). For example, slot start DBB200 gives
        /// DBD220, DBD224 and DBD228.
        /// </summary>
        public class ProductAddressInput
        {
            public string IdentAddress { get; set; } = "";
            public string AmountRemaingAddress { get; set; } = "";
            public string AmountInitialAddress { get; set; } = "";
            public string MEAddress { get; set; } = "";
        }

        /// <summary>
        /// Addresses of one input bin starting at byte B of DB991. The bin number string is at B,
        /// the control bits are in byte B+22 at bits .0 to .4, the ROOF DWord is at B+28, and
        /// product slot k (1 to 6) starts at B+100+50*(k-1).
        /// </summary>
        public class PLCBinProductSetInput
        {
            public string BinNumberAddress { get; set; } = "";
            public string BinStartAddress { get; set; } = "";
            /// <summary>
            /// The bit that ConfirmProcessToTargetPLC_Input and
            /// ConfirmBinReadResponseToTargetPLC_Input set to true. None of the methods in this
            /// class writes it back to false.
            /// </summary>
            public string BinResponseAddress { get; set; } = "";

            public string PaleteActiveAddresss { get; set; } = "";
            public string PaleteInactiveAddress { get; set; } = "";

            /// <summary>
            /// Read by CheckIfDataIsAcceptableForTargetPLC_Input after the data write and the
            /// response bit. PressInput treats the text "true" as acceptance.
            /// </summary>
            public string PaleteDataAcceptableAddress { get; set; } = "";

            public string ROOFAddress { get; set; } = "";
            public ProductAddressInput Product1 { get; set; } = new ProductAddressInput();
            public ProductAddressInput Product2 { get; set; } = new ProductAddressInput();
            public ProductAddressInput Product3 { get; set; } = new ProductAddressInput();
            public ProductAddressInput Product4 { get; set; } = new ProductAddressInput();
            public ProductAddressInput Product5 { get; set; } = new ProductAddressInput();
            public ProductAddressInput Product6 { get; set; } = new ProductAddressInput();
        }

        /// <summary>
        /// The list index is the bin number used by every input helper, so the valid numbers are 0
        /// to 3. Bin starts advance by 400 bytes (100, 500, 900, 1300), so bin n starts at
        /// 100+400*n. Its product slots then run from B+100 to B+350; for bin 3 that is 1400 to
        /// 1650.
        /// </summary>
        public static class PLCBinToAddressMapInput
        {
            public static readonly List<PLCBinProductSetInput> Bins = new List<PLCBinProductSetInput>
            {
                new PLCBinProductSetInput // bin[0]
                {
                    // postavke za aktivno posodo
                    BinNumberAddress = "DB991.DBB100",
                    BinStartAddress =       "DB991.DBX122.0",
                    BinResponseAddress =    "DB991.DBX122.1",
                    PaleteActiveAddresss =  "DB991.DBX122.2",
                    PaleteInactiveAddress = "DB991.DBX122.3",
                    PaleteDataAcceptableAddress = "DB991.DBX122.4",
                    ROOFAddress =           "DB991.DBD128",
                    Product1 = new ProductAddressInput{IdentAddress= "DB991.DBB200", AmountRemaingAddress= "DB991.DBD220", AmountInitialAddress = "DB991.DBD224", MEAddress= "DB991.DBD228"},
                    Product2 = new ProductAddressInput{IdentAddress= "DB991.DBB250", AmountRemaingAddress= "DB991.DBD270", AmountInitialAddress = "DB991.DBD274", MEAddress= "DB991.DBD278"},
                    Product3 = new ProductAddressInput{IdentAddress= "DB991.DBB300", AmountRemaingAddress= "DB991.DBD320", AmountInitialAddress = "DB991.DBD324", MEAddress= "DB991.DBD328"},
                    Product4 = new ProductAddressInput{IdentAddress= "DB991.DBB350", AmountRemaingAddress= "DB991.DBD370", AmountInitialAddress = "DB991.DBD374", MEAddress= "DB991.DBD378"},
                    Product5 = new ProductAddressInput{IdentAddress= "DB991.DBB400", AmountRemaingAddress= "DB991.DBD420", AmountInitialAddress = "DB991.DBD424", MEAddress= "DB991.DBD428"},
                    Product6 = new ProductAddressInput{IdentAddress= "DB991.DBB450", AmountRemaingAddress= "DB991.DBD470", AmountInitialAddress = "DB991.DBD474", MEAddress= "DB991.DBD478"},
                },
                new PLCBinProductSetInput // bin[1]
                {
                    // postavke za aktivno posodo
                    BinNumberAddress = "DB991.DBB500",
                    BinStartAddress =       "DB991.DBX522.0",
                    BinResponseAddress =    "DB991.DBX522.1",
                    PaleteActiveAddresss =  "DB991.DBX522.2",
                    PaleteInactiveAddress = "DB991.DBX522.3",
                    PaleteDataAcceptableAddress = "DB991.DBX522.4",
                    ROOFAddress =           "DB991.DBD528",
                    Product1 = new ProductAddressInput{IdentAddress= "DB991.DBB600", AmountRemaingAddress= "DB991.DBD620", AmountInitialAddress = "DB991.DBD624", MEAddress= "DB991.DBD628"},
                    Product2 = new ProductAddressInput{IdentAddress= "DB991.DBB650", AmountRemaingAddress= "DB991.DBD670", AmountInitialAddress = "DB991.DBD674", MEAddress= "DB991.DBD678"},
                    Product3 = new ProductAddressInput{IdentAddress= "DB991.DBB700", AmountRemaingAddress= "DB991.DBD720", AmountInitialAddress = "DB991.DBD724", MEAddress= "DB991.DBD728"},
                    Product4 = new ProductAddressInput{IdentAddress= "DB991.DBB750", AmountRemaingAddress= "DB991.DBD770", AmountInitialAddress = "DB991.DBD774", MEAddress= "DB991.DBD778"},
                    Product5 = new ProductAddressInput{IdentAddress= "DB991.DBB800", AmountRemaingAddress= "DB991.DBD820", AmountInitialAddress = "DB991.DBD824", MEAddress= "DB991.DBD828"},
                    Product6 = new ProductAddressInput{IdentAddress= "DB991.DBB850", AmountRemaingAddress= "DB991.DBD870", AmountInitialAddress = "DB991.DBD874", MEAddress= "DB991.DBD878"},
                },
                new PLCBinProductSetInput // bin[2]
                {
                    // postavke za aktivno posodo
                    BinNumberAddress = "DB991.DBB900",
                    BinStartAddress =       "DB991.DBX922.0",
                    BinResponseAddress =    "DB991.DBX922.1",
                    PaleteActiveAddresss =  "DB991.DBX922.2",
                    PaleteInactiveAddress = "DB991.DBX922.3",
                    PaleteDataAcceptableAddress = "DB991.DBX922.4",
                    ROOFAddress =           "DB991.DBD928",
                    Product1 = new ProductAddressInput{IdentAddress= "DB991.DBB1000", AmountRemaingAddress= "DB991.DBD1020", AmountInitialAddress = "DB991.DBD1024", MEAddress= "DB991.DBD1028"},
                    Product2 = new ProductAddressInput{IdentAddress= "DB991.DBB1050", AmountRemaingAddress= "DB991.DBD1070", AmountInitialAddress = "DB991.DBD1074", MEAddress= "DB991.DBD1078"},
                    Product3 = new ProductAddressInput{IdentAddress= "DB991.DBB1100", AmountRemaingAddress= "DB991.DBD1120", AmountInitialAddress = "DB991.DBD1124", MEAddress= "DB991.DBD1128"},
                    Product4 = new ProductAddressInput{IdentAddress= "DB991.DBB1150", AmountRemaingAddress= "DB991.DBD1170", AmountInitialAddress = "DB991.DBD1174", MEAddress= "DB991.DBD1178"},
                    Product5 = new ProductAddressInput{IdentAddress= "DB991.DBB1200", AmountRemaingAddress= "DB991.DBD1220", AmountInitialAddress = "DB991.DBD1224", MEAddress= "DB991.DBD1228"},
                    Product6 = new ProductAddressInput{IdentAddress= "DB991.DBB1250", AmountRemaingAddress= "DB991.DBD1270", AmountInitialAddress = "DB991.DBD1274", MEAddress= "DB991.DBD1278"},
                },
                new PLCBinProductSetInput //bin[3]
                {
                    // postavke za aktivno posodo
                    BinNumberAddress = "DB991.DBB1300",
                    BinStartAddress =       "DB991.DBX1322.0",
                    BinResponseAddress =    "DB991.DBX1322.1",
                    PaleteActiveAddresss =  "DB991.DBX1322.2",
                    PaleteInactiveAddress = "DB991.DBX1322.3",
                    PaleteDataAcceptableAddress = "DB991.DBX1322.4",
                    ROOFAddress =           "DB991.DBD1328",
                    Product1 = new ProductAddressInput{IdentAddress= "DB991.DBB1400", AmountRemaingAddress= "DB991.DBD1420", AmountInitialAddress = "DB991.DBD1424", MEAddress= "DB991.DBD1428"},
                    Product2 = new ProductAddressInput{IdentAddress= "DB991.DBB1450", AmountRemaingAddress= "DB991.DBD1470", AmountInitialAddress = "DB991.DBD1474", MEAddress= "DB991.DBD1478"},
                    Product3 = new ProductAddressInput{IdentAddress= "DB991.DBB1500", AmountRemaingAddress= "DB991.DBD1520", AmountInitialAddress = "DB991.DBD1524", MEAddress= "DB991.DBD1528"},
                    Product4 = new ProductAddressInput{IdentAddress= "DB991.DBB1550", AmountRemaingAddress= "DB991.DBD1570", AmountInitialAddress = "DB991.DBD1574", MEAddress= "DB991.DBD1578"},
                    Product5 = new ProductAddressInput{IdentAddress= "DB991.DBB1600", AmountRemaingAddress= "DB991.DBD1620", AmountInitialAddress = "DB991.DBD1624", MEAddress= "DB991.DBD1628"},
                    Product6 = new ProductAddressInput{IdentAddress= "DB991.DBB1650", AmountRemaingAddress= "DB991.DBD1670", AmountInitialAddress = "DB991.DBD1674", MEAddress= "DB991.DBD1678"},
                },
            };
        }

        /// <summary>
        /// Output product slot: a String ident at the slot start, the amount DWord at +20 and the
        /// ME DWord at +28. This is the input layout without the +24 initial amount; for example,
        /// DBB200 gives DBD220 and DBD228.
        /// </summary>
        public class ProductAddressOutput
        {
            public string IdentAddress { get; set; } = "";
            public string AmountAddress { get; set; } = "";
            public string MEAddress { get; set; } = "";
        }

        /// <summary>
        /// Addresses of one output bin in DB995, using the same byte offsets as an input bin but
        /// with only the start (.0) and response (.1) bits in byte B+22.
        /// </summary>
        public class PLCBinProductSetOutput
        {
            public string BinNumberAddress { get; set; } = "";
            public string BinStartAddress { get; set; } = "";
            public string BinResponseAddress { get; set; } = "";

            public string ROOFAddress { get; set; } = "";
            public ProductAddressOutput Product1 { get; set; } = new ProductAddressOutput();
            public ProductAddressOutput Product2 { get; set; } = new ProductAddressOutput();
            public ProductAddressOutput Product3 { get; set; } = new ProductAddressOutput();
            public ProductAddressOutput Product4 { get; set; } = new ProductAddressOutput();
            public ProductAddressOutput Product5 { get; set; } = new ProductAddressOutput();
            public ProductAddressOutput Product6 { get; set; } = new ProductAddressOutput();
        }

        /// <summary>
        /// Output address map indexed by bin number 0 to 3. It uses the same 400-byte stride and
        /// start offsets as PLCBinToAddressMapInput, but in DB995.
        /// </summary>
        public static class PLCBinToAddressMapOutput
        {
            public static readonly List<PLCBinProductSetOutput> Bins = new List<PLCBinProductSetOutput>
            {
                new PLCBinProductSetOutput // bin[0]
                {
                    // postavke za aktivno posodo
                    BinNumberAddress = "DB995.DBB100",
                    BinStartAddress = "DB995.DBX122.0",
                    BinResponseAddress = "DB995.DBX122.1",
                    ROOFAddress = "DB995.DBD128",
                    Product1 = new ProductAddressOutput{IdentAddress = "DB995.DBB200", AmountAddress = "DB995.DBD220", MEAddress = "DB995.DBD228"},
                    Product2 = new ProductAddressOutput{IdentAddress = "DB995.DBB250", AmountAddress = "DB995.DBD270", MEAddress = "DB995.DBD278"},
                    Product3 = new ProductAddressOutput{IdentAddress = "DB995.DBB300", AmountAddress = "DB995.DBD320", MEAddress = "DB995.DBD328"},
                    Product4 = new ProductAddressOutput{IdentAddress = "DB995.DBB350", AmountAddress = "DB995.DBD370", MEAddress = "DB995.DBD378"},
                    Product5 = new ProductAddressOutput{IdentAddress = "DB995.DBB400", AmountAddress = "DB995.DBD420", MEAddress = "DB995.DBD428"},
                    Product6 = new ProductAddressOutput{IdentAddress = "DB995.DBB450", AmountAddress = "DB995.DBD470", MEAddress = "DB995.DBD478"},
                },
                new PLCBinProductSetOutput // bin[1]
                {
                    // postavke za aktivno posodo
                    BinNumberAddress = "DB995.DBB500",
                    BinStartAddress = "DB995.DBX522.0",
                    BinResponseAddress = "DB995.DBX522.1",
                    ROOFAddress = "DB995.DBD528",
                    Product1 = new ProductAddressOutput{IdentAddress = "DB995.DBB600", AmountAddress = "DB995.DBD620", MEAddress = "DB995.DBD628"},
                    Product2 = new ProductAddressOutput{IdentAddress = "DB995.DBB650", AmountAddress = "DB995.DBD670", MEAddress = "DB995.DBD678"},
                    Product3 = new ProductAddressOutput{IdentAddress = "DB995.DBB700", AmountAddress = "DB995.DBD720", MEAddress = "DB995.DBD728"},
                    Product4 = new ProductAddressOutput{IdentAddress = "DB995.DBB750", AmountAddress = "DB995.DBD770", MEAddress = "DB995.DBD778"},
                    Product5 = new ProductAddressOutput{IdentAddress = "DB995.DBB800", AmountAddress = "DB995.DBD820", MEAddress = "DB995.DBD828"},
                    Product6 = new ProductAddressOutput{IdentAddress = "DB995.DBB850", AmountAddress = "DB995.DBD870", MEAddress = "DB995.DBD878"},
                },
                new PLCBinProductSetOutput // bin[2]
                {
                    // postavke za aktivno posodo
                    BinNumberAddress = "DB995.DBB900",
                    BinStartAddress = "DB995.DBX922.0",
                    BinResponseAddress = "DB995.DBX922.1",
                    ROOFAddress = "DB995.DBD928",
                    Product1 = new ProductAddressOutput{IdentAddress = "DB995.DBB1000", AmountAddress = "DB995.DBD1020", MEAddress = "DB995.DBD1028"},
                    Product2 = new ProductAddressOutput{IdentAddress = "DB995.DBB1050", AmountAddress = "DB995.DBD1070", MEAddress = "DB995.DBD1078"},
                    Product3 = new ProductAddressOutput{IdentAddress = "DB995.DBB1100", AmountAddress = "DB995.DBD1120", MEAddress = "DB995.DBD1128"},
                    Product4 = new ProductAddressOutput{IdentAddress = "DB995.DBB1150", AmountAddress = "DB995.DBD1170", MEAddress = "DB995.DBD1178"},
                    Product5 = new ProductAddressOutput{IdentAddress = "DB995.DBB1200", AmountAddress = "DB995.DBD1220", MEAddress = "DB995.DBD1228"},
                    Product6 = new ProductAddressOutput{IdentAddress = "DB995.DBB1250", AmountAddress = "DB995.DBD1270", MEAddress = "DB995.DBD1278"},
                },
                new PLCBinProductSetOutput //bin[3]
                {
                    BinNumberAddress = "DB995.DBB1300",
                    BinStartAddress = "DB995.DBX1322.0",
                    BinResponseAddress = "DB995.DBX1322.1",
                    ROOFAddress = "DB995.DBD1328",
                    Product1 = new ProductAddressOutput{IdentAddress = "DB995.DBB1400", AmountAddress = "DB995.DBD1420", MEAddress = "DB995.DBD1428"},
                    Product2 = new ProductAddressOutput{IdentAddress = "DB995.DBB1450", AmountAddress = "DB995.DBD1470", MEAddress = "DB995.DBD1478"},
                    Product3 = new ProductAddressOutput{IdentAddress = "DB995.DBB1500", AmountAddress = "DB995.DBD1520", MEAddress = "DB995.DBD1528"},
                    Product4 = new ProductAddressOutput{IdentAddress = "DB995.DBB1550", AmountAddress = "DB995.DBD1570", MEAddress = "DB995.DBD1578"},
                    Product5 = new ProductAddressOutput{IdentAddress = "DB995.DBB1600", AmountAddress = "DB995.DBD1620", MEAddress = "DB995.DBD1628"},
                    Product6 = new ProductAddressOutput{IdentAddress = "DB995.DBB1650", AmountAddress = "DB995.DBD1670", MEAddress = "DB995.DBD1678"},
                },
            };
        }
		
		/// <summary>
		/// Codes written as integers into the PLC error word by the two ReportErrorToTargetPLC
		/// methods. The number, not the name, reaches the PLC, so changing a value changes what the
		/// PLC side receives.
		/// </summary>
		public enum HMIError
		{
			cameraNoRead = 1,
			cameraReadError = 2,
			plcReadTimeout = 3,
			plcWriteTimeout = 4,
			plcGeneralError = 5,
			sapReportingFailed = 6,
			plcNoData = 7,
			plcReportedError = 8,
			generalErrorOnOutput = 9,
			sapGetHUMError = 10,
			plcWriteError = 11,
			generalErrorOnIntput = 12,
			roofInfoMissing = 13,
			plcInvalidOrEmptyRead = 14,
			plcMultipleActiveBins = 15


		}
		
        /// <summary>
        /// Fills an input bin from a ROOF and returns true when every step completes. The ROOF
        /// comes from the camera, or from roof when that is non-empty. SAP's GetRoofMultiInfo
        /// supplies the product data, and ROOF plus up to six products are written to the bin. The
        /// bin's response bit is then set and the data-acceptable bit read. A refusal by the PLC
        /// also returns true, with only the "0,0,1" pattern set. Any other failing step reports its
        /// own HMIError, sets "0,1,1" and returns false.
        /// </summary>
        public static async Task<bool> PressInput(string workPlace, int binNumber, string roof = "")
        {
            try
            {
                // Credentials, settings, the SAP client and the device query all sit in the outer
                // try. A failure there reaches the outer catch, which only logs at Fatal level,
                // because no PLC address is known yet.
                UserAndPass sapCredentials = new UserAndPass
                {
                    username = CommonVariables.Instance.SAPSettings.sapUsername,
                    password = CommonVariables.Instance.SAPSettings.sapPassword,
                };
                string connectionString = CommonVariables.Instance.ConnectionString;
                bool runInProduction = CommonVariables.Instance.RunInProduction;

                var sapcom = new SAPCommunication(sapCredentials.username, sapCredentials.password, runInProduction);

                // The first device with id_device_type 0, 1 and 2 supplies the PLC address, the
                // MOXA address with its output pins, and the camera address. A missing device
                // leaves the matching string empty rather than null.
                var work_place_devices = GetDevicesForWorkplace(workPlace);
                var plcDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 0);
                var moxaDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 1);
                var cameraDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 2);

                string PLCIP = plcDevice?.device_ip ?? string.Empty;
                string moxaIP = moxaDevice?.device_ip ?? string.Empty;
                string moxaOutputPins = moxaDevice?.output_pins_csv ?? string.Empty;
                string cameraIP = cameraDevice?.device_ip ?? string.Empty;


				try
				{
					// A missing PLC or camera ends the call with false before anything is written.
					// Missing MOXA settings are only logged, and the later SetMOXAOutput calls
					// then receive empty strings.
					if (string.IsNullOrEmpty(PLCIP))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No PLC device defined for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
						return false;
					}
					

					if (string.IsNullOrEmpty(moxaIP))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No MOXA device defined for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
					}

					if (string.IsNullOrEmpty(moxaOutputPins))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No MOXA output PINS defined for MOXA device for workplace {workPlace} found (MOXA IP: {(string.IsNullOrEmpty(moxaIP) ? "Moxa IP not defined!" : moxaIP)} BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
					}

					if (string.IsNullOrEmpty(cameraIP))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No Camera device defined for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
						return false;
					}	

					if (work_place_devices.Count > 0)
					{
						// "0,1,0" is set before the camera and SAP calls. Each later outcome
						// replaces it: "1,0,0" on acceptance, "0,0,1" on refusal, "0,1,1" on a
						// step failure and "1,1,1" in the general catch.
						SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,0");
						var cameraResult = new VisionReadResult{readResult = "", error= 0,errorMessage=""};
						if (string.IsNullOrEmpty(roof))
						{
							// The camera task is waited on synchronously through .Result. A
							// nonzero error reports cameraReadError, sets "0,1,1" and returns
							// false before SAP is asked.
							cameraResult = VisionFunctions.TiggerRead(cameraIP, 107, 1000, 10000).Result;

							if (cameraResult.error != 0)
							{
		

								ReportErrorToTargetPLC_Input(PLCIP, HMIError.cameraReadError);
								SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
								SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),$"ERROR:Camera error message: {cameraResult.errorMessage} - Error number: {cameraResult.error} - VisionFunctions.TiggerRead returned error ({SharedFunctions.GetCurrentMethod()}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
								return false;

							}
						} else
						{
							// A supplied roof replaces the camera read completely and goes through
							// the same SAP lookup and PLC steps.
							cameraResult = new VisionReadResult { readResult = roof, error = 0, errorMessage = "" };
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Using externaly obtained ROOF: {roof} for workplace {workPlace} (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
						}

						// Any nonzero EResultNum counts as failure. It is reported as
						// sapGetHUMError before anything is written to the PLC.
						var sapResponse = await sapcom.GetRoofMultiInfo(cameraResult.readResult);
						if (sapResponse.eOut.EResultNum != 0)
						{

							ReportErrorToTargetPLC_Input(PLCIP, HMIError.sapGetHUMError);
							SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:SAP GetRoofMultiInfo for roof '{cameraResult.readResult}' error: {sapResponse.eOut.EResultStr} - Error number: {sapResponse.eOut.EResultNum}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error); 
							return false;

						} 

						try
						{
							// Produces one ProductInput per material of each EHuDetails entry, in
							// SAP order. Each material takes its entry's Quantity (converted by
							// SafeDecimalToInt) and Humnumberin. For example, entries with 2 and 1
							// materials give 3 products; only the first six ever reach the PLC.
							var initialAmountsAndMEs = sapResponse.eOut.EHuDetails
								.SelectMany(hu => hu.Material.Select(mat => new ProductInput {
									Ident = mat.Matnr,
									AmountInitial = SharedFunctions.SafeDecimalToInt(hu.Quantity),
									ME = hu.Humnumberin
								}))
								.ToList();

							// PLC writing
							Task plcTask = Task.Run(() => WriteBinProductDetailsToTargetPLC_Input(PLCIP, binNumber, cameraResult.readResult, initialAmountsAndMEs));

							// On timeout, Wait(5000) returns false without stopping the write,
							// which may still complete later. If the write throws within the
							// window, Wait throws AggregateException and the catch below reports
							// plcWriteError.
							if (plcTask.Wait(5000))
							{
								SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Successful PLC detail write execution. Workplace: {workPlace}, PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion,LogEventLevel.Information);
							}
							else
							{

								ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcWriteTimeout);
								SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
								SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $" ERROR:Timeout: writing bin data from PLC took longer than 5 seconds. STACK TRACE:PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
								return false;
							}

						}
						catch (Exception plcex)
						{
							
							// Also reached when flattening the SAP answer throws, because that
							// query runs inside the same try as the write.
							ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcWriteError);
							SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:PLC Write Exception (PLC IP: {PLCIP}, BIN: {binNumber}): {plcex.Message} STACK TRACE:{plcex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
							return false;
							
						}

						try
						{
							// The data write, the response bit and the acceptance read run
							// strictly one after another, with 500 ms pauses. The acceptance bit
							// is therefore read only after the response bit has been set.
							Thread.Sleep(500);
							// PLC confirming
							Task plcTask = Task.Run(() => ConfirmProcessToTargetPLC_Input(PLCIP, binNumber));

							if (plcTask.Wait(5000))
							{
								SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Confirmation of data input succeded. Workplace: {workPlace}, PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
							}
							else
							{
								// A timeout of the response-bit write is reported to the PLC with
								// the plcReportedError code.
								ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcReportedError);
								SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
								SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),$" ERROR:Timeout: Writing data input confirmation from PLC took longer than 5 seconds. STACK TRACE:PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
								return false;
							}

						}
						catch (Exception plcex)
						{

							// Exceptions from the response-bit write, arriving as
							// AggregateException from Wait, are reported as plcGeneralError.
							ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcGeneralError);
							SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:PLC Write Exception (PLC IP: {PLCIP}, BIN: {binNumber}): {plcex.Message} STACK TRACE:{plcex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
							return false;

						}

						try
						{
							Thread.Sleep(500);
							// PLC reading
							Task<bool> plcTask = Task.Run(() => CheckIfDataIsAcceptableForTargetPLC_Input(PLCIP, binNumber));

							if (plcTask.Wait(5000))
							{
								// True only when the PLC returned the text "true" for the
								// data-acceptable bit. A missing value counts as refusal, and the
								// method still returns true.
								if (plcTask.Result == true)
								{
									SetMOXAOutput(moxaIP, moxaOutputPins, "1,0,0");
									SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Press accepted data. Workplace: {workPlace}, PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
								} else
								{
									SetMOXAOutput(moxaIP, moxaOutputPins, "0,0,1");
									SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Press did NOT accepted data. Workplace: {workPlace}, PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
								}
								
							}
							else
							{
								// A timeout of the acceptance read is reported with the
								// plcWriteTimeout code.
								ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcWriteTimeout);
								SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
								SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $" ERROR:Timeout: checking data acceptance from PLC took longer than 5 seconds. STACK TRACE:PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
								return false;
							}

						}
						catch (Exception plcex)
						{

							// Exceptions from the acceptance read land here and are reported as
							// plcWriteError. This includes ArgumentOutOfRangeException from the
							// map indexer.
							ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcWriteError);
							SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:PLC Write Exception (PLC IP: {PLCIP}, BIN: {binNumber}): {plcex.Message} STACK TRACE:{plcex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
							return false;

						}

						
					 

					} else
						{
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No devices found for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
						}

					// Reached after the acceptance step whatever its answer was. No MOXA pattern
					// is set here, so the one chosen in that step stays.
					return true;
				}
				catch (Exception ex)
				{
					try
					{
					// The error report and the MOXA call are wrapped in their own try, so a
					// failure in them is swallowed and the original exception is still logged as
					// Fatal.
					ReportErrorToTargetPLC_Input(PLCIP, HMIError.generalErrorOnIntput);
					SetMOXAOutput(moxaIP, moxaOutputPins, "1,1,1");
					} catch (Exception) { }
					SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:General Exception in process (WorkPlace: {workPlace}): {ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
					return false;
				}
			}
			catch (Exception exSettingsError)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:Exception getting settings (WorkPlace: {workPlace}): {exSettingsError.Message} STACK TRACE:{exSettingsError.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                return false;
            }
        }
		

        /// <summary>
        /// Reads the ROOF stored in an input bin, sets the bin's response bit, and queues one
        /// processPressInputActivate booking for that ROOF with the given workcenter. The response
        /// bit is written before the ROOF is checked for emptiness, so an empty ROOF leaves the bit
        /// set and then fails with roofInfoMissing. On success it sets "1,0,0" and returns true.
        /// </summary>
        public static async Task<bool> PressStackerOnInputActivate(string workPlace, int binNumber, string workcenter)
        {
            try
            {
                UserAndPass sapCredentials = new UserAndPass
                {
                    username = CommonVariables.Instance.SAPSettings.sapUsername,
                    password = CommonVariables.Instance.SAPSettings.sapPassword,
                };
                string connectionString = CommonVariables.Instance.ConnectionString;
                bool runInProduction = CommonVariables.Instance.RunInProduction;

                var sapcom = new SAPCommunication(sapCredentials.username, sapCredentials.password, runInProduction);

                var work_place_devices = GetDevicesForWorkplace(workPlace);
                var plcDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 0);
                var moxaDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 1);

                string PLCIP = plcDevice?.device_ip ?? string.Empty;
                string moxaIP = moxaDevice?.device_ip ?? string.Empty;
                string moxaOutputPins = moxaDevice?.output_pins_csv ?? string.Empty;

                try
                {

					// Unlike PressInput, no camera is needed here; only the PLC address is
					// required, and the MOXA checks just log.
					if (string.IsNullOrEmpty(PLCIP))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No PLC device defined for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
						return false;
					}


					if (string.IsNullOrEmpty(moxaIP))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No MOXA device defined for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
					}

					if (string.IsNullOrEmpty(moxaOutputPins))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No MOXA output PINS defined for MOXA device for workplace {workPlace} found (MOXA IP: {(string.IsNullOrEmpty(moxaIP) ? "Moxa IP not defined!" : moxaIP)} BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
					}

					if (work_place_devices.Count > 0)
                    {
                        var plcReadResult = new List<string>();
                        try
                        {
                            // PLC reading
                            Task<List<string>> plcTask = Task.Run(() => GetRoofOnBinFromTargetPLC_Input(PLCIP, binNumber));

                            // With a single bin number, the reader returns at most one string per
                            // value read. An empty list is treated as no data: plcNoData is
                            // reported, "0,0,1" is set and the call returns false.
                            if (plcTask.Wait(5000))
                            {
                                // The read returns ROOF strings. An exception in the read is
                                // logged there and passed on, so it reaches the catch below
                                // instead of appearing as a ROOF entry.
                                plcReadResult = plcTask.Result ?? new List<string>();
                                if (plcReadResult.Count == 0)
                                {
									ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcNoData);
                                    SetMOXAOutput(moxaIP, moxaOutputPins, "0,0,1");
									SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No data read from PLC! PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);

									return false;
                                }
                            }
                            else
                            {
								ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcReadTimeout);
								SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
								SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:Timeout: Getting bin data from PLC took longer than 5 seconds. STACK TRACE:PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);

								return false;
                            }

                        }
                        catch (Exception plcex)
                        {
							// A read exception arrives wrapped in AggregateException from Wait or
							// Result. So plcex.Message is the wrapper's text, and the inner
							// message is in the log written by GetRoofOnBinFromTargetPLC_Input.
							ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcGeneralError);
							SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:PLC Read Exception (PLC IP: {PLCIP}, BIN: {binNumber}): {plcex.Message} STACK TRACE:{plcex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);

							return false;
                        }


                        // sending confirmation to PLC
                        Task plcTaskConfirm = Task.Run(() => ConfirmBinReadResponseToTargetPLC_Input(plcDevice.device_ip, binNumber));

                        // plcDevice cannot be null here, because PLCIP came from it and passed the
                        // empty check. The confirmation sits outside the inner try, so an
                        // exception from it reaches the general catch, which reports
                        // generalErrorOnIntput and sets "1,1,1".
                        if (plcTaskConfirm.Wait(5000))
                        {
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Successful PLC confirmation execution. PLC IP:{plcDevice.device_ip}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                        }
                        else
                        {
							ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcWriteTimeout);
							SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR: Timeout: writing confirmation to PLC took longer than 5 seconds. PLC IP:{plcDevice.device_ip}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);

							return false;
                        }

						// Only the first ROOF is booked. The return value of
						// InsertSAPBookingRequest is not used, so success is reported once the
						// call returns without throwing.
						if (!string.IsNullOrEmpty(plcReadResult.FirstOrDefault()))
                        {
                            PralnicaInPreseSQLFunctions.InsertSAPBookingRequest(plcReadResult.FirstOrDefault(), connectionString, SAPConstants.processPressInputActivate, "", "", -1, null, null, workcenter, "", runInProduction);
                        }
                        else
                        {
							ReportErrorToTargetPLC_Input(PLCIP, HMIError.roofInfoMissing);
							SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR: Roof value is null or empty for workplace {workPlace} (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);

							return false;
                        }

                    }
                    else
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"(AutomaticPressInputDeActivate) No devices found for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    }

                    // The success pattern and true follow directly after the booking call.
                    SetMOXAOutput(moxaIP, moxaOutputPins, "1,0,0");
                    return true;
                }
                catch (Exception ex)
                {
                    try
                    {
						ReportErrorToTargetPLC_Input(PLCIP, HMIError.generalErrorOnIntput);
						SetMOXAOutput(moxaIP, moxaOutputPins, "1,1,1");
                    }
                    catch (Exception) { }
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"General Exception in process (WorkPlace: " + (workPlace) + "): " + ex.Message} STACK TRACE:{ex.StackTrace} ( AutomaticPressInputDeActivate )", CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                    return false;
                }
            }
            catch (Exception exSettingsError)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"Exception getting settings (WorkPlace: " + (workPlace) + "): " + exSettingsError.Message} STACK TRACE:{exSettingsError.StackTrace} ( AutomaticPressInputDeActivate )", CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                return false;
            }
        }

        /// <summary>
        /// Reads the full contents of an input bin, sets the bin's response bit, then queues one
        /// processPressInputDeActivate booking per product. Each booking carries the bin's ROOF,
        /// the product's remaining amount, its ident and its ME. The workcenter argument of these
        /// bookings is null, unlike stacker activation. Read failures come back as an entry with
        /// Error set rather than as an exception.
        /// </summary>
        public static async Task<bool> PressStackerOnInputDeactivate(string workPlace, int binNumber, string workcenter)
        {
            try
            {
                UserAndPass sapCredentials = new UserAndPass
                {
                    username = CommonVariables.Instance.SAPSettings.sapUsername,
                    password = CommonVariables.Instance.SAPSettings.sapPassword,
                };
                string connectionString = CommonVariables.Instance.ConnectionString;
                bool runInProduction = CommonVariables.Instance.RunInProduction;

                var sapcom = new SAPCommunication(sapCredentials.username, sapCredentials.password, runInProduction);

                var work_place_devices = GetDevicesForWorkplace(workPlace);
                var plcDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 0);
                var moxaDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 1);

                string PLCIP = plcDevice?.device_ip ?? string.Empty;
                string moxaIP = moxaDevice?.device_ip ?? string.Empty;
                string moxaOutputPins = moxaDevice?.output_pins_csv ?? string.Empty;

                try
                {

					if (string.IsNullOrEmpty(PLCIP))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No PLC device defined for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
						return false;
					}


					if (string.IsNullOrEmpty(moxaIP))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No MOXA device defined for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
					}

					if (string.IsNullOrEmpty(moxaOutputPins))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No MOXA output PINS defined for MOXA device for workplace {workPlace} found (MOXA IP: {(string.IsNullOrEmpty(moxaIP) ? "Moxa IP not defined!" : moxaIP)} BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
					}

					if (work_place_devices.Count > 0)
                    {
                        var plcReadResult = new List<BinContentInput>();
                        try
                        {
                            // PLC reading
                            Task<List<BinContentInput>> plcTask = Task.Run(() => GetBinProductsFromTargetPLC_Input(PLCIP, binNumber));
                            if (plcTask.Wait(5000))
                            {
                                // Error is checked before the count because a failed read returns
                                // one entry carrying the message. For example, a ROOF of 0 in the
                                // PLC yields such an entry and ends here with plcReportedError and
                                // "0,1,1".
                                plcReadResult = plcTask.Result ?? new List<BinContentInput>();
                                string readError = plcReadResult.FirstOrDefault(b => !string.IsNullOrEmpty(b.Error))?.Error;
                                if (readError != null)
                                {
                                    ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcReportedError);
                                    SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
                                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:PLC Read Error (PLC IP: {PLCIP}, BIN: {binNumber}): {readError}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                                    return false;
                                }
                                if (plcReadResult.Count == 0)
                                {
									ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcNoData);
									SetMOXAOutput(moxaIP, moxaOutputPins, "0,0,1");
									SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No data read from PLC! PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
									return false;
                                }
                            }
                            else
                            {
								ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcReadTimeout);
								SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
								SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:Timeout: Getting bin data from PLC took longer than 5 seconds. STACK TRACE:PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                                return false;
                            }

                        }
                        catch (Exception plcex)
                        {
							ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcGeneralError);
							SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:PLC Read Exception (PLC IP: {PLCIP}, BIN: {binNumber}): {plcex.Message} STACK TRACE:{plcex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
							return false;
                        }
						
                        // sending confirmation to PLC
                        Task plcTaskConfirm = Task.Run(() => ConfirmProcessToTargetPLC_Input(PLCIP, binNumber));

                        if (plcTaskConfirm.Wait(5000))
                        {
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Successful PLC confirmation execution. Workplace: {workPlace}, PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                        }
                        else
                        {
							ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcWriteTimeout);
							SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"Timeout: writing confirmation to PLC took longer than 5 seconds."} STACK TRACE:{$" PLC IP:{PLCIP}, BIN: {binNumber}"}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                            return false;
                        }


						// Products is never null on an entry built by the reader, so a bin without
						// idents passes this check, books nothing, and the method still returns
						// true. ROOF is booked as the integer's text; for example, 12345 becomes
						// "12345".
						if (binNumber >= 0 && plcReadResult != null && plcReadResult.Count > 0 && plcReadResult[0]?.Products != null)
						{
							foreach (BinContentInput bin in plcReadResult)
							{
								// Bookings are queued one at a time. If a null product ends the
								// loop with false, the requests already inserted for earlier
								// products stay in the database.
								foreach (ProductInput exitingProduct in bin.Products)
								{
									if (exitingProduct != null && exitingProduct?.Ident != null)
									{
										PralnicaInPreseSQLFunctions.InsertSAPBookingRequest(bin.ROOF.ToString(), connectionString, SAPConstants.processPressInputDeActivate, "", "", -1, exitingProduct.AmountRemaing, exitingProduct.Ident, null, exitingProduct.ME, runInProduction);
									}
									else
									{
										ReportErrorToTargetPLC_Input(PLCIP, HMIError.roofInfoMissing);
										SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Null or invalid product in PLC read result for bin {binNumber}.", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
										SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
										return false;
									}
								}
							}
						}
						else
						{
							ReportErrorToTargetPLC_Input(PLCIP, HMIError.plcInvalidOrEmptyRead);
							SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Null or invalid PLC read result for bin {binNumber}.", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
							return false;
						}

					}
					else
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No devices found for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    }

                    SetMOXAOutput(moxaIP, moxaOutputPins, "1,0,0");
                    return true;
                }
                catch (Exception ex)
                {
                    try
                    {
						ReportErrorToTargetPLC_Input(PLCIP, HMIError.generalErrorOnIntput);
						SetMOXAOutput(moxaIP, moxaOutputPins, "1,1,1");
                    }
                    catch (Exception) { }
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:General Exception in process (WorkPlace: {workPlace}): {ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                    return false;
                }
            }
            catch (Exception exSettingsError)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:Exception getting settings (WorkPlace: {workPlace}): {exSettingsError.Message} STACK TRACE:{exSettingsError.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                return false;
            }
        }

		/// <summary>
		/// Takes one output bin from the PLC, reads the ROOF with the camera, and queues one
		/// processPressOutput booking per product with the PLC's bin-number string and the
		/// workcenter. Only when every booking succeeds is the output response bit set. The read
		/// entries are returned, and the first entry's Error carries any camera or booking failure.
		/// An empty list is returned when PLC or camera settings are missing or an unexpected
		/// exception occurs.
		/// </summary>
		public static async Task<List<BinContentOutput>> AutomaticPressOutput(string workPlace, int binNumber, string workcenter)
		{
			string connectionString = CommonVariables.Instance.ConnectionString;
	
			// The device lookup runs before the try, so a database failure reaches the caller as a
			// faulted task instead of being logged here.
			var work_place_devices = GetDevicesForWorkplace(workPlace);
			var plcDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 0);
			var moxaDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 1);
			var cameraDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 2);

			string PLCIP = plcDevice?.device_ip ?? string.Empty;
			string moxaIP = moxaDevice?.device_ip ?? string.Empty;
			string moxaOutputPins = moxaDevice?.output_pins_csv ?? string.Empty;
			string cameraIP = cameraDevice?.device_ip ?? string.Empty;

			try
			{
				if (string.IsNullOrEmpty(PLCIP))
				{
					SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No PLC device defined for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
					return new List<BinContentOutput>();
				}


				if (string.IsNullOrEmpty(moxaIP))
				{
					SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No MOXA device defined for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
				}

				if (string.IsNullOrEmpty(moxaOutputPins))
				{
					SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No MOXA output PINS defined for MOXA device for workplace {workPlace} found (MOXA IP: {(string.IsNullOrEmpty(moxaIP) ? "Moxa IP not defined!" : moxaIP)} BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
				}

				if (string.IsNullOrEmpty(cameraIP))
				{
					SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No Camera device defined for workplace {workPlace} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
					return new List<BinContentOutput>();
				}

				SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,0");

				int result = 0;
				List<BinContentOutput> results = new List<BinContentOutput>();

				try
				{
					// WhenAny with Task.Delay gives a five-second limit without blocking the
					// thread. On timeout, results stays empty, so after the timeout report the
					// count check below also reports plcNoData and sets "0,1,1" a second time.
					Task<List<BinContentOutput>> plcTask = Task.Run(() => GetBinProductsFromTargetPLC_Output(PLCIP, binNumber));

					// get task (plc read bin) result
					if (await Task.WhenAny(plcTask, Task.Delay(5000)) == plcTask)
					{
						results = plcTask.Result;
					}
					else
					{
						ReportErrorToTargetPLC_Output(PLCIP, HMIError.plcReadTimeout);
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"Timeout: Getting bin data from PLC took longer than 5 seconds."} STACK TRACE:{$" PLC IP:{PLCIP}, BIN: {binNumber}"}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
						SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
					}
				}
				catch (Exception plcex)
				{
					// The read helper catches exceptions in its own body and returns them as an
					// Error entry. Read failures are therefore handled by the Error check below,
					// not by this catch.
					ReportErrorToTargetPLC_Output(PLCIP, HMIError.plcGeneralError);
					SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{$"PLC Read Exception (PLC IP: {PLCIP}, BIN: {binNumber}): {plcex.Message}"} STACK TRACE:{plcex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
					SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
				}

				if (results.Count > 0)
				{
					// Only the first entry is used. With a bin number given, the reader returns a
					// single entry: either the bin or the error.
					if (string.IsNullOrEmpty(results[0].Error))
					{
						// Here the camera task is awaited. A nonzero error is written into the
						// first entry's Error and reported as cameraNoRead, with "0,0,1" set and
						// no bookings made.
						VisionReadResult cameraResult = await VisionFunctions.TiggerRead(cameraIP, 107, 1000, 10000);

						if (cameraResult.error != 0)
						{
							ReportErrorToTargetPLC_Output(PLCIP, HMIError.cameraNoRead);
							results[0].Error = $"Camera error message: {cameraResult.errorMessage} - Error number: {cameraResult.error}";
							SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{results[0].Error} STACK TRACE:{$"VisionFunctions.TiggerRead({cameraIP}) returned error"}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
							SetMOXAOutput(moxaIP, moxaOutputPins, "0,0,1");

						}
						else
						{
							// Every product is booked even after one fails; the error flag only
							// decides whether the bin is confirmed. For example, with three
							// products where the second insert returns -1, the first and third are
							// still queued, then "0,1,1" is set and the response bit stays unset.
							bool error = false;

							foreach (ProductOutput product in results[0].Products)
							{
								// A return of -1 is treated as failure; any other return value is
								// accepted without further checks.
								result = PralnicaInPreseSQLFunctions.InsertSAPBookingRequest(cameraResult.readResult, connectionString, SAPConstants.processPressOutput, results[0].BinNumber, "", -1, product.Amount, product.Ident, workcenter, "", CommonVariables.Instance.RunInProduction);

								if (result == -1)
								{
									ReportErrorToTargetPLC_Output(PLCIP, HMIError.sapReportingFailed);
									results[0].Error = "InsertSAPBookingRequest in AutomaticPressOutput failed!";
									SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{results[0].Error} STACK TRACE:{"InsertSAPBookingRequest returned false!"}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
									error = true;
								}
							}



							if (error)
							{
								SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
							}
							else
							{
								// sending confirmation to PLC
								Task plcTaskConfirm = Task.Run(() => ConfirmBinReadResponseToTargetPLC_Output(PLCIP, binNumber));

								// If the confirmation faults within five seconds, Wait throws and
								// the outer catch reports generalErrorOnOutput, sets "1,1,1" and
								// returns an empty list instead of results.
								if (plcTaskConfirm.Wait(5000))
								{
									SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Successful PLC confirmation execution. Workplace: {workPlace}, PLC IP:{PLCIP}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
									SetMOXAOutput(moxaIP, moxaOutputPins, "1,0,0");
								}
								else
								{
									ReportErrorToTargetPLC_Output(PLCIP, HMIError.plcWriteTimeout);
									SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
									SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"Timeout: writing confirmation to PLC took longer than 5 seconds."} STACK TRACE:{$" PLC IP:{PLCIP}, BIN: {binNumber}"}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);

								}
							}

						}

					}else
					{
						// Reached when the PLC read produced an Error entry. No MOXA pattern is
						// set in this branch, so the "0,1,0" set at the start stays.
						ReportErrorToTargetPLC_Output(PLCIP, HMIError.plcReportedError);
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Error readin PLC with ip {PLCIP} error: {results[0].Error}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
						
					
					}

				}
				else
				{
					ReportErrorToTargetPLC_Output(PLCIP, HMIError.plcNoData);
					SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No data in BIN result (result.Count == 0) ", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
					SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");

				}

				// After the device checks, every path without an exception returns this list. It
				// may be empty after a timeout, or carry a failure text in its first entry.
				return results;

			}
			catch (Exception exNapaka)
			{
				try
				{
					ReportErrorToTargetPLC_Output(PLCIP, HMIError.generalErrorOnOutput);
					SetMOXAOutput(moxaIP, moxaOutputPins, "1,1,1");
				}
				catch (Exception) { }
				SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"General Exception in process AutomaticPressOutput (WorkPlace: " + (workPlace) + "): " + exNapaka.Message} STACK TRACE:{exNapaka.StackTrace} ", CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);

				return new List<BinContentOutput>();
			}
		}
		
        /// <summary>
        /// Variant of AutomaticPressOutput in which the ROOF is supplied by the caller and the bin
        /// is named by a barcode. The database maps that barcode to a bin number and to devices.
        /// The method checks the bin's start bit, reads the bin, queues one processPressOutput
        /// booking per product and sets the output response bit. It returns "" when it gets
        /// through, or an ErrorMessages constant or an "ERRORS:" list when it stops early. MOXA is
        /// set only on a confirmation timeout.
        /// </summary>
        public static async Task<string> PressOutputHandheld(string roof, string binBarcode, string workcenter)
        {
            string connectionString = CommonVariables.Instance.ConnectionString;
            // The bin number and the devices are looked up before any check and outside any try,
            // so a database error reaches the caller as a faulted task.
            int? binNumber = PralnicaInPreseSQLFunctions.getBinForBarcode(binBarcode, connectionString);
            var work_place_devices = GetDevicesForBin(binBarcode);
			var plcDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 0);
			var moxaDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 1);
			string moxaIP = moxaDevice?.device_ip ?? string.Empty;
			string moxaOutputPins = moxaDevice?.output_pins_csv ?? string.Empty;


			// A barcode without a bin number, or a bin without a PLC address, returns an error
			// text before the PLC is touched. Missing MOXA settings are only logged.
			if (binNumber == null)
            {
                return ErrorMessages.NO_BIN_NUMBER_DEFINED_FOR_BIN_BARCODE;
            }

            if (plcDevice == null || string.IsNullOrEmpty(plcDevice.device_ip))
            {
                return ErrorMessages.NO_PLC_IP_DEFINED_FOR_WORKPLACE;
            }

			if (string.IsNullOrEmpty(moxaIP))
			{
				SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No MOXA device defined for bin with barcode {binBarcode} found (BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error); 
			}

			if (string.IsNullOrEmpty(moxaOutputPins))
			{
				SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No MOXA output PINS defined for MOXA device for bin with barcode {binBarcode} found (MOXA IP: {(string.IsNullOrEmpty(moxaIP) ? "Moxa IP not defined!" : moxaIP)} BIN: {binNumber})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
			}

			List<BinContentOutput> results = new List<BinContentOutput>();
			try
			{
                // check if the start bit of the bin is set on PLC

                Task<bool> plcTaskIsBinSet = Task.Run(() => isStartBitSetOnTargetPLC_Output(plcDevice.device_ip, (int)binNumber));

                // A false start bit stops the call with plcNoData. If this read times out, the
                // method goes on to read the bin anyway. A faulted read, such as a bin number
                // outside 0 to 3, makes .Result throw AggregateException, which is returned as
                // PLC_READ_EXCEPTION.
                if (await Task.WhenAny(plcTaskIsBinSet, Task.Delay(5000)) == plcTaskIsBinSet)
                {
                    if (plcTaskIsBinSet.Result == false)
                    {
                        ReportErrorToTargetPLC_Output(plcDevice.device_ip, HMIError.plcNoData);
                        return ErrorMessages.PLC_REPORTS_NO_BINS_READY_FOR_SAP_BOOKING_ON_WORKPLACE;
                    }
                }

                // binNumber is non-null at this point, so exactly one bin is read. The int?
                // overload is passed the value as it stands.
                Task<List<BinContentOutput>> plcTask = Task.Run(() => GetBinProductsFromTargetPLC_Output(plcDevice.device_ip, binNumber));

				// get task (plc read bin) result
				if (await Task.WhenAny(plcTask, Task.Delay(5000)) == plcTask)
				{
					results = plcTask.Result;
				}
				else
				{
					ReportErrorToTargetPLC_Output(plcDevice.device_ip, HMIError.plcReadTimeout);
					SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:Timeout: Getting bin data from PLC took longer than 5 seconds. STACK TRACE: PLC IP:{plcDevice.device_ip}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);

                    return ErrorMessages.PLC_READ_TIMEOUT;
				}
			}
			catch (Exception plcex)
			{
				ReportErrorToTargetPLC_Output(plcDevice.device_ip, HMIError.plcGeneralError);
				SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:PLC Read Exception (PLC IP: {plcDevice.device_ip}): {plcex.Message} STACK TRACE:{plcex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);

                return ErrorMessages.PLC_READ_EXCEPTION;
            }

			// Collects every Error text. For example, one failing entry with message "X" returns
			// "ERRORS:X" followed by the stack trace that the reader appended to the message.
			List<string> errorMessages = results
    			.Where(b => !string.IsNullOrEmpty(b.Error))
   				.Select(b => b.Error)                      
    			.ToList();

			if (errorMessages.Count > 0)
			{
				return "ERRORS:" + string.Join(";", errorMessages);
			}
            SharedFunctions.ConsoleWriteDebug($"Podatki: results count: {results.Count} Roof: {roof}, BinBarcode: {binBarcode}, workcenter: {workcenter}", "LOG");
            // Exactly one entry is the normal result for one bin. Every product is booked, and a
            // failed insert does not stop the later steps.
            if (results.Count == 1)
            {
				foreach (ProductOutput product in results[0].Products)
                {
					// A -1 result is reported to the PLC as sapReportingFailed and written into
					// results[0].Error. The remaining products are still booked, and the returned
					// string does not carry this failure.
					if (PralnicaInPreseSQLFunctions.InsertSAPBookingRequest(roof, connectionString, SAPConstants.processPressOutput, results[0].BinNumber, "", -1, product.Amount, product.Ident, workcenter, "", CommonVariables.Instance.RunInProduction) == -1)
					{
						ReportErrorToTargetPLC_Output(plcDevice.device_ip, HMIError.sapReportingFailed);
						results[0].Error = "InsertSAPBookingRequest in HandheldPressOutput failed!";
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR:" + results[0].Error + " STACK TRACE: InsertSAPBookingRequest returned false!", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
					} 
				}
						
            }
            else
            {
                // more than one bin read result is not accepted
                foreach (ProductOutput product in results[0].Products)
                {
                    SharedFunctions.ConsoleWriteDebug($"Podatki: Roof: {roof}, BinBarcode: {binBarcode}, workcenter: {workcenter}", "LOG");
                }
				// Any other entry count is reported as plcMultipleActiveBins, and the bin is not
				// confirmed.
				ReportErrorToTargetPLC_Output(plcDevice.device_ip, HMIError.plcMultipleActiveBins);
				return ErrorMessages.PLC_REPORTED_MORE_THAN_ONE_ACTIVE_BIN;
				
                
            }

            // sending confirmation to PLC
            Task plcTaskConfirm = Task.Run(() => ConfirmBinReadResponseToTargetPLC_Output(plcDevice.device_ip, (int)binNumber));

            // The confirmation runs after all bookings, including failed ones. A timeout reports
            // plcWriteTimeout, sets "0,1,1" and still returns "". An exception from Wait is not
            // caught in this method.
            if (plcTaskConfirm.Wait(5000))
            {
				SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $" Successful PLC confirmation execution. PLC IP:{plcDevice.device_ip}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
			}
            else
			{
				ReportErrorToTargetPLC_Output(plcDevice.device_ip, HMIError.plcWriteTimeout);
				SetMOXAOutput(moxaIP, moxaOutputPins, "0,1,1");
				SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:Timeout: writing confirmation to PLC took longer than 5 seconds. STACK TRACE: PLC IP:{plcDevice.device_ip}, BIN: {binNumber}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return "";
            }
            return "";
        }

        /// <summary>
        /// Books a ROOF into washing once and reports the outcome on MOXA only; no PLC is used. SAP
        /// is asked for the ROOF. Unless one of its characteristic values already equals
        /// processWashPranjeOut01, the constant WashOutput books, two requests are queued:
        /// processWashMOVE to locationWashIN, then processWashPranjeIn01. A ROOF already processed
        /// is only logged, and the call still sets "1,0,0" and returns true.
        /// </summary>
        public static async Task<bool> WashInput(string roof, string workPlace)
        {
            try
            {
                UserAndPass sapCredentials = new UserAndPass
                {
                    username = CommonVariables.Instance.SAPSettings.sapUsername,
                    password = CommonVariables.Instance.SAPSettings.sapPassword,
                };
                string connectionString = CommonVariables.Instance.ConnectionString;
                bool runInProduction = CommonVariables.Instance.RunInProduction;

                var sapcom = new SAPCommunication(sapCredentials.username, sapCredentials.password, runInProduction);

                var work_place_devices = GetDevicesForWorkplace(workPlace);
           

                var moxaDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 1);

				string moxaIP = moxaDevice?.device_ip ?? string.Empty;
				string moxaOutputPins = moxaDevice?.output_pins_csv ?? string.Empty;

				try
                {
                    if (string.IsNullOrEmpty(moxaIP))
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "(WashInput) No MOXA device defined for workplace " + (workPlace) + " found", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning); 
                    }

				    if (string.IsNullOrEmpty(moxaOutputPins))
				    {
				    	SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"(WashInput) No MOXA output PINS defined for MOXA device for workplace {workPlace} found (MOXA IP: {(string.IsNullOrEmpty(moxaIP) ? "Moxa IP not defined!" : moxaIP)})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
				    }
                

                    var sapResponse = await sapcom.GetRoofMultiInfo(roof);
 
                    // A nonzero SAP result sets "0,0,1" and returns false before any request is
                    // queued.
                    if (sapResponse.eOut.EResultNum != 0)
                    {
                        SetMOXAOutput(moxaIP, moxaOutputPins, "0,0,1");
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"SAP GetRoofMultiInfo message: " + (sapResponse.eOut.EResultStr) + " - Error number: " + (sapResponse.eOut.EResultNum) + ""} STACK TRACE:{$"VisionFunctions.TiggerRead returned error"} ( WashInput )", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                        return false;
                    }
					// is this roof already washed ?
					var checkIfDone = sapResponse?.eOut?.EHuDetails?.SelectMany(x => x.Material ?? new List<Material>())
						.SelectMany(y => y.Class001 ?? new List<MatClass001>()).SelectMany(z => z.Charact ?? new List<Charact>())
						.Any(c => c.Value == SAPConstants.processWashPranjeOut01) ?? false;

					int result = 0;

					if (!checkIfDone)
					{
						// The first insert's return value is passed as the extra final argument of
						// the second insert. The second request therefore receives whatever the
						// first returned, including -1.
						result = PralnicaInPreseSQLFunctions.InsertSAPBookingRequest(roof, connectionString, SAPConstants.processWashMOVE, SAPConstants.locationWashIN, "", -1, null, "", "", "", runInProduction);
						PralnicaInPreseSQLFunctions.InsertSAPBookingRequest(roof, connectionString, SAPConstants.processWashPranjeIn01, "", "", -1, null, "", "", "", runInProduction, result);
					} else
					{

						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Roof {roof} already processed on wash input (workplace: {workPlace})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
					}

					SetMOXAOutput(moxaIP, moxaOutputPins, "1,0,0");
                    return true;
                }
                catch (Exception exNapaka)
                {
                    try
                    {
                        SetMOXAOutput(moxaIP, moxaOutputPins, "1,1,1");
                    }
                    catch (Exception) { }
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"General Exception in process (WorkPlace: " + (workPlace) + "): " + exNapaka.Message} STACK TRACE:{exNapaka.StackTrace} (WashInput)", CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal); 
                    return false;
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"Exception in  WashInput (Roof: " + (roof) + "): " + ex.Message} STACK TRACE:{ex.StackTrace} (WashInput)", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Confirms the ROOF exists in SAP, then queues one processWashPranjeOut01 request. Unlike
        /// WashInput there is no check for an earlier booking, so calling it twice queues two
        /// requests.
        /// </summary>
        public static async Task<bool> WashOutput(string roof, string workPlace)
        {
            try
            {
                UserAndPass sapCredentials = new UserAndPass
                {
                    username = CommonVariables.Instance.SAPSettings.sapUsername,
                    password = CommonVariables.Instance.SAPSettings.sapPassword,
                };
                string connectionString = CommonVariables.Instance.ConnectionString;
                bool runInProduction = CommonVariables.Instance.RunInProduction;

                var sapcom = new SAPCommunication(sapCredentials.username, sapCredentials.password, runInProduction);

                var work_place_devices = GetDevicesForWorkplace(workPlace);
           

                var moxaDevice = work_place_devices.FirstOrDefault(d => d.id_device_type == 1);

				string moxaIP = moxaDevice?.device_ip ?? string.Empty;
				string moxaOutputPins = moxaDevice?.output_pins_csv ?? string.Empty;

				try
                {
                    if (string.IsNullOrEmpty(moxaIP))
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "No MOXA device defined for workplace " + (workPlace) + " found", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                    }

				    if (string.IsNullOrEmpty(moxaOutputPins))
				    {
				    	SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"No MOXA output PINS defined for MOXA device for workplace {workPlace} found (MOXA IP: {(string.IsNullOrEmpty(moxaIP) ? "Moxa IP not defined!" : moxaIP)})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
				    }

                    var sapResponse = await sapcom.GetRoofMultiInfo(roof);
 
                    if (sapResponse.eOut.EResultNum != 0)
                    {
                        SetMOXAOutput(moxaIP, moxaOutputPins, "0,0,1");
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"SAP GetRoofMultiInfo message: " + (sapResponse.eOut.EResultStr) + " - Error number: " + (sapResponse.eOut.EResultNum) + ""} STACK TRACE:{$"VisionFunctions.TiggerRead returned error"} ( WashOutput )", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                        return false;
                    }

                    // The return value of the insert is not used; "1,0,0" and true follow as soon
                    // as it returns.
                    PralnicaInPreseSQLFunctions.InsertSAPBookingRequest(roof, connectionString, SAPConstants.processWashPranjeOut01, "", "", -1, null, "", "", "", runInProduction);

                    SetMOXAOutput(moxaIP, moxaOutputPins, "1,0,0");
                    return true;
                }
                catch (Exception exNapaka)
                {
                    try
                    {
                        SetMOXAOutput(moxaIP, moxaOutputPins, "1,1,1");
                    }
                    catch (Exception) { }
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"General Exception in process (WorkPlace: " + (workPlace) + "): " + exNapaka.Message} STACK TRACE:{exNapaka.StackTrace} (WashOutput)", CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal); 
                return false;
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"Exception in  WashOutput (Roof: " + (roof) + "): " + ex.Message} STACK TRACE:{ex.StackTrace} (WashOutput)", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return false;
            }
        }

        #region utilitClasses
		
        /// <summary>
        /// Builds one write batch for an input bin: the ROOF first, then ident, initial amount and
        /// ME for each product, with list entry j going to slot j. It throws when the bin number is
        /// not in the map, because ElementAtOrDefault gives null for any out-of-range index,
        /// negative ones included. It also throws when the PLC write returns a message; PressInput
        /// then reports plcWriteError.
        /// </summary>
        private static void WriteBinProductDetailsToTargetPLC_Input(string PLCIP, int binNumber, string ROOF, List<ProductInput> amountsIdentsAndMEs)
        {
            var writeRequest = new LinkedList<SiemensWriteRequestStructure>();


            PLCBinProductSetInput binToWrite = PLCBinToAddressMapInput.Bins.ElementAtOrDefault(binNumber);
            
            if (binToWrite != null)
            {
                ProductAddressInput[] originalProductsInBin = new[]
                {
                    binToWrite.Product1,
                    binToWrite.Product2,
                    binToWrite.Product3,
                    binToWrite.Product4,
                    binToWrite.Product5,
                    binToWrite.Product6
                };

                // The ROOF string is sent as the value of a DWord write, ahead of all product data
                // in the same batch.
                writeRequest.AddLast(new SiemensWriteRequestStructure
                {
                    varType = VarType.DWord,
                    address = binToWrite.ROOFAddress,
                    value = ROOF.ToString()
                });

                // The loop stops after six entries. A null AmountInitial skips its slot without
                // shifting later products: entries [A, B with null, C] write A to Product1 and C
                // to Product3, and leave Product2 as it was in the PLC.
                for (int j = 0; j < amountsIdentsAndMEs.Count && j < originalProductsInBin.Length; j++)
                {
                    var ident = amountsIdentsAndMEs[j].Ident;
                    var amount = amountsIdentsAndMEs[j].AmountInitial;
                    var mer = amountsIdentsAndMEs[j].ME;

                    if (!amount.HasValue)
                    {
                        continue;            
                    }

                    var varibles = originalProductsInBin[j];
                    writeRequest.AddLast(new SiemensWriteRequestStructure
                    {
                        varType = VarType.String,
                        address = varibles.IdentAddress,
                        value = ident
                    });

                    writeRequest.AddLast(new SiemensWriteRequestStructure
                    {
                        varType = VarType.DWord,
                        address = varibles.AmountInitialAddress,
                        value = amount.ToString()
                    });

                    // ME is the SAP Humnumberin text, sent as a DWord value.
                    writeRequest.AddLast(new SiemensWriteRequestStructure
                    {
                        varType = VarType.DWord,
                        address = varibles.MEAddress,
                        value = mer
                    });
                }

                if (writeRequest.Count > 0)
                {
                    // A null or empty result is treated as success. Any other text becomes the
                    // exception message, which the caller's catch logs.
                    var writtenResult = SiemensFunctions.WriteToPLC(CpuType.S71500, PLCIP, 0, 1, writeRequest);
                    if (!string.IsNullOrEmpty(writtenResult))
                    {
                        throw new Exception(writtenResult);
                    }
                } else
                {
                    throw new Exception($"No product amounts to write for bin number {binNumber} (writeRequest count is 0)");
                }
            }
            else
            {
                throw new Exception($"Bin number {binNumber} is not defined in PLCBinToAddressMapInput (binToWrite is NULL).");
            }
        }

        /// <summary>
        /// Sets the input bin's BinResponseAddress bit to true in a single write. It throws for an
        /// unmapped bin number or for a non-empty write result.
        /// </summary>
        private static void ConfirmProcessToTargetPLC_Input(string PLCIP, int binNumber)
        {
            var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
            PLCBinProductSetInput binToWrite = PLCBinToAddressMapInput.Bins.ElementAtOrDefault(binNumber);

            if (binToWrite != null)
            {

                writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = binToWrite.BinResponseAddress, value = "true" });

                var writtenResult = SiemensFunctions.WriteToPLC(CpuType.S71500, PLCIP, 0, 1, writeRequest);
                if (!string.IsNullOrEmpty(writtenResult))
                {
                    throw new Exception(writtenResult);
                }
            }
            else
            {
                throw new Exception($"Bin number {binNumber} is not defined in PLCBinToAddressMapInput (binToWrite is NULL).");
            }
        }

        /// <summary>
        /// Output-side counterpart that sets BinResponseAddress in DB995. AutomaticPressOutput
        /// calls it only when no booking failed; PressOutputHandheld calls it after its booking
        /// loop.
        /// </summary>
        private static void ConfirmBinReadResponseToTargetPLC_Output(string PLCIP, int binNumber)
        {
            var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
            PLCBinProductSetOutput binToWrite = PLCBinToAddressMapOutput.Bins.ElementAtOrDefault(binNumber);

            if (binToWrite != null)
            {

                writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = binToWrite.BinResponseAddress, value = "true" });

                var writtenResult = SiemensFunctions.WriteToPLC(CpuType.S71500, PLCIP, 0, 1, writeRequest);
                if (!string.IsNullOrEmpty(writtenResult))
                {
                    throw new Exception(writtenResult);
                }
            }
            else
            {
                throw new Exception($"Bin number {binNumber} is not defined in PLCBinToAddressMapOutput (binToWrite is NULL).");
            }
        }

		// same as confirmation on output, but using input bin
		private static void ConfirmBinReadResponseToTargetPLC_Input(string PLCIP, int binNumber)
		{
			// Its body is the same as ConfirmProcessToTargetPLC_Input, so both write the same
			// DB991 response bit for a given bin.
			var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
			PLCBinProductSetInput binToWrite = PLCBinToAddressMapInput.Bins.ElementAtOrDefault(binNumber);

			if (binToWrite != null)
			{

				writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = binToWrite.BinResponseAddress, value = "true" });

				var writtenResult = SiemensFunctions.WriteToPLC(CpuType.S71500, PLCIP, 0, 1, writeRequest);
				if (!string.IsNullOrEmpty(writtenResult))
				{
					throw new Exception(writtenResult);
				}
			}
			else
			{
				throw new Exception($"Bin number {binNumber} is not defined in PLCBinToAddressMapInput (binToWrite is NULL).");
			}
		}

        /// <summary>
        /// Reads the start bit of an output bin. It returns true only when the result holds the
        /// start address with the text "true" in any letter case; a missing key or any other text
        /// gives false. The list indexer throws ArgumentOutOfRangeException for a bin number
        /// outside 0 to 3.
        /// </summary>
        private static bool isStartBitSetOnTargetPLC_Output(string PLCIP, int binNumber)
        {
            PLCBinProductSetOutput binToRead = PLCBinToAddressMapOutput.Bins[binNumber];
            var singleReadRequest = new LinkedList<SiemensReadRequestStructure>();

            singleReadRequest.AddLast(new SiemensReadRequestStructure
            {
                varType = VarType.Bit,
                address = binToRead.BinStartAddress
            });

            Dictionary<string, string> singleReadResult;
            singleReadResult = SiemensFunctions.ReadFromPLC(CpuType.S71500, PLCIP, 0, 1, singleReadRequest);

            SharedFunctions.ConsoleWriteDebug($"isStartBitSetOnTargetPLC_Output: PLC.{PLCIP} BIN: {binNumber}, readreqcuont: {singleReadRequest.Count}, adress: {binToRead.BinStartAddress}","LOG");
            return singleReadResult.TryGetValue(binToRead.BinStartAddress, out var plcBinStart)
                   && "true".Equals(plcBinStart, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same read-and-compare pattern as isStartBitSetOnTargetPLC_Output, but on the input bin's
        /// PaleteDataAcceptableAddress. An out-of-range bin number throws from the indexer.
        /// </summary>
        private static bool CheckIfDataIsAcceptableForTargetPLC_Input(string PLCIP, int binNumber)
        {
            PLCBinProductSetInput binToRead = PLCBinToAddressMapInput.Bins[binNumber];
            var singleReadRequest = new LinkedList<SiemensReadRequestStructure>();

            singleReadRequest.AddLast(new SiemensReadRequestStructure
            {
                varType = VarType.Bit,
                address = binToRead.PaleteDataAcceptableAddress
            });

            Dictionary<string, string> singleReadResult;
            singleReadResult = SiemensFunctions.ReadFromPLC(CpuType.S71500, PLCIP, 0, 1, singleReadRequest);

            return singleReadResult.TryGetValue(binToRead.PaleteDataAcceptableAddress, out var value) && "true".Equals(value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the ROOF DWord of one bin, or of every mapped bin in map order when binNumber is
        /// null, with one PLC read per bin. The values come back as text with NUL characters
        /// trimmed, and a null value becomes "". An empty read result for any bin throws.
        /// </summary>
        private static List<string> GetRoofOnBinFromTargetPLC_Input(string PLCIP, int? binNumber = null)
        {
            var results = new List<string>();
            try
            {
                // A null binNumber reads every mapped bin. A given number is looked up with the
                // list indexer, so anything outside 0..3 throws ArgumentOutOfRangeException, which
                // the catch below logs and passes on to the caller.
                var binsToProcess = binNumber == null ? PLCBinToAddressMapInput.Bins.Select((b, i) => (i, b)).ToList() : new List<(int, PLCBinProductSetInput)> { ((int)binNumber, PLCBinToAddressMapInput.Bins[(int)binNumber]) };

                foreach (var (index, plcMap) in binsToProcess)
                {
                    var bin = new BinContentInput();
                    var readRequest = new LinkedList<SiemensReadRequestStructure>();
                    readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DWord, address = plcMap.ROOFAddress });
                    var readResult = SiemensFunctions.ReadFromPLC(CpuType.S71500, PLCIP, 0, 1, readRequest);
                    readRequest.Clear();

                    if (readResult == null || !readResult.Any())
                    {
                        throw new Exception($"Read result for ROOF index {index} resulted in no values read - something went wrong!");
                    }

                    foreach (var result in readResult)
                    {
                        // One string is added per returned entry, so the list length follows the
                        // number of values the PLC read returned.
                        results.Add(result.Value?.Trim('\0') ?? string.Empty);
                    }
                }

                return results;

            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                // On any exception the error is logged and passed on, so the caller never takes
                // the exception text for a ROOF.
                throw;
            }
        }

        /// <summary>
        /// Reads the bin number, ROOF and up to six products of one input bin, or of all four when
        /// binNumber is null. Each bin takes one read for the bin number, one for the ROOF, one for
        /// all six idents together, and one more per non-empty ident. Any exception, including a
        /// ROOF of 0, replaces the whole result with a single Error entry. With binNumber null, a
        /// failure in bin 3 therefore also discards bins 0 to 2.
        /// </summary>
        private static List<BinContentInput> GetBinProductsFromTargetPLC_Input(string PLCIP, int? binNumber = null)
        {
            var results = new List<BinContentInput>();
            try
            {
                var binsToProcess = binNumber == null ? PLCBinToAddressMapInput.Bins.Select((b, i) => (i, b)).ToList() : new List<(int, PLCBinProductSetInput)> { ((int)binNumber, PLCBinToAddressMapInput.Bins[(int)binNumber]) };

                foreach (var (index, plcMap) in binsToProcess)
                {
                    var bin = new BinContentInput();

                    // bin number
                    var readRequest = new LinkedList<SiemensReadRequestStructure>();
                    readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = plcMap.BinNumberAddress });
                    var readResult = SiemensFunctions.ReadFromPLC(CpuType.S71500, PLCIP, 0, 1, readRequest);
                    // A null value falls back to "Bin" plus the index, for example "Bin2".
                    // FirstOrDefault on an empty dictionary yields a pair with a null Value, which
                    // takes the same fallback.
                    bin.BinNumber = readResult.FirstOrDefault().Value?.TrimEnd('\0') ?? $"Bin{index}";
                    readRequest.Clear();

					// roof
					readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DWord, address = plcMap.ROOFAddress });
					readResult = SiemensFunctions.ReadFromPLC(CpuType.S71500, PLCIP, 0, 1, readRequest);
					int roof = SharedFunctions.SafeParseInt(readResult.FirstOrDefault().Value, 0);
					bin.ROOF = roof;
					readRequest.Clear();

					// A ROOF of 0 is rejected by throwing. The catch then turns the call into an
					// Error entry, which stacker deactivation reports as plcReportedError.
					if (roof == 0)
					{
						throw new Exception($"Roof value read from PLC {PLCIP} in bin {binNumber} is not valid - it is either 0 or some other invalid number");
					}

					ProductAddressInput[] products = new[] { plcMap.Product1, plcMap.Product2, plcMap.Product3, plcMap.Product4, plcMap.Product5, plcMap.Product6 };
                    foreach (var product in products)
                    {
                        readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = product.IdentAddress });
                    }

                    // All six idents are read in one request. The result is keyed by address, and
                    // that key is used below to match each value back to its slot.
                    readResult = SiemensFunctions.ReadFromPLC(CpuType.S71500, PLCIP, 0, 1, readRequest);
                    readRequest.Clear();

                    if (readResult == null || !readResult.Any())
                    {
                        throw new Exception($"Read result for bin index {index} resulted in no values read - something went wrong!");
                    }

                    foreach (var readResult_product in readResult)
                    {
                        var identValue = readResult_product.Value?.Trim('\0');

                        // A slot whose ident is empty after trimming NUL is skipped, so Products
                        // holds only filled slots and can be shorter than six.
                        if (!string.IsNullOrEmpty(identValue))
                        {
                            var originalProduct = products.FirstOrDefault(p => p.IdentAddress == readResult_product.Key);
                            var amountInitialAdderss = originalProduct?.AmountInitialAddress;
                            var amountRemaingAdderss = originalProduct?.AmountRemaingAddress;
                            var meAdderss = originalProduct?.MEAddress;
                            
                            
                            if (!string.IsNullOrEmpty(amountInitialAdderss) && !string.IsNullOrEmpty(amountRemaingAdderss))
                            {
                                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DWord, address = amountInitialAdderss });
                                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DWord, address = amountRemaingAdderss });
                                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DWord, address = meAdderss });
                                
                                // The three values come from one request. A key missing from the
                                // result makes the indexer throw KeyNotFoundException, which is
                                // caught below as an Error entry. Values that do not parse become
                                // -1.
                                var productReadResult = SiemensFunctions.ReadFromPLC(CpuType.S71500, PLCIP, 0, 1, readRequest);
                                int amountInitialValueParsed = int.TryParse(productReadResult[amountInitialAdderss], out int amountInitialValue) ? amountInitialValue : -1;
                                int amountRemaingValueParsed = int.TryParse(productReadResult[amountRemaingAdderss], out int amountRemaingValue) ? amountRemaingValue : -1;
                                int meValue = int.TryParse(productReadResult[meAdderss], out meValue) ? meValue : -1;
                                readRequest.Clear();
                                bin.Products.Add(new ProductInput
                                {
                                    Ident = identValue,
                                    AmountInitial = amountInitialValueParsed,
                                    AmountRemaing = amountRemaingValueParsed,
                                    ME = meValue.ToString() 
                                });
                            }
                        }
                    }

                    results.Add(bin);
                }
                return results;
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                // On failure the caller gets a single entry with Error set and an empty Products
                // list, which the caller checks before it confirms the bin.
                return new List<BinContentInput>
                {
                    new BinContentInput
                    {
                        Error = ex.Message + $"\r\nStackTrace:{ex.StackTrace}"
                    }
                };
            }
        }

        /// <summary>
        /// Output-side reader: it reads the bin-number string, then the six idents together, then
        /// one amount per non-empty ident. No ROOF is read or checked. Errors are returned as a
        /// single Error entry, in the same way as on the input side.
        /// </summary>
        private static List<BinContentOutput> GetBinProductsFromTargetPLC_Output(string PLCIP, int? binNumber = null)
        {
            var results = new List<BinContentOutput>();
            try
            {
                var binsToProcess = binNumber == null ? PLCBinToAddressMapOutput.Bins.Select((b, i) => (i, b)).ToList() : new List<(int, PLCBinProductSetOutput)> { ((int)binNumber, PLCBinToAddressMapOutput.Bins[(int)binNumber]) };

                foreach (var (index, plcMap) in binsToProcess)
                {
                    var bin = new BinContentOutput();

                    // bin number
                    var readRequest = new LinkedList<SiemensReadRequestStructure>();
                    readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = plcMap.BinNumberAddress });
                    var readResult = SiemensFunctions.ReadFromPLC(CpuType.S71500, PLCIP, 0, 1, readRequest);
                    bin.BinNumber = readResult.FirstOrDefault().Value?.TrimEnd('\0') ?? $"Bin{index}";
                    readRequest.Clear();

					ProductAddressOutput[] products = new[] { plcMap.Product1, plcMap.Product2, plcMap.Product3, plcMap.Product4, plcMap.Product5, plcMap.Product6 };
                    foreach (var product in products)
                    {
                        readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.String, address = product.IdentAddress });
                    }

                    readResult = SiemensFunctions.ReadFromPLC(CpuType.S71500, PLCIP, 0, 1, readRequest);
                    readRequest.Clear();

                    if (readResult == null || !readResult.Any())
                    {
                        throw new Exception($"Read result for bin index {index} resulted in no values read - something went wrong!");
                    }

                    foreach (var readResult_product in readResult)
                    {
                        var identValue = readResult_product.Value?.Trim('\0');
                        if (!string.IsNullOrEmpty(identValue))
                        {
                            var originalProduct = products.FirstOrDefault(p => p.IdentAddress == readResult_product.Key);
                            var amountAdderss = originalProduct?.AmountAddress;
                            
                            if (!string.IsNullOrEmpty(amountAdderss))
                            {
                                readRequest.AddLast(new SiemensReadRequestStructure { varType = VarType.DWord, address = amountAdderss });
                                var productReadResult = SiemensFunctions.ReadFromPLC(CpuType.S71500, PLCIP, 0, 1, readRequest);
                                // Takes the first value of the single-address read. An empty
                                // result gives a null Value, which fails to parse and becomes -1.
                                int amountValueParsed = int.TryParse(productReadResult.FirstOrDefault().Value, out int amountValue) ? amountValue : -1;
                                readRequest.Clear();
                                bin.Products.Add(new ProductOutput
                                {
                                    Ident = identValue,
                                    Amount = amountValueParsed
                                });
                            }
                        }
                    }

                    results.Add(bin);
                }
                return results;
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}" + " ( GetBinProductsFromTargetPLC_Output )", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                
                return new List<BinContentOutput>
                {
                    new BinContentOutput
                    {
                        Error = ex.Message + $"\r\nStackTrace:{ex.StackTrace}"
                    }
                };
            }
        }

        /// <summary>
        /// Looks up devices by workplace barcode. If none match, it treats the argument as a bin
        /// barcode and returns the devices of every work place that owns a bin with that barcode.
        /// An empty list means neither lookup matched. The connection string from CommonVariables
        /// replaces the context's own before any query runs.
        /// </summary>
        private static List<work_place_devices> GetDevicesForWorkplace(string workplaceBarcode)
        {
            using (var _dbContext = new TrackIS_Entities())
            {
                _dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                var devices = _dbContext.work_place.Include(wp => wp.work_place_devices).Where(wp => wp.barcode == workplaceBarcode).SelectMany(wp => wp.work_place_devices).ToList();

                if (devices == null || !devices.Any())
                {
                    var devicesForBins = _dbContext.work_place.Where(wp => _dbContext.work_place_bin.Any(b => b.id_work_place == wp.id && b.barcode == workplaceBarcode))
                        .Include(wp => wp.work_place_devices).Include(wp => wp.work_place_bin)
                        .SelectMany(wp => wp.work_place_devices).AsNoTracking().ToList();
                    return devicesForBins;
                } else
                {
                    return devices;
                }
            }
        }

        /// <summary>
        /// Returns the devices of the work place linked to each bin with this barcode. Several bins
        /// with the same barcode combine their devices, and PressOutputHandheld then takes the
        /// first device of each type.
        /// </summary>
        private static List<work_place_devices> GetDevicesForBin(string binBarcode)
        {
            using (var _dbContext = new TrackIS_Entities())
            {
                _dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                var devicesForBins = _dbContext.work_place_bin.Where(bin => bin.barcode == binBarcode).SelectMany(bin => bin.work_place.work_place_devices).ToList();
                return devicesForBins;
            }
        }

        /// <summary>
        /// Sets MOXA digital outputs from a comma-separated port list and matching values, and
        /// waits for the write to finish. It never throws. It returns "" on success, the
        /// missing-parameter message when an argument is null, or "Failed to set MOXA output" after
        /// logging any other error. Every caller in this class ignores the returned text.
        /// </summary>
        public static string SetMOXAOutput(string moxaIP, string ports, string values)
        {
            try{
            	// Only null is tested here. The empty strings that callers pass for a missing MOXA
            	// device go on to ConvertToDictionary, and its handling of them decides the
            	// outcome.
            	if (moxaIP != null && ports != null && values != null)
               	{
					Dictionary<int, int> portValueDict = null;

					try
					{
						// Builds the port-to-value map from the two strings. Any exception is
						// rethrown with a format prefix and logged by the outer catch.
						portValueDict = MOXACommunication.ConvertToDictionary(ports, values);
					}
					catch (Exception ex)
					{
						// Invalid ports or values
						throw new Exception("Invalid ports or values format: " + ex.Message);
					}

					try
					{
						if(portValueDict != null){
							// The outputs are set before this returns, so the lights set one after
							// the other keep their order.
							MOXACommunication.SetMultipleDOStatusAsync(moxaIP, portValueDict).GetAwaiter().GetResult();
                        }
					}
					catch (Exception ex)
					{
						// Setting Multiple DO Status
						throw new Exception("Error setting multiple DO status: " + ex.Message);
					}
            	}
				else
				{
					string msg = $"One or more MOXA parameters is missing (Provided parameters: {(string.IsNullOrEmpty(moxaIP) ? " moxaIP is empty" : " moxaIP:" + moxaIP)} {(string.IsNullOrEmpty(ports) ? " ports are empty" : " ports:" + ports)} {(string.IsNullOrEmpty(values) ? " values are empty" : " values: " + values)})";
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), msg, CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
					return msg;
				}
                return "";
            } catch (Exception e)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR Failed to set MOXA output: " + e.Message+ " STACK TRACE:" + e.StackTrace, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error); 
                return "Failed to set MOXA output";
            }

        }
		
        /// <summary>
        /// Writes the error flag bit and the HMIError code, as an Int, in one batch to the output
        /// error addresses. The write runs on a background task that is not awaited, so the method
        /// returns at once and a failed write is only logged from inside that task. The catch here
        /// covers only building and starting it.
        /// </summary>
        private static void ReportErrorToTargetPLC_Output(string PLCIP, HMIError error)
        {
            
			try
			{
				
				var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
				writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = errorAddressOutput, value = $"true" });
				writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Int, address = errorIdOutput, value = $"{(int)error}" });
				// this is special case where we need to fire and forget this to avoid deadlock (SQL read on adapter is already occurring when we enter this method)

				Task.Run(() =>
				{
					string writtenResultustring = SiemensFunctions.WriteToPLC(CpuType.S71500, PLCIP, 0, 1, writeRequest);
					if (!string.IsNullOrEmpty(writtenResultustring))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Error in reportin to Output PLC with IP {PLCIP}. Error to report: {error} ({(int)error}). Result: {writtenResultustring} ", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
					}
				});
			}
			catch (Exception ex)
			{
				SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"GENERAL Error reporting to Output PLC with IP {PLCIP}. Error: {ex.Message} STACK TRACE: {ex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);

			}
		}

		/// <summary>
		/// Input-side version of ReportErrorToTargetPLC_Output, writing to the DB991 error
		/// addresses. Every failing input path calls it, including the general catches with
		/// generalErrorOnIntput.
		/// </summary>
		private static void ReportErrorToTargetPLC_Input(string PLCIP, HMIError error)
		{
			try
			{
				var writeRequest = new LinkedList<SiemensWriteRequestStructure>();
				writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Bit, address = errorAddressInput, value = $"true" });
				writeRequest.AddLast(new SiemensWriteRequestStructure { varType = VarType.Int, address = errorIdInput, value = $"{(int)error}" });

				// this is special case where we need to fire and forget this to avoid deadlock (SQL read on adapter is already occurring when we enter this method)
				Task.Run(() => {
					string writtenResult = SiemensFunctions.WriteToPLC(CpuType.S71500, PLCIP, 0, 1, writeRequest);
					if (!string.IsNullOrEmpty(writtenResult))
					{
						SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Error in reportin to Input PLC with IP {PLCIP}. Error to report: {error} ({(int)error}). Result: {writtenResult} ", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
					}
                });
			}
			catch (Exception ex)
			{
				SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"GENERAL Error reporting to Input PLC with IP {PLCIP}. Error: {ex.Message} STACK TRACE: {ex.StackTrace}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);

			}
		}
        #endregion

        #region general

        /// <summary>
        /// Passes hoursBack, the shared connection string and the production flag to the SQL
        /// helper's failed-request history, and returns that list unchanged.
        /// </summary>
        public static LinkedList<SAPBookingRequest> getFailedSAPRequests(int hoursBack)
        {
            string connectionStringBack = CommonVariables.Instance.ConnectionString;

            return PralnicaInPreseSQLFunctions.getFailedSAPRequestHistory(connectionStringBack, CommonVariables.Instance.RunInProduction, hoursBack);
        }
        #endregion

    }
}
