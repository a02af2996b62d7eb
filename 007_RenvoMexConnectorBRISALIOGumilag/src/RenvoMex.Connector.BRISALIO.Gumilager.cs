/*
 * Links a scan station to SAP and a Siemens S7-1500 PLC. ProcessGumilager checks the scanned roof
 * value and asks SAP for its data. It then writes the roof and first material into one of four bin
 * blocks in DB991 and polls that bin's move-command bit for up to five seconds. After that it runs
 * the SAP move and sets the bin's response bit. Any failure writes an HMIError code into DB991
 * through ReportErrorToTargetPLC_Input and returns false. The static address maps fix where each
 * bin lives in DB991 (read and written here) and DB995 (mirrored layout).
 */
using System.Collections.Concurrent;
using System.Data;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using S7.Net;
using System.Net.NetworkInformation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TrackIS.Connector.Jalrofen.BRISALIO;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Domain.Siemens;
using Serilog.Events;

namespace TrackIS.Connector.BRISALIO.Gumilager
{
    /// <summary>
    /// Every nested type is either a fixed table of S7 address strings or a helper for the
    /// workflow. No instance state is kept, so each call depends only on its arguments and on the
    /// shared CommonVariables settings.
    /// </summary>
    public class GumilagerBrezice
    {
        // OUTPUT
        public static string errorAddressOutput = "DB995.DBX0.2";
        /// <summary>
        /// Forms a pair with errorAddressOutput at the same offsets in DB995 that the DB991 pair
        /// uses. The reporting method in this class writes only the DB991 pair.
        /// </summary>
        public static string errorIdOutput = "DB995.DBW2";

        /// <summary>
        /// Bit 2 of byte 0 in DB991. Each failure report sets it to true together with the code
        /// word at errorIdInput. Both fields are public and mutable, so reassigning either one
        /// moves where every later report lands.
        /// </summary>
        public static string errorAddressInput = "DB991.DBX0.2";
        /// <summary>
        /// The word at byte 2 of DB991 receives the numeric HMIError value. For example, a
        /// move-command timeout writes 4 here.
        /// </summary>
        public static string errorIdInput = "DB991.DBW2";

        /// <summary>
        /// Addresses of one product slot. IdentAddress is a byte address (DBB) at the slot start.
        /// The three DBD double words sit 20, 24 and 28 bytes after it.
        /// </summary>
        public class ProductAddressInput
        {
            public string IdentAddress { get; set; } = "";
            public string AmountRemaingAddress { get; set; } = "";
            public string AmountInitialAddress { get; set; } = "";
            public string MEAddress { get; set; } = "";
        }

        /// <summary>
        /// Everything the workflow needs for one bin in DB991: the bin number byte, five handshake
        /// bits in one control byte, the roof double word and six product slots.
        /// </summary>
        public class PLCBinProductSetInput
        {
            public string BinNumberAddress { get; set; } = "";
            public string BinStartAddress { get; set; } = "";
            /// <summary>
            /// Set to true twice: once as part of the product detail write, and again after a
            /// successful SAP move.
            /// </summary>
            public string BinResponseAddress { get; set; } = "";
            /// <summary>
            /// ProcessGumilager polls this bit and treats the value "True" as the PLC's
            /// confirmation that the move command arrived.
            /// </summary>
            public string MoveMaterialCommandAddresss { get; set; } = "";
            public string PaleteInactiveAddress { get; set; } = "";
            public string PLCDataAcceptableAddress { get; set; } = "";
            /// <summary>
            /// A double word that receives the scanned roof value before the move command is
            /// awaited.
            /// </summary>
            public string ROOFAddress { get; set; } = "";
            public ProductAddressInput Product1 { get; set; } = new();
            public ProductAddressInput Product2 { get; set; } = new();
            public ProductAddressInput Product3 { get; set; } = new();
            public ProductAddressInput Product4 { get; set; } = new();
            public ProductAddressInput Product5 { get; set; } = new();
            public ProductAddressInput Product6 { get; set; } = new();
        }

        /// <summary>
        /// The list position is the binIndex passed to ProcessGumilager, so only indexes 0 to 3
        /// have an entry. Bin n starts at byte 100 + 400·n. Its control bits are at start+22, its
        /// roof at start+28, and product slot p (1 to 6) at start+100 + 50·(p−1). For example, bin
        /// 2, product 3: 900 + 100 + 100 = byte 1100 for the ident, with amounts and ME at 1120,
        /// 1124 and 1128.
        /// </summary>
        public static class PLCBinToAddressMapInput
        {
            public static readonly List<PLCBinProductSetInput> Bins = new()
            {
                new()
                {
                    // The first bin has its start at byte 100. The control bits .0 to .4 of byte
                    // 122 are, in order: start, response, move command, pallet inactive, data
                    // acceptable.
                    BinNumberAddress = "DB991.DBB100",
                    BinStartAddress = "DB991.DBX122.0",
                    BinResponseAddress = "DB991.DBX122.1",
                    MoveMaterialCommandAddresss = "DB991.DBX122.2",
                    PaleteInactiveAddress = "DB991.DBX122.3",
                    PLCDataAcceptableAddress = "DB991.DBX122.4",
                    ROOFAddress = "DB991.DBD128",
                    Product1 = new()
                    {
                        IdentAddress = "DB991.DBB200",
                        AmountRemaingAddress = "DB991.DBD220",
                        AmountInitialAddress = "DB991.DBD224",
                        MEAddress = "DB991.DBD228"
                    },
                    Product2 = new()
                    {
                        IdentAddress = "DB991.DBB250",
                        AmountRemaingAddress = "DB991.DBD270",
                        AmountInitialAddress = "DB991.DBD274",
                        MEAddress = "DB991.DBD278"
                    },
                    Product3 = new()
                    {
                        IdentAddress = "DB991.DBB300",
                        AmountRemaingAddress = "DB991.DBD320",
                        AmountInitialAddress = "DB991.DBD324",
                        MEAddress = "DB991.DBD328"
                    },
                    Product4 = new()
                    {
                        IdentAddress = "DB991.DBB350",
                        AmountRemaingAddress = "DB991.DBD370",
                        AmountInitialAddress = "DB991.DBD374",
                        MEAddress = "DB991.DBD378"
                    },
                    Product5 = new()
                    {
                        IdentAddress = "DB991.DBB400",
                        AmountRemaingAddress = "DB991.DBD420",
                        AmountInitialAddress = "DB991.DBD424",
                        MEAddress = "DB991.DBD428"
                    },
                    Product6 = new()
                    {
                        IdentAddress = "DB991.DBB450",
                        AmountRemaingAddress = "DB991.DBD470",
                        AmountInitialAddress = "DB991.DBD474",
                        MEAddress = "DB991.DBD478"
                    }
                },
                new()
                {
                    BinNumberAddress = "DB991.DBB500",
                    BinStartAddress = "DB991.DBX522.0",
                    BinResponseAddress = "DB991.DBX522.1",
                    MoveMaterialCommandAddresss = "DB991.DBX522.2",
                    PaleteInactiveAddress = "DB991.DBX522.3",
                    PLCDataAcceptableAddress = "DB991.DBX522.4",
                    ROOFAddress = "DB991.DBD528",
                    Product1 = new()
                    {
                        IdentAddress = "DB991.DBB600",
                        AmountRemaingAddress = "DB991.DBD620",
                        AmountInitialAddress = "DB991.DBD624",
                        MEAddress = "DB991.DBD628"
                    },
                    Product2 = new()
                    {
                        IdentAddress = "DB991.DBB650",
                        AmountRemaingAddress = "DB991.DBD670",
                        AmountInitialAddress = "DB991.DBD674",
                        MEAddress = "DB991.DBD678"
                    },
                    Product3 = new()
                    {
                        IdentAddress = "DB991.DBB700",
                        AmountRemaingAddress = "DB991.DBD720",
                        AmountInitialAddress = "DB991.DBD724",
                        MEAddress = "DB991.DBD728"
                    },
                    Product4 = new()
                    {
                        IdentAddress = "DB991.DBB750",
                        AmountRemaingAddress = "DB991.DBD770",
                        AmountInitialAddress = "DB991.DBD774",
                        MEAddress = "DB991.DBD778"
                    },
                    Product5 = new()
                    {
                        IdentAddress = "DB991.DBB800",
                        AmountRemaingAddress = "DB991.DBD820",
                        AmountInitialAddress = "DB991.DBD824",
                        MEAddress = "DB991.DBD828"
                    },
                    Product6 = new()
                    {
                        IdentAddress = "DB991.DBB850",
                        AmountRemaingAddress = "DB991.DBD870",
                        AmountInitialAddress = "DB991.DBD874",
                        MEAddress = "DB991.DBD878"
                    }
                },
                new()
                {
                    BinNumberAddress = "DB991.DBB900",
                    BinStartAddress = "DB991.DBX922.0",
                    BinResponseAddress = "DB991.DBX922.1",
                    MoveMaterialCommandAddresss = "DB991.DBX922.2",
                    PaleteInactiveAddress = "DB991.DBX922.3",
                    PLCDataAcceptableAddress = "DB991.DBX922.4",
                    ROOFAddress = "DB991.DBD928",
                    Product1 = new()
                    {
                        IdentAddress = "DB991.DBB1000",
                        AmountRemaingAddress = "DB991.DBD1020",
                        AmountInitialAddress = "DB991.DBD1024",
                        MEAddress = "DB991.DBD1028"
                    },
                    Product2 = new()
                    {
                        IdentAddress = "DB991.DBB1050",
                        AmountRemaingAddress = "DB991.DBD1070",
                        AmountInitialAddress = "DB991.DBD1074",
                        MEAddress = "DB991.DBD1078"
                    },
                    Product3 = new()
                    {
                        IdentAddress = "DB991.DBB1100",
                        AmountRemaingAddress = "DB991.DBD1120",
                        AmountInitialAddress = "DB991.DBD1124",
                        MEAddress = "DB991.DBD1128"
                    },
                    Product4 = new()
                    {
                        IdentAddress = "DB991.DBB1150",
                        AmountRemaingAddress = "DB991.DBD1170",
                        AmountInitialAddress = "DB991.DBD1174",
                        MEAddress = "DB991.DBD1178"
                    },
                    Product5 = new()
                    {
                        IdentAddress = "DB991.DBB1200",
                        AmountRemaingAddress = "DB991.DBD1220",
                        AmountInitialAddress = "DB991.DBD1224",
                        MEAddress = "DB991.DBD1228"
                    },
                    Product6 = new()
                    {
                        IdentAddress = "DB991.DBB1250",
                        AmountRemaingAddress = "DB991.DBD1270",
                        AmountInitialAddress = "DB991.DBD1274",
                        MEAddress = "DB991.DBD1278"
                    }
                },
                new()
                {
                    BinNumberAddress = "DB991.DBB1300",
                    BinStartAddress = "DB991.DBX1322.0",
                    BinResponseAddress = "DB991.DBX1322.1",
                    MoveMaterialCommandAddresss = "DB991.DBX1322.2",
                    PaleteInactiveAddress = "DB991.DBX1322.3",
                    PLCDataAcceptableAddress = "DB991.DBX1322.4",
                    ROOFAddress = "DB991.DBD1328",
                    Product1 = new()
                    {
                        IdentAddress = "DB991.DBB1400",
                        AmountRemaingAddress = "DB991.DBD1420",
                        AmountInitialAddress = "DB991.DBD1424",
                        MEAddress = "DB991.DBD1428"
                    },
                    Product2 = new()
                    {
                        IdentAddress = "DB991.DBB1450",
                        AmountRemaingAddress = "DB991.DBD1470",
                        AmountInitialAddress = "DB991.DBD1474",
                        MEAddress = "DB991.DBD1478"
                    },
                    Product3 = new()
                    {
                        IdentAddress = "DB991.DBB1500",
                        AmountRemaingAddress = "DB991.DBD1520",
                        AmountInitialAddress = "DB991.DBD1524",
                        MEAddress = "DB991.DBD1528"
                    },
                    Product4 = new()
                    {
                        IdentAddress = "DB991.DBB1550",
                        AmountRemaingAddress = "DB991.DBD1570",
                        AmountInitialAddress = "DB991.DBD1574",
                        MEAddress = "DB991.DBD1578"
                    },
                    Product5 = new()
                    {
                        IdentAddress = "DB991.DBB1600",
                        AmountRemaingAddress = "DB991.DBD1620",
                        AmountInitialAddress = "DB991.DBD1624",
                        MEAddress = "DB991.DBD1628"
                    },
                    Product6 = new()
                    {
                        IdentAddress = "DB991.DBB1650",
                        AmountRemaingAddress = "DB991.DBD1670",
                        AmountInitialAddress = "DB991.DBD1674",
                        MEAddress = "DB991.DBD1678"
                    }
                }
            };
        }

        /// <summary>
        /// Output product slot in DB995. It has no initial-amount field, so it carries only the
        /// ident byte and the double words at +20 and +28.
        /// </summary>
        public class ProductAddressOutput
        {
            public string IdentAddress { get; set; } = "";
            public string AmountAddress { get; set; } = "";
            public string MEAddress { get; set; } = "";
        }

        /// <summary>
        /// Output bin in DB995. It has only the start and response bits, with no move-command,
        /// pallet-inactive or data-acceptable bit.
        /// </summary>
        public class PLCBinProductSetOutput
        {
            public string BinNumberAddress { get; set; } = "";
            public string BinStartAddress { get; set; } = "";
            public string BinResponseAddress { get; set; } = "";
            public string ROOFAddress { get; set; } = "";
            public ProductAddressOutput Product1 { get; set; } = new();
            public ProductAddressOutput Product2 { get; set; } = new();
            public ProductAddressOutput Product3 { get; set; } = new();
            public ProductAddressOutput Product4 { get; set; } = new();
            public ProductAddressOutput Product5 { get; set; } = new();
            public ProductAddressOutput Product6 { get; set; } = new();
        }

        /// <summary>
        /// Same offsets as the DB991 map (bin starts 100, 500, 900, 1300; products every 50 bytes
        /// from start+100), but inside DB995. Index n again selects bin n.
        /// </summary>
        public static class PLCBinToAddressMapOutput
        {
            public static readonly List<PLCBinProductSetOutput> Bins = new()
            {
                new()
                {
                    // As in the input map, the start bit is bit 0 and the response bit is bit 1 of
                    // byte 122.
                    BinNumberAddress = "DB995.DBB100",
                    BinStartAddress = "DB995.DBX122.0",
                    BinResponseAddress = "DB995.DBX122.1",
                    ROOFAddress = "DB995.DBD128",
                    Product1 = new()
                    {
                        IdentAddress = "DB995.DBB200",
                        AmountAddress = "DB995.DBD220",
                        MEAddress = "DB995.DBD228"
                    },
                    Product2 = new()
                    {
                        IdentAddress = "DB995.DBB250",
                        AmountAddress = "DB995.DBD270",
                        MEAddress = "DB995.DBD278"
                    },
                    Product3 = new()
                    {
                        IdentAddress = "DB995.DBB300",
                        AmountAddress = "DB995.DBD320",
                        MEAddress = "DB995.DBD328"
                    },
                    Product4 = new()
                    {
                        IdentAddress = "DB995.DBB350",
                        AmountAddress = "DB995.DBD370",
                        MEAddress = "DB995.DBD378"
                    },
                    Product5 = new()
                    {
                        IdentAddress = "DB995.DBB400",
                        AmountAddress = "DB995.DBD420",
                        MEAddress = "DB995.DBD428"
                    },
                    Product6 = new()
                    {
                        IdentAddress = "DB995.DBB450",
                        AmountAddress = "DB995.DBD470",
                        MEAddress = "DB995.DBD478"
                    }
                },
                new()
                {
                    BinNumberAddress = "DB995.DBB500",
                    BinStartAddress = "DB995.DBX522.0",
                    BinResponseAddress = "DB995.DBX522.1",
                    ROOFAddress = "DB995.DBD528",
                    Product1 = new()
                    {
                        IdentAddress = "DB995.DBB600",
                        AmountAddress = "DB995.DBD620",
                        MEAddress = "DB995.DBD628"
                    },
                    Product2 = new()
                    {
                        IdentAddress = "DB995.DBB650",
                        AmountAddress = "DB995.DBD670",
                        MEAddress = "DB995.DBD678"
                    },
                    Product3 = new()
                    {
                        IdentAddress = "DB995.DBB700",
                        AmountAddress = "DB995.DBD720",
                        MEAddress = "DB995.DBD728"
                    },
                    Product4 = new()
                    {
                        IdentAddress = "DB995.DBB750",
                        AmountAddress = "DB995.DBD770",
                        MEAddress = "DB995.DBD778"
                    },
                    Product5 = new()
                    {
                        IdentAddress = "DB995.DBB800",
                        AmountAddress = "DB995.DBD820",
                        MEAddress = "DB995.DBD828"
                    },
                    Product6 = new()
                    {
                        IdentAddress = "DB995.DBB850",
                        AmountAddress = "DB995.DBD870",
                        MEAddress = "DB995.DBD878"
                    }
                },
                new()
                {
                    BinNumberAddress = "DB995.DBB900",
                    BinStartAddress = "DB995.DBX922.0",
                    BinResponseAddress = "DB995.DBX922.1",
                    ROOFAddress = "DB995.DBD928",
                    Product1 = new()
                    {
                        IdentAddress = "DB995.DBB1000",
                        AmountAddress = "DB995.DBD1020",
                        MEAddress = "DB995.DBD1028"
                    },
                    Product2 = new()
                    {
                        IdentAddress = "DB995.DBB1050",
                        AmountAddress = "DB995.DBD1070",
                        MEAddress = "DB995.DBD1078"
                    },
                    Product3 = new()
                    {
                        IdentAddress = "DB995.DBB1100",
                        AmountAddress = "DB995.DBD1120",
                        MEAddress = "DB995.DBD1128"
                    },
                    Product4 = new()
                    {
                        IdentAddress = "DB995.DBB1150",
                        AmountAddress = "DB995.DBD1170",
                        MEAddress = "DB995.DBD1178"
                    },
                    Product5 = new()
                    {
                        IdentAddress = "DB995.DBB1200",
                        AmountAddress = "DB995.DBD1220",
                        MEAddress = "DB995.DBD1228"
                    },
                    Product6 = new()
                    {
                        IdentAddress = "DB995.DBB1250",
                        AmountAddress = "DB995.DBD1270",
                        MEAddress = "DB995.DBD1278"
                    }
                },
                new()
                {
                    BinNumberAddress = "DB995.DBB1300",
                    BinStartAddress = "DB995.DBX1322.0",
                    BinResponseAddress = "DB995.DBX1322.1",
                    ROOFAddress = "DB995.DBD1328",
                    Product1 = new()
                    {
                        IdentAddress = "DB995.DBB1400",
                        AmountAddress = "DB995.DBD1420",
                        MEAddress = "DB995.DBD1428"
                    },
                    Product2 = new()
                    {
                        IdentAddress = "DB995.DBB1450",
                        AmountAddress = "DB995.DBD1470",
                        MEAddress = "DB995.DBD1478"
                    },
                    Product3 = new()
                    {
                        IdentAddress = "DB995.DBB1500",
                        AmountAddress = "DB995.DBD1520",
                        MEAddress = "DB995.DBD1528"
                    },
                    Product4 = new()
                    {
                        IdentAddress = "DB995.DBB1550",
                        AmountAddress = "DB995.DBD1570",
                        MEAddress = "DB995.DBD1578"
                    },
                    Product5 = new()
                    {
                        IdentAddress = "DB995.DBB1600",
                        AmountAddress = "DB995.DBD1620",
                        MEAddress = "DB995.DBD1628"
                    },
                    Product6 = new()
                    {
                        IdentAddress = "DB995.DBB1650",
                        AmountAddress = "DB995.DBD1670",
                        MEAddress = "DB995.DBD1678"
                    }
                }
            };
        }

        /// <summary>
        /// Each value is written as an Int to errorIdInput. Changing a number changes what the PLC
        /// receives for that failure, so the values must stay in step with the PLC side.
        /// </summary>
        public enum HMIError
        {
            GetHUMGeneralError = 1,
            GetHUMOnly1MEError = 2,
            InvalidMoveToLocError = 3,
            PLCMoveCommandTimeout = 4,
            SAPMoveProcessError = 5,
            NoReadError = 6,
            GeneralError = 7
        }

        /// <summary>
        /// Returns true only when the PLC confirmed the move command, SAP accepted the move and the
        /// response bit write succeeded. Every return of false is preceded by an error report to
        /// DB991. binIndex must be 0 to 3; any other value makes the product write throw, which
        /// ends in GeneralError. moveToLoc is passed to SAP and used in log text only.
        /// </summary>
        public static async Task<bool> ProcessGumilager(string roof, string process, string moveToLoc, string PLCIP, int binIndex)
        {
            try
            {
                // A null roof does not throw here: string.Equals returns false for null, and
                // IsNullOrEmpty then catches it. The "NOREAD" match ignores case, so "noread" is
                // rejected too.
                if (string.Equals(roof, "NOREAD", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(roof))
                {
                    ReportErrorToTargetPLC_Input(PLCIP, HMIError.NoReadError);
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Roof value is NOREAD - no valid scan received (ProcessGumilager)", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                    return false;
                }

                // The credentials come from the shared settings on every call. A new SAP client is
                // built per scan, with the production flag deciding how it runs.
                UserAndPass sapCredentials = new UserAndPass
                {
                    username = CommonVariables.Instance.SAPSettings.sapUsername,
                    password = CommonVariables.Instance.SAPSettings.sapPassword
                };

                SAPCommunication sapCommunication = new SAPCommunication(sapCredentials.username, sapCredentials.password, CommonVariables.Instance.RunInProduction);
                var DBConnectionString = CommonVariables.Instance.ConnectionString;
                var runInProduction = CommonVariables.Instance.RunInProduction;
                // E_RESULT_NUM 0 means success. 1 and every other non-zero value lead to different
                // error codes below.
                ZTPV_KTL_1280 result = await sapCommunication.GetRoofInfo(roof);

                // SAP code 1 is reported to the PLC as error 2, GetHUMOnly1MEError, and nothing is
                // written to the bin.
                if (result.E_RESULT_NUM == 1)
                {
                    // If the log call or the report throws, the catch logs the exception and sends
                    // the same error report again, so the PLC still gets code 2.
                    try
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{"Only 1 ME may be found"} STACK TRACE:{""} (ProcessGumilager SAP Roof in invalid state - Status to PLC Write)", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);

                        ReportErrorToTargetPLC_Input(PLCIP, HMIError.GetHUMOnly1MEError);
                        return false;
                    }
                    catch (Exception exSAPInvalid)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{exSAPInvalid.Message} STACK TRACE:{exSAPInvalid.StackTrace} (ProcessGumilager SAP Roof in invalid state - FAILED to report Status to PLC 'Only 1 ME may be found')", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                        ReportErrorToTargetPLC_Input(PLCIP, HMIError.GetHUMOnly1MEError);
                        return false;
                    }
                }
                else if (result.E_RESULT_NUM != 0)
                {
                    ReportErrorToTargetPLC_Input(PLCIP, HMIError.GetHUMGeneralError);
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{result.E_RESULT_STR} STACK TRACE:{""} (ProcessGumilager SAP Roof general ERROR -> Status to PLC Write)", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);

                    return false;
                }

                // Step 1: Write sorted product details to PLC bin address BEFORE triggering move command
                WriteBinProductDetailsToTargetPLC_Gumilager(PLCIP, roof, result, binIndex);

                // Step 2: Wait for PLC to confirm move command has been received (max 5 seconds)
                PLCBinProductSetInput binToWait = PLCBinToAddressMapInput.Bins.ElementAtOrDefault(binIndex);
                // Waiting starts only after the bin details were written. Since that write throws
                // for an index with no map entry, binToWait is never null when the loop reads its
                // address.
                bool plcConfirmed = false;
                // UTC avoids clock-change jumps. With 500 ms pauses the loop makes about ten
                // reads, and each read's own duration shortens the count. A read that starts just
                // before the deadline still counts.
                DateTime deadline = DateTime.UtcNow.AddSeconds(5);

                while (DateTime.UtcNow < deadline)
                {
                    // A fresh single-item request is built on each pass. The result is looked up
                    // by the same address string that was requested.
                    var readRequest = new LinkedList<SiemensReadRequestStructure>();
                    readRequest.AddLast(new SiemensReadRequestStructure
                    {
                        varType = VarType.Bit,
                        address = binToWait.MoveMaterialCommandAddresss
                    });

                    // The returned dictionary maps each requested address to its value as text. A
                    // missing key or any value other than "True" just leads to another poll.
                    var readResult = SiemensFunctions.ReadFromPLC(CpuType.S71500, PLCIP, 0, 1, readRequest);

                    if (readResult.TryGetValue(binToWait.MoveMaterialCommandAddresss, out string bitValue) &&
                        string.Equals(bitValue, "True", StringComparison.OrdinalIgnoreCase))
                    {
                        plcConfirmed = true;
                        break;
                    }

                    await Task.Delay(500);
                }

                // After five seconds without confirmation the SAP move is never started. The PLC
                // gets error 4 and the bin data written in step 1 stays as it is.
                if (!plcConfirmed)
                {
                    ReportErrorToTargetPLC_Input(PLCIP, HMIError.PLCMoveCommandTimeout);
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"PLC did not confirm move command for moveToLoc '{moveToLoc}' within 5 seconds (ProcessGumilager)", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                    return false;
                }

                // Step 3: Run SAP move process
                var sapMoveResponse = await sapCommunication.RunSAPMoveProcess(roof, process, moveToLoc);

                // Only code 0 counts as success. SAP's text is logged in both branches.
                if (sapMoveResponse.E_RESULT_NUM == 0)
                {
                    // Write BinResponseAddress = true to confirm bin data is ready
                    var writeConfirm = new LinkedList<SiemensWriteRequestStructure>();
                    // Setting the response bit again marks that SAP finished the move for this
                    // bin.
                    writeConfirm.AddLast(new SiemensWriteRequestStructure
                    {
                        varType = VarType.Bit,
                        address = binToWait.BinResponseAddress,
                        value = "true"
                    });
                    // An empty or null result means the write succeeded. A failed write throws
                    // into the outer catch, so the method reports GeneralError and returns false
                    // after SAP has already carried out the move.
                    string confirmResult = SiemensFunctions.WriteToPLC(CpuType.S71500, PLCIP, 0, 1, writeConfirm);
                    if (!string.IsNullOrEmpty(confirmResult)) throw new Exception(confirmResult);

                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"SAP move process OK for roof '{roof}', moveToLoc '{moveToLoc}': {sapMoveResponse.E_RESULT_STR} NUM: {result.E_RESULT_NUM} (ProcessGumilager)", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);
                    return true;
                }
                else
                {
                    // A non-zero move code is reported as SAPMoveProcessError (5) with SAP's
                    // number and text logged.
                    ReportErrorToTargetPLC_Input(PLCIP, HMIError.SAPMoveProcessError);
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"SAP move process failed for roof '{roof}', moveToLoc '{moveToLoc}': {sapMoveResponse.E_RESULT_STR} NUM: {sapMoveResponse.E_RESULT_NUM} (ProcessGumilager)", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Catches SAP call exceptions, PLC read or write exceptions and the thrown write
                // results. Each is reported as GeneralError (7).
                ReportErrorToTargetPLC_Input(PLCIP, HMIError.GeneralError);
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{$"Exception in  ProcessGumilager (Roof: {roof}): {ex.Message}"} STACK TRACE:{ex.StackTrace} (ProcessGumilager)", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Sets the error bit and writes the numeric error code in one batch to DB991. The write
        /// runs in the background, so callers return false without waiting for it.
        /// </summary>
        private static void ReportErrorToTargetPLC_Input(string PLCIP, HMIError error)
        {
            try
            {
                var siemensWriteRequeststructure = new LinkedList<SiemensWriteRequestStructure>();

                siemensWriteRequeststructure.AddLast(new SiemensWriteRequestStructure()
                {
                    varType = VarType.Bit,
                    address = errorAddressInput,
                    value = "true"
                });

                siemensWriteRequeststructure.AddLast(new SiemensWriteRequestStructure()
                {
                    varType = VarType.Int,
                    address = errorIdInput,
                    value = ((int)error).ToString()
                });
                // Fire-and-forget: the task is not awaited, so two quick reports can reach the PLC
                // in either order. Exceptions thrown inside the task are not seen by the catch
                // below.
                Task.Run(() =>
                {

                    // A non-empty result string is the helper's error text. It is only logged, and
                    // the caller learns nothing of it.
                    var writeQResult = SiemensFunctions.WriteToPLC(CpuType.S71500, PLCIP, 0, 1, siemensWriteRequeststructure);
                    if (!string.IsNullOrEmpty(writeQResult))
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Error in reportin to Input PLC with IP {PLCIP}. Error to report: {error} ({(int)error}). Result: {writeQResult} ", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                    }
                });
            }
            catch (Exception ex)
            {
                // Covers only building the request and scheduling the task, not the PLC write
                // itself.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"GENERAL Error reporting to Input PLC with IP {PLCIP}. Error: {ex.Message} STACK TRACE: {ex.StackTrace}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }
        }

        /// <summary>
        /// Writes three values for one bin in a single batch: the roof double word, Product1's
        /// ident from SAP's MATNR and the bin response bit. Product slots 2 to 6, the amounts and
        /// the ME addresses are not written here.
        /// </summary>
        private static void WriteBinProductDetailsToTargetPLC_Gumilager(string PLCIP, string roof, ZTPV_KTL_1280 result, int binIndex)
        {
            // First step - add main array - PLC Bins
            PLCBinProductSetInput balDataSet = PLCBinToAddressMapInput.Bins.ElementAtOrDefault(binIndex);

            // ElementAtOrDefault yields null for a negative index or one of 4 or more, which leads
            // to the throw below instead of an index exception.
            if (balDataSet != null)
            {
                var writeRequest = new LinkedList<SiemensWriteRequestStructure>();

                // The roof text is passed unchanged as the value of a DWord write.
                writeRequest.AddLast(new SiemensWriteRequestStructure()
                {
                    varType = VarType.DWord,
                    address = balDataSet.ROOFAddress,
                    value = roof //ROOF
                });

                // MATNR is turned into text and written as a string starting at Product1's ident
                // byte.
                writeRequest.AddLast(new SiemensWriteRequestStructure()
                {
                    varType = VarType.String,
                    address = balDataSet.Product1.IdentAddress,
                    value = result.MATNR.ToString()
                });

                // This bit is part of the same batch, so it is set together with the roof and
                // ident values, before the move command is polled.
                writeRequest.AddLast(new SiemensWriteRequestStructure()
                {
                    varType = VarType.Bit,
                    address = balDataSet.BinResponseAddress,
                    value = "true"
                });

                // A non-empty result from the batch write is turned into an exception.
                // ProcessGumilager's outer catch then reports it as GeneralError.
                var writeResult = SiemensFunctions.WriteToPLC(CpuType.S71500, PLCIP, 0, 1, writeRequest);
                // If there is an error writing to PLC
                if (!string.IsNullOrEmpty(writeResult))
                {
                    throw new Exception(writeResult);
                }
            }
            else
            {
                // For example, binIndex 4 or −1 ends here, and the caller reports GeneralError
                // without touching any bin addresses.
                throw new Exception($"No PLC bin address map found for bin index '{binIndex}' (WriteBinProductDetailsToTargetPLC_Gumilager)");
            }
        }
    }

    internal class GumilagerSQLFunctions
    {
    }
}
