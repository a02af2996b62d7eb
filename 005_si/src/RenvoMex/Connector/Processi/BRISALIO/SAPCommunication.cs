using Microsoft.Extensions.Configuration;
using si.brisalio.sapp.GETHUM;
using si.brisalio.sapp.MOVE;
using System.Globalization;
using System.Net;
using System.ServiceModel;
using RenvoMex.SharedMethods;
using RenvoMex.SharedMethods.Domain.SAP;

namespace RenvoMex.Connector.Processi.BRISALIO
{
    public class SAPCommunication
    {
        private string username;
        private string password;

        private bool runInProduction;

        private IConfigurationRoot configuration = null;

        public SAPCommunication(string username, string password, bool runInProduction)
        {

            this.username = username;
            this.password = password;
            
            this.runInProduction = runInProduction;

            var builder = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", optional: true, reloadOnChange: true);
            IConfigurationRoot configuration = builder.Build();

        }

        public async Task<ZTPV_KTL_1280> GetRoofInfo(string roof)
        {
            ZTPV_KTL_1280 response_ztpv_ktl_1280 = new ZTPV_KTL_1280();
            var builder = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", optional: true, reloadOnChange: true);
            IConfigurationRoot configuration = builder.Build();

            try
            {
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.AllowCookies = true;
                binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;

                if (runInProduction)
                {
                    EndpointAddress endpointAddress = new EndpointAddress(configuration["RenvoMex_Connector_Processi_BRISALIO_si_brisalio_sapp_GETHUM_PRCSSSFMODEL"]);

                    si.brisalio.sapp.GETHUM._PRCSS_SF_MODELClient client = new si.brisalio.sapp.GETHUM._PRCSS_SF_MODELClient(binding, endpointAddress);

                    client.ClientCredentials.UserName.UserName = username;
                    client.ClientCredentials.UserName.Password = password;
                    CookieContainer cookieContainer = new CookieContainer();
                    Cookie cookie = new Cookie(client.Endpoint.Address.Uri.ToString(), "sap-usercontext = sap-client=100");
                    cookieContainer.Add(client.Endpoint.Address.Uri, cookie);
                    client.InnerChannel.GetProperty<IHttpCookieContainerManager>().CookieContainer = cookieContainer;

                    var response = await client._PRCSS_SF_GETHUMCONTAINERAsync(new si.brisalio.sapp.GETHUM._PRCSS_SF_GETHUMCONTAINER()
                    {
                        I_HUMNUMBERIN = "",
                        I_HUMNUMBEREX = roof,
                        I_LANGUAGE = "",
                        I_PROCESSTIMESTAMP1 = 0,
                        I_PROCESSTYPE = ""
                    });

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

                    return ParseResponse_ZTPV_KTL_1280_List_Test(response._PRCSS_SF_GETHUMCONTAINERResponse);
                }
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), 
                    string.Format("ERROR:{0} STACK TRACE:{1} ( GetRoofInfo )", 
                        exNapaka.Message, 
                        exNapaka.StackTrace), 
                    CommonVariables.Instance.ProgramVersion,
                    Serilog.Events.LogEventLevel.Error);

                response_ztpv_ktl_1280 = new ZTPV_KTL_1280() { E_RESULT_STR = exNapaka.Message};
            }

            return response_ztpv_ktl_1280;
        }

        public async Task<SAPMoveResponse> RunSAPMoveProcess(string roof, string process, string moveToLoc, string sub_process)
        {
            SAPMoveResponse response = new SAPMoveResponse() {E_RESULT_STR = "DUMMY", E_RESULT_NUM = -1 };

            try
            {
                var builder = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", optional: true, reloadOnChange: true);
                IConfigurationRoot configuration = builder.Build();

                BasicHttpBinding binding = new BasicHttpBinding();
                binding.AllowCookies = true;
                binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;

                if (runInProduction)
                {
                    EndpointAddress endpointAddress = new EndpointAddress(configuration["RenvoMex_Connector_Processi_BRISALIO_si_brisalio_sapp_MOVE_PRCSSSFMODEL"]);

                    si.brisalio.sapp.MOVE._PRCSS_SF_PROCESS_01Client client = new si.brisalio.sapp.MOVE._PRCSS_SF_PROCESS_01Client(binding, endpointAddress);

                    client.ClientCredentials.UserName.UserName = username;
                    client.ClientCredentials.UserName.Password = password;
                    CookieContainer cookieContainer = new CookieContainer();
                    Cookie cookie = new Cookie(client.Endpoint.Address.Uri.ToString(), "sap-usercontext = sap-client=100");
                    cookieContainer.Add(client.Endpoint.Address.Uri, cookie);
                    client.InnerChannel.GetProperty<IHttpCookieContainerManager>().CookieContainer = cookieContainer;

                    si.brisalio.sapp.MOVE._PRCSS_SF_PROCESS_01Response1 return01 = await client._PRCSS_SF_PROCESS_01Async(new si.brisalio.sapp.MOVE._PRCSS_SF_PROCESS_011()
                    {
                        I_HUMNUMBERIN = "",
                        I_HUMNUMBEREX = roof,
                        I_HUMQTY = 0,
                        I_LOC = "",
                        I_ORDERNUM = "",
                        I_PROCESSTYPE = process,
                        I_LOCTO = "",
                        I_LOCFROM = ""
                    });

                    if(return01._PRCSS_SF_PROCESS_01Response.E_RESULT_NUM == 0 && !String.IsNullOrEmpty(sub_process))
                    {
                        si.brisalio.sapp.MOVE._PRCSS_SF_PROCESS_01Response1 return02 = await client._PRCSS_SF_PROCESS_01Async(new si.brisalio.sapp.MOVE._PRCSS_SF_PROCESS_011()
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
                else
                {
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
                        I_LOCTO = "",
                        I_LOCFROM = ""
                    });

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

                response = new SAPMoveResponse() {
                     E_RESULT_STR = string.Format("Error executing RunSAPMoveProcess. ERROR: {0}  Stack trace: {1}", exNapaka.Message, exNapaka.StackTrace),
                     E_RESULT_NUM = -1
                };
            }

            return response;
        }

        #region .: Private Methods :.
        private static ZTPV_KTL_1280 ParseResponse_ZTPV_KTL_1280_List_Production(si.brisalio.sapp.GETHUM._PRCSS_SF_GETHUMCONTAINERResponse response)
        {
            ZTPV_KTL_1280 objReturn = new ZTPV_KTL_1280();

            if (response != null && response.E_OUT != null && response.E_OUT.E_RESULT_STR == "OK")
            {
                objReturn = Parse_MATERIAL_ZTPV_KTL_1280_Production(response.E_OUT, response.E_OUT.MATERIAL[0]);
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

        private static ZTPV_KTL_1280 Parse_MATERIAL_ZTPV_KTL_1280_Production(si.brisalio.sapp.GETHUM._PRCSS_SF_OUT baseProperties, si.brisalio.sapp.GETHUM._PRCSS_SF_MATERIAL material)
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
                    foreach(si.brisalio.sapp.GETHUM._PRCSS_SF_MAT_CLASS_001 c in material.CLASS001)
                    {
                        if (c.NAME == "ZTPV_KTL_1280")
                        {
                            foreach (si.brisalio.sapp.GETHUM._PRCSS_SF_CHARACT c1 in c.CHARACT)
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
                                        objReturn.K_064_128300_TEMPERATURA = Double.Parse(c1.VALUE, System.Globalization.CultureInfo.InvariantCulture);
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
                                        objReturn.K_019_128300_POVRSINA = Double.Parse(c1.VALUE, System.Globalization.CultureInfo.InvariantCulture);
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

                objReturn.E_RESULT_NUM = -1;
                objReturn.E_RESULT_STR = String.Format("ERROR: {0} STACK {1} in function {2}", exNapaka.Message, exNapaka.StackTrace, nameof(Parse_MATERIAL_ZTPV_KTL_1280_Production));
            }

            return objReturn;
        }
        
        private static ZTPV_KTL_1280 ParseResponse_ZTPV_KTL_1280_List_Test(si.brisalio.sapq.GETHUM._PRCSS_SF_GETHUMCONTAINERResponse response)
        {
            ZTPV_KTL_1280 objReturn = new ZTPV_KTL_1280();

            if (response != null && response.E_OUT != null && response.E_OUT.E_RESULT_STR == "OK")
            {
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
                                        objReturn.K_064_128300_TEMPERATURA = Double.Parse(c1.VALUE, System.Globalization.CultureInfo.InvariantCulture);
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
                                        objReturn.K_019_128300_POVRSINA = Double.Parse(c1.VALUE, System.Globalization.CultureInfo.InvariantCulture);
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

                objReturn.E_RESULT_NUM = -1;
                objReturn.E_RESULT_STR = String.Format("ERROR: {0} STACK {1} in function {2}", exNapaka.Message, exNapaka.StackTrace, nameof(Parse_MATERIAL_ZTPV_KTL_1280_Test));
            }

            return objReturn;
        }
        #endregion
    }
}
