/*
 * Wraps the SOAP services of an SAP system that the connector uses to look up a roof, book moves
 * and wash steps, and book press output and stacker input and consumption. Each public method
 * builds a Basic-authenticated HTTP binding and picks the endpoint from appsettings.json by the
 * runInProduction flag, choosing the "sapp" or the "sapq" key. It then attaches the stored
 * credentials and a session cookie, calls one operation and maps the reply onto a result type of
 * the connector. No call throws to its caller: every method catches the exception, logs it through
 * SharedFunctions.LogEvent at Error level and returns a result with -1 or the exception message.
 * Roof lookups with GETHUM are parsed into a flat ZTPV_KTL_1280 record by reading the
 * characteristics of one material class.
 */
using Microsoft.Extensions.Configuration;
using si.brisalio.sapq.GETHUM;
using si.brisalio.sapq.MOVE;
using System.Globalization;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.SAP;
using TrackIS.Connector.Jalrofen.BRISALIO.Net;

namespace TrackIS.Connector.Jalrofen.BRISALIO
{
    /// <summary>
    /// Each call builds its own binding, client and cookie container, so an instance holds only the
    /// credentials and the environment flag between calls.
    /// </summary>
    public class SAPCommunication
    {
        /// <summary>
        /// Sent as the Basic-auth user on every service call; the constructor sets it and nothing
        /// changes it afterwards.
        /// </summary>
        private string username;
        private string password;

        /// <summary>
        /// Picks the endpoint key: true reads the keys containing "sapp", false the keys containing
        /// "sapq". The generated proxy types come from the sapq (and saqp) namespaces in both
        /// cases.
        /// </summary>
        private bool runInProduction;

        private IConfigurationRoot configuration = null;

        /// <summary>
        /// Stores the credentials and the environment flag that every later service call reads; it
        /// opens no connection.
        /// </summary>
        public SAPCommunication(string username, string password, bool runInProduction)
        {

            this.username = username;
            this.password = password;
            
            this.runInProduction = runInProduction;

            var builder = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", optional: true, reloadOnChange: false);
            IConfigurationRoot configuration = builder.Build();

        }

        /// <summary>
        /// Looks up a roof through the GETHUM service, searching by the external number
        /// (I_HUMNUMBEREX) with every other filter left empty or zero. It returns the parsed
        /// ZTPV_KTL_1280 record, or on failure a record whose E_RESULT_STR holds the exception
        /// message.
        /// </summary>
        public async Task<ZTPV_KTL_1280> GetRoofInfo(string roof)
        {
            ZTPV_KTL_1280 response_ztpv_ktl_1280 = new ZTPV_KTL_1280();
            // appsettings.json is loaded from the application base directory and is optional, so a
            // missing file gives an empty configuration and a null endpoint value rather than an
            // exception here.
            var builder = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", optional: true, reloadOnChange: false);
            IConfigurationRoot configuration = builder.Build();

            try
            {
                // TransportCredentialOnly with Basic puts the username and password in the HTTP
                // Authorization header of each request. AllowCookies must stay true, because only
                // then does the channel expose the cookie manager that is set further down.
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.AllowCookies = true;
                binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;

                // The two branches differ only in the endpoint key ("sapp" or "sapq") and in which
                // parser reads the reply.
                if (runInProduction)
                {
                    // A missing key yields null, and building the EndpointAddress then fails
                    // inside the try, so the caller gets the error record instead of an exception.
                    EndpointAddress endpointAddress = new EndpointAddress(configuration["RenvoMex_Connector_Processi_BRISALIO_si_brisalio_sapp_GETHUM_PRCSSSFMODEL"]);

                    si.brisalio.sapq.GETHUM._PRCSS_SF_MODELClient client = new si.brisalio.sapq.GETHUM._PRCSS_SF_MODELClient(binding, endpointAddress);

                    // Credentials are set before InnerChannel is touched, because touching it
                    // creates the channel, and WCF no longer lets credentials change once the
                    // channel factory is open.
                    client.ClientCredentials.UserName.UserName = username;
                    client.ClientCredentials.UserName.Password = password;
                    CookieContainer cookieContainer = new CookieContainer();
                    // The cookie is added to a fresh container, and that container replaces the
                    // one the channel would manage, so no cookie carries over from an earlier
                    // call.
                    Cookie cookie = new Cookie(client.Endpoint.Address.Uri.ToString(), "sap-usercontext = sap-client=100");
                    cookieContainer.Add(client.Endpoint.Address.Uri, cookie);
                    client.InnerChannel.GetProperty<IHttpCookieContainerManager>().CookieContainer = cookieContainer;

                    // Only I_HUMNUMBEREX carries data. The internal number, language, timestamp
                    // and process type are sent empty or zero so that the service searches by the
                    // roof's external number alone.
                    var response = await client._PRCSS_SF_GETHUMCONTAINERAsync(new si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINER()
                    {
                        I_HUMNUMBERIN = "",
                        I_HUMNUMBEREX = roof,
                        I_LANGUAGE = "",
                        I_PROCESSTIMESTAMP1 = 0,
                        I_PROCESSTYPE = ""
                    });

                    // The reply's inner response object, not the wrapper, is handed to the parser;
                    // a null inner object gives an empty record with no result fields set.
                    return ParseResponse_ZTPV_KTL_1280_List_Production(response._PRCSS_SF_GETHUMCONTAINERResponse);
                }
                else
                {
                    EndpointAddress endpointAddress = new EndpointAddress(configuration["RenvoMex_Connector_Processi_BRISALIO_si_brisalio_sapq_GETHUM_PRCSSSFMODEL"]);

                    si.brisalio.sapq.GETHUM._PRCSS_SF_MODELClient client = new si.brisalio.sapq.GETHUM._PRCSS_SF_MODELClient(binding, endpointAddress);
                    client.ClientCredentials.UserName.UserName = username;
                    client.ClientCredentials.UserName.Password = password;

                    CookieContainer cookieContainer = new CookieContainer();
                    Cookie cookie = new Cookie(client.Endpoint.Address.Uri.ToString(), "sap-usercontext = sap-client=100");
                    cookieContainer.Add(client.Endpoint.Address.Uri, cookie);
                    client.InnerChannel.GetProperty<IHttpCookieContainerManager>().CookieContainer = cookieContainer;

                    var response = await client._PRCSS_SF_GETHUMCONTAINERAsync(new si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINER()
                    {
                        I_HUMNUMBERIN = "",
                        I_HUMNUMBEREX = roof,
                        I_LANGUAGE = "",
                        I_PROCESSTIMESTAMP1 = 0,
                        I_PROCESSTYPE = ""
                    });

                    // Same request as the production branch; only the parser differs, and its
                    // mapping is the same step for step.
                    return ParseResponse_ZTPV_KTL_1280_List_Test(response._PRCSS_SF_GETHUMCONTAINERResponse);
                }
            }
            catch (Exception exNapaka)
            {
                // The method name, message and stack trace are logged at Error level together with
                // the program version from CommonVariables.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), 
                    string.Format("ERROR:{0} STACK TRACE:{1} ( GetRoofInfo )", 
                        exNapaka.Message, 
                        exNapaka.StackTrace), 
                    CommonVariables.Instance.ProgramVersion,
                    Serilog.Events.LogEventLevel.Error);

                // Only E_RESULT_STR is filled here; the other fields keep whatever defaults
                // ZTPV_KTL_1280 gives them, so callers should check the string and not just the
                // number.
                response_ztpv_ktl_1280 = new ZTPV_KTL_1280() { E_RESULT_STR = exNapaka.Message};
            }

            return response_ztpv_ktl_1280;
        }

        /// <summary>
        /// Books a move of the roof with the process type to moveToLoc, then, if sub_process is
        /// given and the move returned 0, books sub_process as a second call on the same client.
        /// The returned result is that of the last call made, so a failed second step hides the
        /// first step's success.
        /// </summary>
        public async Task<SAPMoveResponse> RunSAPMoveProcess(string roof, string process, string moveToLoc, string sub_process = "")
        {
            // Each path below replaces this value: both environment branches assign a result from
            // SAP, and the catch assigns the error result.
            SAPMoveResponse response = new SAPMoveResponse() {E_RESULT_STR = "DUMMY", E_RESULT_NUM = -1 };

            try
            {
                var builder = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", optional: true, reloadOnChange: false);
                IConfigurationRoot configuration = builder.Build();

                // Same binding setup as CreateBinding: Basic credentials over HTTP, with cookies
                // allowed so that the cookie container can be replaced.
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.AllowCookies = true;
                binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;

                // The branches differ only in the endpoint key; the call sequence and the result
                // mapping are the same.
                if (runInProduction)
                {
                    // The key must name the MOVE service for the production system; if it is
                    // missing, EndpointAddress fails and the catch returns -1.
                    EndpointAddress endpointAddress = new EndpointAddress(configuration["RenvoMex_Connector_Processi_BRISALIO_si_brisalio_sapp_MOVE_PRCSSSFMODEL"]);

                    si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Client client = new si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Client(binding, endpointAddress);

                    client.ClientCredentials.UserName.UserName = username;
                    client.ClientCredentials.UserName.Password = password;
                    CookieContainer cookieContainer = new CookieContainer();
                    Cookie cookie = new Cookie(client.Endpoint.Address.Uri.ToString(), "sap-usercontext = sap-client=100");
                    cookieContainer.Add(client.Endpoint.Address.Uri, cookie);
                    client.InnerChannel.GetProperty<IHttpCookieContainerManager>().CookieContainer = cookieContainer;

                    // First call: process type and target location from the caller; quantity is 0
                    // and the internal number, source location, location and order number are
                    // empty.
                    si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Response1 return01 = await client._PRCSS_SF_PROCESS_01Async(new si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_011()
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

                    // Example: process "A", sub_process "B". If the first call returns
                    // E_RESULT_NUM 0, "B" is booked next; if it returns 4, or if sub_process is ""
                    // or null, the 4 (or the 0) is returned at once and "B" is never sent.
                    if(return01._PRCSS_SF_PROCESS_01Response.E_RESULT_NUM == 0 && !String.IsNullOrEmpty(sub_process))
                    {
                        // The follow-up call sends sub_process as the process type with an empty
                        // target location; the service is given nothing from the first reply.
                        si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Response1 return02 = await client._PRCSS_SF_PROCESS_01Async(new si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_011()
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

                        // Only the second reply is copied out; the first call's text is dropped.
                        response = new SAPMoveResponse() { E_RESULT_STR = return02._PRCSS_SF_PROCESS_01Response.E_RESULT_STR, E_RESULT_NUM = return02._PRCSS_SF_PROCESS_01Response.E_RESULT_NUM };
                    }
                    else
                    {
                        // Taken when there is no sub_process or when the first call failed, so the
                        // caller sees the first call's code and text.
                        response = new SAPMoveResponse() { E_RESULT_STR = return01._PRCSS_SF_PROCESS_01Response.E_RESULT_STR, E_RESULT_NUM = return01._PRCSS_SF_PROCESS_01Response.E_RESULT_NUM };
                    }
                }
                else
                {
                    // Test branch: same calls against the endpoint in the "sapq" MOVE key.
                    EndpointAddress endpointAddress = new EndpointAddress(configuration["RenvoMex_Connector_Processi_BRISALIO_si_brisalio_sapq_MOVE_PRCSSSFMODEL"]);

                    si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Client client = new si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Client(binding, endpointAddress);
                    client.ClientCredentials.UserName.UserName = username;
                    client.ClientCredentials.UserName.Password = password;

                    CookieContainer cookieContainer = new CookieContainer();
                    Cookie cookie = new Cookie(client.Endpoint.Address.Uri.ToString(), "sap-usercontext = sap-client=100");
                    cookieContainer.Add(client.Endpoint.Address.Uri, cookie);
                    client.InnerChannel.GetProperty<IHttpCookieContainerManager>().CookieContainer = cookieContainer;

                    si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Response1 return01 = await client._PRCSS_SF_PROCESS_01Async(new si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_011()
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

                    // Same rule as in the production branch: the second step runs only after a
                    // zero result and with a non-empty sub_process.
                    if (return01._PRCSS_SF_PROCESS_01Response.E_RESULT_NUM == 0 && !String.IsNullOrEmpty(sub_process))
                    {
                        si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_01Response1 return02 = await client._PRCSS_SF_PROCESS_01Async(new si.brisalio.sapq.MOVE._PRCSS_SF_PROCESS_011()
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

                        response = new SAPMoveResponse() { E_RESULT_STR = return02._PRCSS_SF_PROCESS_01Response.E_RESULT_STR, E_RESULT_NUM = return02._PRCSS_SF_PROCESS_01Response.E_RESULT_NUM };
                    }
                    else
                    {
                        response = new SAPMoveResponse() { E_RESULT_STR = return01._PRCSS_SF_PROCESS_01Response.E_RESULT_STR, E_RESULT_NUM = return01._PRCSS_SF_PROCESS_01Response.E_RESULT_NUM };
                    }
                }
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                    string.Format("ERROR:{0} STACK TRACE:{1} ( RunSAPMoveProcess )",
                        exNapaka.Message,
                        exNapaka.StackTrace),
                    CommonVariables.Instance.ProgramVersion,
                    Serilog.Events.LogEventLevel.Error);

                // The error text includes the stack trace as well as the message, unlike the error
                // results of the other methods, which carry the message only.
                response = new SAPMoveResponse() {
                     E_RESULT_STR = string.Format("Error executing RunSAPMoveProcess. ERROR: {0}  Stack trace: {1}", exNapaka.Message, exNapaka.StackTrace),
                     E_RESULT_NUM = -1
                };
            }

            return response;
        }

        /// <summary>
        /// Looks up a roof through the GETHUM_MultiHU service with the same search fields as
        /// GetRoofInfo, using the shared helpers for binding, endpoint and cookie. The reply is
        /// mapped by SoapResponseMapper.MapFromService.
        /// </summary>
        public async Task<MultiHUMReponsePOCO> GetRoofMultiInfo(string roof)
        {
            try
            {
                // The service key "GETHUM_MultiHU_PRCSSSFGETHUMCONTAINER01" becomes a full key
                // through GetEndpointAddress, with "sapp" or "sapq" chosen by runInProduction.
                si.brisalio.sapq.GETHUM_MultiHU._PRCSS_SF_GETHUMCONTAINER_01Client client = new si.brisalio.sapq.GETHUM_MultiHU._PRCSS_SF_GETHUMCONTAINER_01Client(CreateBinding(), GetEndpointAddress("GETHUM_MultiHU_PRCSSSFGETHUMCONTAINER01"));
                // Has to run before the first service call so that the credentials and the cookie
                // are in place when the channel is created.
                SetCredentialsAndCookie(client);

                // The request is wrapped in a request object holding the parameter structure, so
                // the fields sit one level deeper than in the GETHUM call.
                var response = await client._prcss_sfGethumcontainer01Async(new si.brisalio.sapq.GETHUM_MultiHU._prcss_sfGethumcontainer01Request()
                {
                    _prcss_sfGethumcontainer01 = new si.brisalio.sapq.GETHUM_MultiHU._prcss_sfGethumcontainer01()
                    {
                        IHumnumberex = roof,
                        IHumnumberin = "",
                        ILanguage = "",
                        IProcesstimestamp1 = 0,
                        IProcesstype = ""
                    }
                });

                return SoapResponseMapper.MapFromService(response._prcss_sfGethumcontainer01Response);
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                    string.Format("ERROR:{0} STACK TRACE:{1} ( GetRoofMultiInfo )", exNapaka.Message, exNapaka.StackTrace),
                    CommonVariables.Instance.ProgramVersion,
                    Serilog.Events.LogEventLevel.Error);

                // On failure the result carries only an eOut with -1 and the message; any other
                // part of the POCO is left unset.
                return new MultiHUMReponsePOCO() { eOut = new EOut() { EResultNum = -1, EResultStr = exNapaka.Message } };
            }
        }

        /// <summary>
        /// Books a wash step (process type only, no location) with the same SAP process call as a move.
        /// </summary>
        public async Task<SAPMoveResponse> RunSAPWashProcess(string roof, string process)
        {
            // Passes an empty target location and no sub_process, so RunSAPMoveProcess makes
            // exactly one service call.
            return await RunSAPMoveProcess(roof, process, "");
        }

        /// <summary>
        /// Books the press output of one product (HUMOUT): quantity of ident from roof into bin at workcenter.
        /// </summary>
        public async Task<HUMOUTResponsePOCO> RunPressOutputProcess(string roof, string ident, string bin, int quantity, string workcenter, string processType)
        {
            try
            {
                // The caller's values are first put into the connector's request POCO and then
                // copied field by field into the service request. processType is not sent; it
                // appears only in the error log.
                HUMOUTRequestPOCO request = new HUMOUTRequestPOCO() { ILgpla = bin, IMaterial = ident, IQty = quantity, IRoofid = roof, IWerks = workcenter };

                // Endpoint key suffix "HUMOUT_PRCSSSF05"; in production the full key is
                // RenvoMex_Connector_Processi_BRISALIO_si_brisalio_sapp_HUMOUT_PRCSSSF05.
                si.brisalio.sapq.HUMOUT._PRCSS_SF_05Client client = new si.brisalio.sapq.HUMOUT._PRCSS_SF_05Client(CreateBinding(), GetEndpointAddress("HUMOUT_PRCSSSF05"));
                SetCredentialsAndCookie(client);

                // The client is cast to the _PRCSS_SF_05 contract type and the operation is called
                // through that type.
                var response = await ((si.brisalio.sapq.HUMOUT._PRCSS_SF_05)client)._prcss_sf05Async(new si.brisalio.sapq.HUMOUT._prcss_sf05Request()
                {
                    ILgpla = request.ILgpla,
                    IMaterial = request.IMaterial,
                    IQty = request.IQty,
                    IRoofid = request.IRoofid,
                    IWerks = request.IWerks
                });

                // The reply's result number and text are copied as they come; no check on the
                // number is made here, so the caller decides what counts as success.
                return new HUMOUTResponsePOCO() { EResultNum = response.EResultNum, EResultStr = response.EResultStr };
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                    string.Format("ERROR:{0} STACK TRACE:{1} ( RunPressOutputProcess {2} )", exNapaka.Message, exNapaka.StackTrace, processType),
                    CommonVariables.Instance.ProgramVersion,
                    Serilog.Events.LogEventLevel.Error);

                // The message here holds the exception text only; the stack trace goes to the log
                // alone.
                return new HUMOUTResponsePOCO() { EResultNum = -1, EResultStr = string.Format("Error executing RunPressOutputProcess. ERROR: {0}", exNapaka.Message) };
            }
        }

        /// <summary>
        /// Books the roof onto the stacker of a press input (SF_05_01).
        /// </summary>
        public async Task<StackerInputData.PRCSS_SF_05_01Response1> RunStackerInProcess(string roof, string workcenter, string processType)
        {
            // Input booking: roof and workcenter are set, while material, internal number and
            // quantity are left empty or zero.
            return await RunStackerProcess(new si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_011()
            {
                I_HUMNUMBEREX = roof,
                I_HUMNUMBERIN = "",
                I_MATNR = "",
                I_QTY = 0,
                I_WORKCENTER = workcenter,
                I_PROCESSTYPE = processType
            });
        }

        /// <summary>
        /// Books the consumption of amount of ident (ME humnumberin) from the roof on the stacker (SF_05_01).
        /// </summary>
        public async Task<StackerInputData.PRCSS_SF_05_01Response1> RunStackerConsProcess(string roof, string ident, int amount, string humnumberin, string processType)
        {
            // Consumption booking: material, quantity and internal number are set and the
            // workcenter is left empty, the mirror image of RunStackerInProcess.
            return await RunStackerProcess(new si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_011()
            {
                I_HUMNUMBEREX = roof,
                I_HUMNUMBERIN = humnumberin,
                I_MATNR = ident,
                I_QTY = amount,
                I_WORKCENTER = "",
                I_PROCESSTYPE = processType
            });
        }

        /// <summary>
        /// Sends one filled SF_05_01 input to the stacker service and maps the nested RESPONSE
        /// result into the StackerInputData types. Both public stacker methods go through here, so
        /// the error handling and the key "SF_05_01_SVC_PRCSSSF0501" are shared.
        /// </summary>
        private async Task<StackerInputData.PRCSS_SF_05_01Response1> RunStackerProcess(si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_011 input)
        {
            try
            {
                // The endpoint is resolved inside the try, so a missing configuration key ends up
                // in the catch as a -1 result.
                si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_01Client client = new si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_01Client(CreateBinding(), GetEndpointAddress("SF_05_01_SVC_PRCSSSF0501"));
                SetCredentialsAndCookie(client);

                // The caller's input object is sent as it is, wrapped in the request type the
                // proxy expects.
                var response = await client._PRCSS_SF_05_01Async(new si.brisalio.saqp.SF_05_01_SVC._PRCSS_SF_05_01Request() { _PRCSS_SF_05_01 = input });

                // Reads RESPONSE under the inner response object, so the reply has to contain that
                // structure for the mapping to succeed.
                return new StackerInputData.PRCSS_SF_05_01Response1()
                {
                    Response = new StackerInputData.PRCSS_SF_05_01Response()
                    {
                        ResultNum = response._PRCSS_SF_05_01Response.RESPONSE.RESULT_NUM,
                        ResultStr = response._PRCSS_SF_05_01Response.RESPONSE.RESULT_STR
                    }
                };
            }
            catch (Exception exNapaka)
            {
                // The process type of the input is logged in place of a method name, so the log
                // line shows which stacker booking failed.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                    string.Format("ERROR:{0} STACK TRACE:{1} ( {2} )", exNapaka.Message, exNapaka.StackTrace, input.I_PROCESSTYPE),
                    CommonVariables.Instance.ProgramVersion,
                    Serilog.Events.LogEventLevel.Error);

                // Example: I_PROCESSTYPE "X" failing with message "M" returns ResultNum -1 and
                // ResultStr "Error executing X. ERROR: M".
                return new StackerInputData.PRCSS_SF_05_01Response1()
                {
                    Response = new StackerInputData.PRCSS_SF_05_01Response() { ResultNum = -1, ResultStr = string.Format("Error executing {0}. ERROR: {1}", input.I_PROCESSTYPE, exNapaka.Message) }
                };
            }
        }

        /// <summary>
        /// Endpoint from appsettings.json: RenvoMex_Connector_Processi_BRISALIO_si_brisalio_{sapp|sapq}_{service}.
        /// </summary>
        private EndpointAddress GetEndpointAddress(string service)
        {
            // The configuration is read again on every call, so edits to appsettings.json take
            // effect on the next service call without a restart.
            var builder = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", optional: true, reloadOnChange: false);
            IConfigurationRoot configuration = builder.Build();

            // Example: service "SF_05_01_SVC_PRCSSSF0501" in the test environment reads the key
            // RenvoMex_Connector_Processi_BRISALIO_si_brisalio_sapq_SF_05_01_SVC_PRCSSSF0501; a
            // missing key gives null to the EndpointAddress constructor.
            return new EndpointAddress(configuration[string.Format("RenvoMex_Connector_Processi_BRISALIO_si_brisalio_{0}_{1}", runInProduction ? "sapp" : "sapq", service)]);
        }

        /// <summary>
        /// Returns a new binding on every call; the settings match the ones GetRoofInfo and
        /// RunSAPMoveProcess build inline.
        /// </summary>
        private static BasicHttpBinding CreateBinding()
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            // Required for the cookie step in SetCredentialsAndCookie, which replaces the
            // channel's cookie container through IHttpCookieContainerManager.
            binding.AllowCookies = true;
            binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            return binding;
        }

        /// <summary>
        /// Applies the stored username and password and a new cookie container to any generated
        /// client. It must be called before the first operation, and in this order, because reading
        /// InnerChannel creates the channel and the credentials then become fixed.
        /// </summary>
        private void SetCredentialsAndCookie<TChannel>(ClientBase<TChannel> client) where TChannel : class
        {
            client.ClientCredentials.UserName.UserName = username;
            client.ClientCredentials.UserName.Password = password;

            CookieContainer cookieContainer = new CookieContainer();
            // The cookie is built from the endpoint URI string and the fixed value text, and is
            // then added for the endpoint URI itself, so it is sent on each request to that
            // address.
            Cookie cookie = new Cookie(client.Endpoint.Address.Uri.ToString(), "sap-usercontext = sap-client=100");
            cookieContainer.Add(client.Endpoint.Address.Uri, cookie);
            client.InnerChannel.GetProperty<IHttpCookieContainerManager>().CookieContainer = cookieContainer;
        }

        #region .: Private Methods :.
        /// <summary>
        /// Turns a GETHUM reply into a ZTPV_KTL_1280 record: only a reply whose E_RESULT_STR is
        /// exactly "OK" is parsed in full; any other reply has only its result number and text
        /// copied.
        /// </summary>
        private static ZTPV_KTL_1280 ParseResponse_ZTPV_KTL_1280_List_Production(si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERResponse response)
        {
            ZTPV_KTL_1280 objReturn = new ZTPV_KTL_1280();

            // The comparison is ordinal and case-sensitive, so "ok" or "OK " take the else branch
            // and return no material data.
            if (response != null && response.E_OUT != null && response.E_OUT.E_RESULT_STR == "OK")
            {
                // Reads only the first entry of MATERIAL; any further materials in the reply are
                // ignored.
                objReturn = Parse_MATERIAL_ZTPV_KTL_1280_Production(response.E_OUT, response.E_OUT.MATERIAL[0]);
            }
            else
            {
                // If the reply or E_OUT is null, the fresh record is returned with its default
                // values and no result text.
                if (response != null && response.E_OUT != null)
                {
                    objReturn.E_RESULT_NUM = response.E_OUT.E_RESULT_NUM;
                    objReturn.E_RESULT_STR = response.E_OUT.E_RESULT_STR;
                }
            }

            return objReturn;

        }

        /// <summary>
        /// Copies the weights, material number and internal number, then the values of the
        /// characteristics in class "ZTPV_KTL_1280". Any exception while parsing sets E_RESULT_NUM
        /// to -1 with a text naming this function, and the fields filled before the failure are
        /// kept.
        /// </summary>
        private static ZTPV_KTL_1280 Parse_MATERIAL_ZTPV_KTL_1280_Production(si.brisalio.sapq.GETHUM._PRCSS_SF_OUT baseProperties, si.brisalio.sapq.GETHUM._PRCSS_SF_MATERIAL material)
        {
            ZTPV_KTL_1280 objReturn = new ZTPV_KTL_1280();

            try
            {
                double bruttoP = 0;
                double nettoP = 0;
                int matnrTmp = 0;
                int humberinTmp = 0;

                // Copied first, so a record that fails later still has its fields from the service
                // until the catch replaces them.
                objReturn.E_RESULT_NUM = baseProperties.E_RESULT_NUM;
                objReturn.E_RESULT_STR = baseProperties.E_RESULT_STR;

                // The weight is turned into text and parsed again with the current culture on both
                // sides; a value that does not parse leaves WEIGHTBR at its default with no error.
                if (Double.TryParse(baseProperties.WEIGHTBR.ToString(), out bruttoP))
                {
                    objReturn.WEIGHTBR = bruttoP;
                }

                if (Double.TryParse(baseProperties.WEIGHTNT.ToString(), out nettoP))
                {
                    objReturn.WEIGHTNT = nettoP;
                }

                // MATNR is stored as an int only if the whole text parses; text with letters, or a
                // value over Int32.MaxValue, leaves MATNR at its default without setting an error.
                if (Int32.TryParse(material.MATNR, out matnrTmp))
                {
                    objReturn.MATNR = matnrTmp;
                }

                // Same rule for the internal number: a non-numeric HUMNUMBERIN is skipped
                // silently.
                if (Int32.TryParse(baseProperties.HUMNUMBERIN, out humberinTmp))
                {
                    objReturn.HUMNUMBERIN = humberinTmp;
                }


                // A material with no class list gives a record with only the base fields.
                if (material.CLASS001 != null)
                {
                    foreach(si.brisalio.sapq.GETHUM._PRCSS_SF_MAT_CLASS_001 c in material.CLASS001)
                    {
                        // Only classes with exactly this name are read; characteristics of other
                        // classes are skipped.
                        if (c.NAME == "ZTPV_KTL_1280")
                        {
                            // If the same characteristic name appears more than once, the last
                            // value read is the one kept.
                            foreach (si.brisalio.sapq.GETHUM._PRCSS_SF_CHARACT c1 in c.CHARACT)
                            {

                                // Most characteristics are copied as strings; only temperature and
                                // area are parsed to numbers.
                                switch (c1.NAME)
                                {
                                    case "K_001_128300_LAKIRANJE":
                                        objReturn.K_001_128300_LAKIRANJE = c1.VALUE;
                                        break;
                                    case "K_028_128300_ROBOT":
                                        objReturn.K_028_128300_ROBOT = c1.VALUE;
                                        break;
                                    case "K_037_128300_JEDKANJE":
                                        objReturn.K_037_128300_JEDKANJE = c1.VALUE;
                                        break;
                                    case "K_046_128300_RAZMASCEVANJE1":
                                        objReturn.K_046_128300_RAZMASCEVANJE1 = c1.VALUE;
                                        break;
                                    case "K_055_128300_RAZMASCEVANJE2":
                                        objReturn.K_055_128300_RAZMASCEVANJE2 = c1.VALUE;
                                        break;
                                    case "K_064_128300_TEMPERATURA":
                                        // Parsed with the invariant culture, so "12.5" gives 12.5
                                        // whatever the machine's locale. An empty or non-numeric
                                        // value throws, and the catch turns the whole record into
                                        // an error (-1).
                                        objReturn.K_064_128300_TEMPERATURA = Double.Parse(c1.VALUE, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                        break;
                                    case "K_073_128300_ULTRAZVOK2":
                                        objReturn.K_073_128300_ULTRAZVOK2 = c1.VALUE;
                                        break;
                                    case "K_082_128300_ULTRAZVOK3":
                                        objReturn.K_082_128300_ULTRAZVOK3 = c1.VALUE;
                                        break;
                                    case "K_091_128300_ULTRAZVOK9":
                                        objReturn.K_091_128300_ULTRAZVOK9 = c1.VALUE;
                                        break;
                                    case "K_100_128300_IZPIHOVANJE":
                                        objReturn.K_100_128300_IZPIHOVANJE = c1.VALUE;
                                        break;
                                    case "K_109_128300_SOBE":
                                        objReturn.K_109_128300_SOBE = c1.VALUE;
                                        break;
                                    case "K_118_128300_SPUSCANJE":
                                        objReturn.K_118_128300_SPUSCANJE = c1.VALUE;
                                        break;
                                    case "K_127_128300_ODCEJANJE":
                                        objReturn.K_127_128300_ODCEJANJE = c1.VALUE;
                                        break;
                                    case "K_136_128300_UPOCASNITEV":
                                        objReturn.K_136_128300_UPOCASNITEV = c1.VALUE;
                                        break;
                                    case "K_145_128300_OSCILACIJA":
                                        objReturn.K_145_128300_OSCILACIJA = c1.VALUE;
                                        break;
                                    case "K_154_128300_SUSENJE":
                                        objReturn.K_154_128300_SUSENJE = c1.VALUE;
                                        break;
                                    case "K_010_128300_DEBELINA":
                                        objReturn.K_010_128300_DEBELINA = c1.VALUE;
                                        break;
                                    case "K_019_128300_POVRSINA":
                                        // Same invariant parse as the temperature: "0.75" gives
                                        // 0.75, while a comma decimal such as "0,75" fails and
                                        // marks the record -1.
                                        objReturn.K_019_128300_POVRSINA = Double.Parse(c1.VALUE, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                        break;
                                    default:
                                        //ni značilnosti
                                        break;

                                }

                            }
                        }
                    }
                }
            }
            catch (Exception exNapaka)
            {

                // Replaces the service's result with -1, so a caller sees a failed lookup even
                // though SAP answered "OK".
                objReturn.E_RESULT_NUM = -1;
                objReturn.E_RESULT_STR = String.Format("ERROR: {0} STACK {1} in function {2}", exNapaka.Message, exNapaka.StackTrace, nameof(Parse_MATERIAL_ZTPV_KTL_1280_Production));
            }

            return objReturn;
        }
        
        /// <summary>
        /// Used for the test environment; the checks and the mapping follow the production parser
        /// step for step.
        /// </summary>
        private static ZTPV_KTL_1280 ParseResponse_ZTPV_KTL_1280_List_Test(si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERResponse response)
        {
            ZTPV_KTL_1280 objReturn = new ZTPV_KTL_1280();

            // Same case-sensitive "OK" check: anything else copies the result number and text
            // only.
            if (response != null && response.E_OUT != null && response.E_OUT.E_RESULT_STR == "OK")
            {
                // As in production, only the first material entry is parsed.
                objReturn = Parse_MATERIAL_ZTPV_KTL_1280_Test(response.E_OUT, response.E_OUT.MATERIAL[0]);
            }
            else
            {
                if (response != null && response.E_OUT != null)
                {
                    objReturn.E_RESULT_NUM = response.E_OUT.E_RESULT_NUM;
                    objReturn.E_RESULT_STR = response.E_OUT.E_RESULT_STR; 
                }
            }

            return objReturn;

        }

        /// <summary>
        /// Test-environment twin of the production material parser; any change to the
        /// characteristic mapping has to be made in both.
        /// </summary>
        private static ZTPV_KTL_1280 Parse_MATERIAL_ZTPV_KTL_1280_Test(si.brisalio.sapq.GETHUM._PRCSS_SF_OUT baseProperties, si.brisalio.sapq.GETHUM._PRCSS_SF_MATERIAL material)
        {
            ZTPV_KTL_1280 objReturn = new ZTPV_KTL_1280();

            try
            {
                double bruttoP = 0;
                double nettoP = 0;
                int matnrTmp = 0;
                int humberinTmp = 0;

                objReturn.E_RESULT_NUM = baseProperties.E_RESULT_NUM;
                objReturn.E_RESULT_STR = baseProperties.E_RESULT_STR;

                if (Double.TryParse(baseProperties.WEIGHTBR.ToString(), out bruttoP))
                {
                    objReturn.WEIGHTBR = bruttoP;
                }

                if (Double.TryParse(baseProperties.WEIGHTNT.ToString(), out nettoP))
                {
                    objReturn.WEIGHTNT = nettoP;
                }

                if (Int32.TryParse(material.MATNR, out matnrTmp))
                {
                    objReturn.MATNR = matnrTmp;
                }

                if (Int32.TryParse(baseProperties.HUMNUMBERIN, out humberinTmp))
                {
                    objReturn.HUMNUMBERIN = humberinTmp;
                }


                if (material.CLASS001 != null)
                {
                    foreach (si.brisalio.sapq.GETHUM._PRCSS_SF_MAT_CLASS_001 c in material.CLASS001)
                    {
                        if (c.NAME == "ZTPV_KTL_1280")
                        {
                            foreach (si.brisalio.sapq.GETHUM._PRCSS_SF_CHARACT c1 in c.CHARACT)
                            {

                                switch (c1.NAME)
                                {
                                    case "K_001_128300_LAKIRANJE":
                                        objReturn.K_001_128300_LAKIRANJE = c1.VALUE;
                                        break;
                                    case "K_028_128300_ROBOT":
                                        objReturn.K_028_128300_ROBOT = c1.VALUE;
                                        break;
                                    case "K_037_128300_JEDKANJE":
                                        objReturn.K_037_128300_JEDKANJE = c1.VALUE;
                                        break;
                                    case "K_046_128300_RAZMASCEVANJE1":
                                        objReturn.K_046_128300_RAZMASCEVANJE1 = c1.VALUE;
                                        break;
                                    case "K_055_128300_RAZMASCEVANJE2":
                                        objReturn.K_055_128300_RAZMASCEVANJE2 = c1.VALUE;
                                        break;
                                    case "K_064_128300_TEMPERATURA":
                                        // Parsed with the invariant culture; a bad value throws
                                        // and is caught below.
                                        objReturn.K_064_128300_TEMPERATURA = Double.Parse(c1.VALUE, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                        break;
                                    case "K_073_128300_ULTRAZVOK2":
                                        objReturn.K_073_128300_ULTRAZVOK2 = c1.VALUE;
                                        break;
                                    case "K_082_128300_ULTRAZVOK3":
                                        objReturn.K_082_128300_ULTRAZVOK3 = c1.VALUE;
                                        break;
                                    case "K_091_128300_ULTRAZVOK9":
                                        objReturn.K_091_128300_ULTRAZVOK9 = c1.VALUE;
                                        break;
                                    case "K_100_128300_IZPIHOVANJE":
                                        objReturn.K_100_128300_IZPIHOVANJE = c1.VALUE;
                                        break;
                                    case "K_109_128300_SOBE":
                                        objReturn.K_109_128300_SOBE = c1.VALUE;
                                        break;
                                    case "K_118_128300_SPUSCANJE":
                                        objReturn.K_118_128300_SPUSCANJE = c1.VALUE;
                                        break;
                                    case "K_127_128300_ODCEJANJE":
                                        objReturn.K_127_128300_ODCEJANJE = c1.VALUE;
                                        break;
                                    case "K_136_128300_UPOCASNITEV":
                                        objReturn.K_136_128300_UPOCASNITEV = c1.VALUE;
                                        break;
                                    case "K_145_128300_OSCILACIJA":
                                        objReturn.K_145_128300_OSCILACIJA = c1.VALUE;
                                        break;
                                    case "K_154_128300_SUSENJE":
                                        objReturn.K_154_128300_SUSENJE = c1.VALUE;
                                        break;
                                    case "K_010_128300_DEBELINA":
                                        objReturn.K_010_128300_DEBELINA = c1.VALUE;
                                        break;
                                    case "K_019_128300_POVRSINA":
                                        objReturn.K_019_128300_POVRSINA = Double.Parse(c1.VALUE, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                                        break;
                                    default:
                                        //ni značilnosti
                                        break;

                                }

                            }
                        }
                    }
                }
            }
            catch (Exception exNapaka)
            {

                // The error text names this function through nameof, which tells test parse
                // failures apart from production ones in the result.
                objReturn.E_RESULT_NUM = -1;
                objReturn.E_RESULT_STR = String.Format("ERROR: {0} STACK {1} in function {2}", exNapaka.Message, exNapaka.StackTrace, nameof(Parse_MATERIAL_ZTPV_KTL_1280_Test));
            }

            return objReturn;
        }
        #endregion
    }
}
