/*
 * Wraps two remote SAP operations behind async methods: looking up the record for a roof
 * identifier (sent as I_HUMNUMBEREX) and running a move process on it. A flag set at construction
 * picks either the production (sapp) or the test (sapq) client types for every call. Each public
 * method builds a fresh client with the stored credentials and a cookie, then runs the blocking
 * remote call inside Task.Run. Exceptions raised in that work are logged and returned as result
 * objects. The lookup sends its response through two private parsers per environment: the outer
 * one checks for an "OK" result, and the inner one copies weights, numbers and the ZTPV_KTL_1280
 * class characteristics into a ZTPV_KTL_1280 object. The move method can chain a second process
 * call when the first returns result 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Serilog.Events;
using TrackIS.Connector.Jalrofen.BRISALIO.si.brisalio;
using TrackIS.Connector.Jalrofen.BRISALIO.si.brisalio.sapp.GETHUM;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.SAP;
using sapp = TrackIS.Connector.Jalrofen.BRISALIO.si.brisalio.sapp;
using sapq = TrackIS.Connector.Jalrofen.BRISALIO.si.brisalio.sapq;


namespace TrackIS.Connector.Jalrofen.BRISALIO
{
    /// <summary>
    /// No client is kept between calls, only credentials and the environment flag. Each call
    /// therefore gets its own client and cookie container.
    /// </summary>
    public class SAPCommunication
    {
        /// <summary>
        /// Passed as a new NetworkCredential to every client; these fields are only assigned in the
        /// constructor.
        /// </summary>
        string username, password;
        /// <summary>
        /// True selects the sapp client types and the production parsers, false the sapq types and
        /// the test parsers. Both branches send the same request values.
        /// </summary>
        bool runInProduction;


        public SAPCommunication(string username, string password, bool runInProduction)
        {
            this.username = username;
            this.password = password;
            this.runInProduction = runInProduction;
        }


        /// <summary>
        /// Sends roof as I_HUMNUMBEREX with every other input empty or 0, and returns the parsed
        /// record. On a non-"OK" result the object carries only the result number and text from the
        /// response. On an exception inside the task it carries only the exception message in
        /// E_RESULT_STR, after the error is logged. Callers must check these fields; no exception
        /// reaches them.
        /// </summary>
        public async Task<ZTPV_KTL_1280> GetRoofInfo(string roof)
        {
            ZTPV_KTL_1280 response = new ZTPV_KTL_1280();

            // Task.Run moves the synchronous client call onto a thread-pool thread, so the
            // awaiting caller is not blocked while the remote reply is pending.
            return await Task.Run(() =>
            {
                try
                {

                    // Read on each call, but it is only set in the constructor, so a given
                    // instance always talks to one environment.
                    if (runInProduction)
                    {
                        sapp.GETHUM.PRCSSSFMODEL clt = new sapp.GETHUM.PRCSSSFMODEL();

                        // PreAuthenticate makes the client send credentials with the request
                        // rather than first waiting for an authentication challenge.
                        clt.PreAuthenticate = true;
                        clt.Credentials = new System.Net.NetworkCredential(username, password);

                        // A new container per call means no cookies carry over between calls. The
                        // only cookie is the one parsed from the header string given to SetCookies
                        // for the client's own URL.
                        clt.CookieContainer = new CookieContainer();
                        clt.CookieContainer.SetCookies(new System.Uri(clt.Url), "sap-usercontext = sap-client=100");

                        // Only the external number carries data. The internal number, language and
                        // process type are sent empty, and the timestamp is sent as 0.
                        var res_p = clt._PRCSS_SF_GETHUMCONTAINER(new sapp.GETHUM._PRCSS_SF_GETHUMCONTAINER()
                        { 
                            I_HUMNUMBERIN = "", 
                            I_HUMNUMBEREX = roof,
                            I_LANGUAGE = "",
                            I_PROCESSTIMESTAMP1 = 0,
                            I_PROCESSTYPE = "" 
                        });
                        // The parser handles a null response and non-"OK" results without
                        // throwing. Reading the first material can still throw, and that exception
                        // lands in the catch below.
                        response = ParseResponse_ZTPV_KTL_1280_List_Production(res_p);
                        return response;
                    }
                    else
                    {
                        // Same steps as the production branch, using the sapq types. The two
                        // branches must be changed together so test and production send identical
                        // requests.
                        sapq.GETHUM.PRCSSSFMODEL clt = new sapq.GETHUM.PRCSSSFMODEL();
                        clt.PreAuthenticate = true;
                        clt.Credentials = new System.Net.NetworkCredential(username, password);

                        clt.CookieContainer = new CookieContainer();
                        clt.CookieContainer.SetCookies(new System.Uri(clt.Url), "sap-usercontext = sap-client=100");

                        var resq_p = clt._PRCSS_SF_GETHUMCONTAINER(new sapq.GETHUM._PRCSS_SF_GETHUMCONTAINER()
                        {
                            I_HUMNUMBERIN = "",
                            I_HUMNUMBEREX = roof,
                            I_LANGUAGE = "",
                            I_PROCESSTIMESTAMP1 = 0,
                            I_PROCESSTYPE = ""
                        });
                        // The test parser mirrors the production one field for field.
                        response = ParseResponse_ZTPV_KTL_1280_List_Test(resq_p);
                        return response;
                    }                        
                }
                catch (Exception ex)
                {
                    // Logs the message and stack trace at Error level, tagged with the method name
                    // and program version, before turning the exception into a result.
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR:" + ex.Message + " STACK TRACE:" + ex.StackTrace + " ( GetRoofInfo )", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error, null);
                    // Replaces any partial result. Only E_RESULT_STR is set, so the result number
                    // keeps whatever default ZTPV_KTL_1280 gives it.
                    response = new ZTPV_KTL_1280()
                    {
                        E_RESULT_STR = ex.Message
                    };
                    return response;
                }
            });
        }



        /// <summary>
        /// Runs process on roof with destination moveToLoc. If that call returns E_RESULT_NUM 0 and
        /// sub_process is non-empty, it then runs sub_process on the same roof with an empty
        /// destination. The caller gets one result: from the second call when it ran, otherwise
        /// from the first. Exceptions become E_RESULT_NUM -1 instead of being thrown.
        /// </summary>
        public async Task<SAPMoveResponse> RunSAPMoveProcess(string roof, string process, string moveToLoc, string sub_process)
        {
            return await Task.Run(() =>
            {
                try
                {
                    if (runInProduction)
                    {
                        sapp.MOVE.PRCSSSFPROCESS01 clt = new sapp.MOVE.PRCSSSFPROCESS01();

                        clt.PreAuthenticate = true;
                        clt.Credentials = new System.Net.NetworkCredential(username, password);

                        clt.CookieContainer = new CookieContainer();
                        clt.CookieContainer.SetCookies(new System.Uri(clt.Url), "sap-usercontext = sap-client=100");

                        // First call: the process type and destination location come from the
                        // arguments. The source location, location, order number and internal
                        // number are empty, and the quantity is 0.
                        var res_p = clt._PRCSS_SF_PROCESS_01(new sapp.MOVE._PRCSS_SF_PROCESS_01()
                        {
                            I_HUMNUMBERIN = "",
                            I_HUMNUMBEREX = roof,
                            I_HUMQTY = 0,
                            I_LOC = "",
                            I_ORDERNUM = "",
                            I_PROCESSTYPE = process,
                            I_LOCTO = moveToLoc,
                            I_LOCFROM = ""
                        });

                        // Example: if the first call returns E_RESULT_NUM 0 and sub_process is
                        // "X", the second call runs and its result is returned. If the first call
                        // returns 3, or sub_process is null or "", the first call's result is
                        // returned unchanged.
                        if (res_p.E_RESULT_NUM == 0 && !String.IsNullOrEmpty(sub_process))
                        {
                            // Reuses the same client, so the credentials and cookie container
                            // carry over. I_LOCTO is sent empty here, unlike in the first call.
                            var res_p1 = clt._PRCSS_SF_PROCESS_01(new sapp.MOVE._PRCSS_SF_PROCESS_01()
                            {
                                I_HUMNUMBERIN = "",
                                I_HUMNUMBEREX = roof,
                                I_HUMQTY = 0,
                                I_LOC = "",
                                I_ORDERNUM = "",
                                I_PROCESSTYPE = sub_process,
                                I_LOCTO = "",
                                I_LOCFROM = ""
                            });
                            // Returned as-is even when the second call reports an error; the first
                            // call's result is not part of the response.
                            return new SAPMoveResponse()
                            {
                                E_RESULT_STR = res_p1.E_RESULT_STR,
                                E_RESULT_NUM = res_p1.E_RESULT_NUM
                            };
                        }
                        else
                        {
                            // Covers both a failed first call and a successful one with no
                            // sub_process.
                            return new SAPMoveResponse()
                            {
                                E_RESULT_STR = res_p.E_RESULT_STR,
                                E_RESULT_NUM = res_p.E_RESULT_NUM
                            };
                        }
                    }
                    else
                    {
                        // Test branch: the same two-step sequence using the sapq types, with res
                        // as the first result and res_p as the second.
                        sapq.MOVE.PRCSSSFPROCESS01 clt = new sapq.MOVE.PRCSSSFPROCESS01();

                        clt.PreAuthenticate = true;
                        clt.Credentials = new System.Net.NetworkCredential(username, password);

                        clt.CookieContainer = new CookieContainer();
                        clt.CookieContainer.SetCookies(new System.Uri(clt.Url), "sap-usercontext = sap-client=100");

                        var res = clt._PRCSS_SF_PROCESS_01(new sapq.MOVE._PRCSS_SF_PROCESS_01()
                        {
                            I_HUMNUMBERIN = "",
                            I_HUMNUMBEREX = roof,
                            I_HUMQTY = 0,
                            I_LOC = "",
                            I_ORDERNUM = "",
                            I_PROCESSTYPE = process,
                            I_LOCTO = moveToLoc,
                            I_LOCFROM = ""
                        });

                        // Same chaining rule as in the production branch.
                        if (res.E_RESULT_NUM == 0 && !String.IsNullOrEmpty(sub_process))
                        {
                            var res_p = clt._PRCSS_SF_PROCESS_01(new sapq.MOVE._PRCSS_SF_PROCESS_01()
                            {
                                I_HUMNUMBERIN = "",
                                I_HUMNUMBEREX = roof,
                                I_HUMQTY = 0,
                                I_LOC = "",
                                I_ORDERNUM = "",
                                I_PROCESSTYPE = sub_process,
                                I_LOCTO = "",
                                I_LOCFROM = ""
                            });
                            return new SAPMoveResponse()
                            {
                                E_RESULT_STR = res_p.E_RESULT_STR,
                                E_RESULT_NUM = res_p.E_RESULT_NUM
                            };
                        }
                        else
                        {
                            return new SAPMoveResponse()
                            {
                                E_RESULT_STR = res.E_RESULT_STR,
                                E_RESULT_NUM = res.E_RESULT_NUM
                            };
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged the same way as in GetRoofInfo, tagged with this method's name.
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR:" + ex.Message + " STACK TRACE:" + ex.StackTrace + " ( RunSAPMoveProcess )", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error, null);
                    // Unlike GetRoofInfo, this sets E_RESULT_NUM to -1 and puts both the message
                    // and the stack trace into the text, so callers can test the number alone.
                    SAPMoveResponse response = new SAPMoveResponse()
                    {
                        E_RESULT_STR = $"Error executing RunSAPMoveProcess. ERROR: {ex.Message}  Stack trace: {ex.StackTrace}",
                        E_RESULT_NUM = -1
                    };

                    return response;
                }
            });
        }




        /// <summary>
        /// When response or E_OUT is null, returns a fresh ZTPV_KTL_1280 with no result fields set.
        /// When E_RESULT_STR is anything but exactly "OK" (case-sensitive), copies only the result
        /// number and text. Otherwise it hands off to the detail parser.
        /// </summary>
        private static ZTPV_KTL_1280 ParseResponse_ZTPV_KTL_1280_List_Production(sapp.GETHUM._PRCSS_SF_GETHUMCONTAINERResponse response)
        {
            ZTPV_KTL_1280 ztpv_ktl_1280 = new ZTPV_KTL_1280();

            if (response != null && response.E_OUT != null && response.E_OUT.E_RESULT_STR == "OK")
            {
                // Only the first MATERIAL entry is read. An empty or null MATERIAL throws here,
                // outside any try in this method, so the exception reaches GetRoofInfo's catch.
                ztpv_ktl_1280 = Parse_MATERIAL_ZTPV_KTL_1280_Production(response.E_OUT, response.E_OUT.MATERIAL[0]);
            }
            else
            {
                if (response != null && response.E_OUT != null)
                {
                    ztpv_ktl_1280.E_RESULT_NUM = response.E_OUT.E_RESULT_NUM;
                    ztpv_ktl_1280.E_RESULT_STR = response.E_OUT.E_RESULT_STR;
                }
            }
            return ztpv_ktl_1280;
        }

        // PRODUKCIJSKO
        private static ZTPV_KTL_1280 Parse_MATERIAL_ZTPV_KTL_1280_Production(sapp.GETHUM._PRCSS_SF_OUT baseProperties, sapp.GETHUM._PRCSS_SF_MATERIAL material)
        {
            // Fills a fresh object from the E_OUT block and one material. If anything in the try
            // throws, the same object is returned with E_RESULT_NUM -1 and an error text. Causes
            // include a null material, a null CHARACT list or an unparsable numeric
            // characteristic. Fields filled before the failure keep their values.
            ZTPV_KTL_1280 ztpv_ktl_1280 = new ZTPV_KTL_1280();
            try
            {
                ztpv_ktl_1280.E_RESULT_NUM = baseProperties.E_RESULT_NUM;
                ztpv_ktl_1280.E_RESULT_STR = baseProperties.E_RESULT_STR;
                // The weight is converted to text and parsed back with the current culture. If the
                // text does not parse, the field keeps its default instead of raising an error.
                if (Double.TryParse(baseProperties.WEIGHTBR.ToString(), out double outdouble))
                {
                    ztpv_ktl_1280.WEIGHTBR = outdouble;
                }
                if (Double.TryParse(baseProperties.WEIGHTNT.ToString(), out outdouble))
                {
                    ztpv_ktl_1280.WEIGHTNT = outdouble;
                }

                // MATNR and HUMNUMBERIN arrive as text. Leading zeros are accepted ("0000012345"
                // gives 12345). Non-digits, or values above 2147483647, leave the field at its
                // default.
                if (Int32.TryParse(material.MATNR, out int outint))
                {
                    ztpv_ktl_1280.MATNR = outint;
                }
                if (Int32.TryParse(baseProperties.HUMNUMBERIN, out outint))
                {
                    ztpv_ktl_1280.HUMNUMBERIN = outint;
                }

                // A null CLASS001 skips all characteristics, which stay at their defaults while
                // the result still reports the E_OUT values.
                if (material.CLASS001 != null)
                {
                    foreach (sapp.GETHUM._PRCSS_SF_MAT_CLASS_001 class001 in material.CLASS001)
                    {
                        // Only classes named exactly ZTPV_KTL_1280 are read. If more than one
                        // matches, later entries overwrite earlier values for the same
                        // characteristic.
                        if (class001.NAME == "ZTPV_KTL_1280")
                        {
                            // Characteristics are matched by exact name; each known name maps to
                            // the property of the same name on the result.
                            foreach (sapp.GETHUM._PRCSS_SF_CHARACT charact in class001.CHARACT)
                            {
                                switch (charact.NAME)
                                {
                                    case "K_001_128300_LAKIRANJE":
                                        ztpv_ktl_1280.K_001_128300_LAKIRANJE = charact.VALUE;
                                        break;
                                    case "K_010_128300_DEBELINA":
                                        ztpv_ktl_1280.K_010_128300_DEBELINA = charact.VALUE;
                                        break;
                                    case "K_019_128300_POVRSINA":
                                        // POVRSINA and TEMPERATURA are parsed strictly with the
                                        // invariant culture and Float style, unlike the text
                                        // characteristics. "12.5" gives 12.5 and "1.2E3" gives
                                        // 1200. "12,5", an empty string or null throws and sends
                                        // control to the catch.
                                        ztpv_ktl_1280.K_019_128300_POVRSINA = Double.Parse(charact.VALUE, NumberStyles.Float, CultureInfo.InvariantCulture);
                                        break;
                                    case "K_028_128300_ROBOT":
                                        ztpv_ktl_1280.K_028_128300_ROBOT = charact.VALUE;
                                        break;
                                    case "K_037_128300_JEDKANJE":
                                        ztpv_ktl_1280.K_037_128300_JEDKANJE = charact.VALUE;
                                        break;
                                    case "K_046_128300_RAZMASCEVANJE1":
                                        ztpv_ktl_1280.K_046_128300_RAZMASCEVANJE1 = charact.VALUE;
                                        break;
                                    case "K_055_128300_RAZMASCEVANJE2":
                                        ztpv_ktl_1280.K_055_128300_RAZMASCEVANJE2 = charact.VALUE;
                                        break;
                                    case "K_064_128300_TEMPERATURA":
                                        ztpv_ktl_1280.K_064_128300_TEMPERATURA = Double.Parse(charact.VALUE, NumberStyles.Float, CultureInfo.InvariantCulture);
                                        break;
                                    case "K_073_128300_ULTRAZVOK2":
                                        ztpv_ktl_1280.K_073_128300_ULTRAZVOK2 = charact.VALUE;
                                        break;
                                    case "K_082_128300_ULTRAZVOK3":
                                        ztpv_ktl_1280.K_082_128300_ULTRAZVOK3 = charact.VALUE;
                                        break;
                                    case "K_091_128300_ULTRAZVOK9":
                                        ztpv_ktl_1280.K_091_128300_ULTRAZVOK9 = charact.VALUE;
                                        break;
                                    case "K_100_128300_IZPIHOVANJE":
                                        ztpv_ktl_1280.K_100_128300_IZPIHOVANJE = charact.VALUE;
                                        break;
                                    case "K_109_128300_SOBE":
                                        ztpv_ktl_1280.K_109_128300_SOBE = charact.VALUE;
                                        break;
                                    case "K_118_128300_SPUSCANJE":
                                        ztpv_ktl_1280.K_118_128300_SPUSCANJE = charact.VALUE;
                                        break;
                                    case "K_127_128300_ODCEJANJE":
                                        ztpv_ktl_1280.K_127_128300_ODCEJANJE = charact.VALUE;
                                        break;
                                    case "K_136_128300_UPOCASNITEV":
                                        ztpv_ktl_1280.K_136_128300_UPOCASNITEV = charact.VALUE;
                                        break;
                                    case "K_145_128300_OSCILACIJA":
                                        ztpv_ktl_1280.K_145_128300_OSCILACIJA = charact.VALUE;
                                        break;
                                    case "K_154_128300_SUSENJE":
                                        ztpv_ktl_1280.K_154_128300_SUSENJE = charact.VALUE;
                                        break;
                                    default:
                                        // Unknown names are ignored. Here continue moves to the
                                        // next characteristic, just as break would.
                                        continue;
                                }

                            }
                        }
                    }
                }

                return ztpv_ktl_1280;
            }
            catch (Exception ex)
            {
                // -1 marks a parse failure. The text names this method, so the error can be told
                // apart from one raised in the test parser.
                ztpv_ktl_1280.E_RESULT_NUM = -1;
                ztpv_ktl_1280.E_RESULT_STR = $"ERROR: {ex.Message} STACK {ex.StackTrace} in function {nameof(Parse_MATERIAL_ZTPV_KTL_1280_Production)}";
                return ztpv_ktl_1280;
            }
        }




        /// <summary>
        /// Test-environment counterpart of the production response parser, with the same null and
        /// "OK" rules, applied to the sapq response types.
        /// </summary>
        private static ZTPV_KTL_1280 ParseResponse_ZTPV_KTL_1280_List_Test(sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERResponse response)
        {
            ZTPV_KTL_1280 ztpv_ktl_1280 = new ZTPV_KTL_1280();

            if (response != null && response.E_OUT != null && response.E_OUT.E_RESULT_STR == "OK")
            {
                // As in production, only the first MATERIAL entry is used, and an empty or null
                // MATERIAL throws up to GetRoofInfo's catch.
                ztpv_ktl_1280 = Parse_MATERIAL_ZTPV_KTL_1280_Test(response.E_OUT, response.E_OUT.MATERIAL[0]);
            }
            else 
            {
                if (response != null && response.E_OUT != null)
                {
                    ztpv_ktl_1280.E_RESULT_NUM = response.E_OUT.E_RESULT_NUM;
                    ztpv_ktl_1280.E_RESULT_STR = response.E_OUT.E_RESULT_STR;
                }
            }
            return ztpv_ktl_1280;
        }

        // TESTNO
        private static ZTPV_KTL_1280 Parse_MATERIAL_ZTPV_KTL_1280_Test(sapq.GETHUM._PRCSS_SF_OUT baseProperties, sapq.GETHUM._PRCSS_SF_MATERIAL material)
        {
            // Mirrors the production detail parser line for line using the sapq types. Any change
            // to the characteristic mapping or the parsing rules must be made in both.
            ZTPV_KTL_1280 ztpv_ktl_1280 = new ZTPV_KTL_1280();
            try
            {
                ztpv_ktl_1280.E_RESULT_NUM = baseProperties.E_RESULT_NUM;
                ztpv_ktl_1280.E_RESULT_STR = baseProperties.E_RESULT_STR;
                // Same current-culture round trip as in production: an unparsable weight leaves
                // the field at its default.
                if (Double.TryParse(baseProperties.WEIGHTBR.ToString(), out double outdouble))
                {
                    ztpv_ktl_1280.WEIGHTBR = outdouble;
                }
                if (Double.TryParse(baseProperties.WEIGHTNT.ToString(), out outdouble))
                {
                    ztpv_ktl_1280.WEIGHTNT = outdouble;
                }

                if (Int32.TryParse(material.MATNR, out int outint))
                {
                    ztpv_ktl_1280.MATNR = outint;
                }
                if (Int32.TryParse(baseProperties.HUMNUMBERIN, out outint))
                {
                    ztpv_ktl_1280.HUMNUMBERIN = outint;
                }

                // A null CLASS001 skips all characteristics here too.
                if (material.CLASS001 != null)
                {
                    foreach (sapq.GETHUM._PRCSS_SF_MAT_CLASS_001 class001 in material.CLASS001)
                    {
                        // Same exact-name filter; repeated matching classes overwrite earlier
                        // values.
                        if (class001.NAME == "ZTPV_KTL_1280")
                        {
                            foreach (sapq.GETHUM._PRCSS_SF_CHARACT charact in class001.CHARACT)
                            {
                                switch (charact.NAME)
                                {
                                    case "K_001_128300_LAKIRANJE":
                                        ztpv_ktl_1280.K_001_128300_LAKIRANJE = charact.VALUE;
                                        break;
                                    case "K_010_128300_DEBELINA":
                                        ztpv_ktl_1280.K_010_128300_DEBELINA = charact.VALUE;
                                        break;
                                    case "K_019_128300_POVRSINA":
                                        // Same strict invariant-culture parsing as production; a
                                        // bad value falls to the catch with -1.
                                        ztpv_ktl_1280.K_019_128300_POVRSINA = Double.Parse(charact.VALUE, NumberStyles.Float, CultureInfo.InvariantCulture);
                                        break;
                                    case "K_028_128300_ROBOT":
                                        ztpv_ktl_1280.K_028_128300_ROBOT = charact.VALUE;
                                        break;
                                    case "K_037_128300_JEDKANJE":
                                        ztpv_ktl_1280.K_037_128300_JEDKANJE = charact.VALUE;
                                        break;
                                    case "K_046_128300_RAZMASCEVANJE1":
                                        ztpv_ktl_1280.K_046_128300_RAZMASCEVANJE1 = charact.VALUE;
                                        break;
                                    case "K_055_128300_RAZMASCEVANJE2":
                                        ztpv_ktl_1280.K_055_128300_RAZMASCEVANJE2 = charact.VALUE;
                                        break;
                                    case "K_064_128300_TEMPERATURA":
                                        ztpv_ktl_1280.K_064_128300_TEMPERATURA = Double.Parse(charact.VALUE, NumberStyles.Float, CultureInfo.InvariantCulture);
                                        break;
                                    case "K_073_128300_ULTRAZVOK2":
                                        ztpv_ktl_1280.K_073_128300_ULTRAZVOK2 = charact.VALUE;
                                        break;
                                    case "K_082_128300_ULTRAZVOK3":
                                        ztpv_ktl_1280.K_082_128300_ULTRAZVOK3 = charact.VALUE;
                                        break;
                                    case "K_091_128300_ULTRAZVOK9":
                                        ztpv_ktl_1280.K_091_128300_ULTRAZVOK9 = charact.VALUE;
                                        break;
                                    case "K_100_128300_IZPIHOVANJE":
                                        ztpv_ktl_1280.K_100_128300_IZPIHOVANJE = charact.VALUE;
                                        break;
                                    case "K_109_128300_SOBE":
                                        ztpv_ktl_1280.K_109_128300_SOBE = charact.VALUE;
                                        break;
                                    case "K_118_128300_SPUSCANJE":
                                        ztpv_ktl_1280.K_118_128300_SPUSCANJE = charact.VALUE;
                                        break;
                                    case "K_127_128300_ODCEJANJE":
                                        ztpv_ktl_1280.K_127_128300_ODCEJANJE = charact.VALUE;
                                        break;
                                    case "K_136_128300_UPOCASNITEV":
                                        ztpv_ktl_1280.K_136_128300_UPOCASNITEV = charact.VALUE;
                                        break;
                                    case "K_145_128300_OSCILACIJA":
                                        ztpv_ktl_1280.K_145_128300_OSCILACIJA = charact.VALUE;
                                        break;
                                    case "K_154_128300_SUSENJE":
                                        ztpv_ktl_1280.K_154_128300_SUSENJE = charact.VALUE;
                                        break;
                                    default:
                                        // Unknown characteristic names are skipped.
                                        continue;
                                }

                            }
                        }
                    }
                }

                return ztpv_ktl_1280;
            }
            catch (Exception ex)
            {
                // The error text names the test parser, so log readers can tell which environment
                // failed.
                ztpv_ktl_1280.E_RESULT_NUM = -1;
                ztpv_ktl_1280.E_RESULT_STR = $"ERROR: {ex.Message} STACK {ex.StackTrace} in function {nameof(Parse_MATERIAL_ZTPV_KTL_1280_Test)}";
                return ztpv_ktl_1280;
            }
        }
    }
}
