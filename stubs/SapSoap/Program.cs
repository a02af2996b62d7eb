// Stands in for the customer's SAP system: an HTTP SOAP 1.1 server for the handling-unit services the
// connectors call (GETHUM, GETHUMCONTAINER_01, PROCESS_01, HUMOUT, SF_05_01), answering from and
// updating the unit data file. Any path is served (the settings use /sapp/... and /sapq/...), and
// every request is printed. Usage: dotnet SapSoap.dll <port> <units.json>
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace SapSoapStandIn
{
    public static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Rfc = "urn:sap-com:document:sap:rfc:functions";
        private static readonly XNamespace Mc = "urn:sap-com:document:sap:soap:functions:mc-style";
        private static readonly object FileLock = new object();
        private static string dataFile;

        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: dotnet SapSoap.dll <port> <units.json>");
                return 2;
            }
            dataFile = Path.GetFullPath(args[1]);
            new UnitFile(dataFile);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                // SAP asks for Basic credentials first; the client then repeats the call with them.
                string authorization = context.Request.Headers["Authorization"];
                if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"SAP\"");
                    response.Close();
                    return;
                }
                // Any user name and password are let through, and only the user name is kept for
                // printing. SAP itself would answer wrong credentials with another 401.
                string user = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(':')[0];
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                XElement operation = XDocument.Parse(body).Root.Element(Soap + "Body").Elements().First();
                XElement answer;
                string roof, result;
                lock (FileLock)
                {
                    UnitFile file = new UnitFile(dataFile);
                    answer = Answer(operation, file, out roof, out result);
                }
                Console.WriteLine($"{context.Request.Url.AbsolutePath} {operation.Name.LocalName} {roof} user={user} cookie={context.Request.Headers["Cookie"]} -> {result}");
                response.AddHeader("Set-Cookie", "sap-usercontext=sap-client=100; path=/");
                Write(response, 200, answer);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{context.Request.Url.AbsolutePath} fault: {ex.Message}");
                Write(response, 500, new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message)));
            }
        }

        private static void Write(HttpListenerResponse response, int status, XElement answer)
        {
            XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", answer));
            byte[] bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            response.StatusCode = status;
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>Runs one operation on the units and builds its answer element.</summary>
        private static XElement Answer(XElement operation, UnitFile file, out string roof, out string result)
        {
            string In(string name) => operation.Element(name)?.Value ?? "";
            decimal Number(string name) => decimal.TryParse(In(name), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value) ? value : 0;
            string hu = In("I_HUMNUMBEREX") + In("IHumnumberex") + In("IRoofid");
            roof = hu;
            file.Units.TryGetValue(hu, out Unit unit);
            int num = 0;
            string text = "OK";
            if (unit == null)
            {
                num = 2;
                text = $"HU {roof} does not exist";
            }
            else if (operation.Name.LocalName.StartsWith("_-PRCSS_-SF_") && operation.Name.LocalName != "_-PRCSS_-SF_GETHUMCONTAINER" && In("I_PROCESSTYPE") == "")
            {
                num = 3;
                text = "Process type is missing";
            }
            XElement answer;
            switch (operation.Name.LocalName)
            {
                case "_-PRCSS_-SF_GETHUMCONTAINER":
                    if (unit != null && unit.Contents.Count == 0)
                    {
                        num = 1;
                        text = $"HU {roof} holds no material";
                    }
                    answer = new XElement(Rfc + "_-PRCSS_-SF_GETHUMCONTAINER.Response", new XAttribute(XNamespace.Xmlns + "n0", Rfc),
                        new XElement("E_OUT", new XElement("E_RESULT_NUM", num), new XElement("E_RESULT_STR", text),
                            new XElement("HUMNUMBERIN", unit?.Humnumberin), new XElement("WEIGHTBR", D(unit?.Weightbr)), new XElement("WEIGHTNT", D(unit?.Weightnt)),
                            new XElement("MATERIAL", num != 0 ? null : unit.Contents.Select(c => new XElement("item", new XElement("MATNR", c.Matnr),
                                new XElement("CLASS001", new XElement("item", new XElement("NAME", "ZTPV_KTL_1280"),
                                    new XElement("CHARACT", c.Characteristics.Select(k => new XElement("item", new XElement("NAME", k.Key), new XElement("VALUE", k.Value)))))))))));
                    break;
                case "_-prcss_-sfGethumcontainer01":
                    answer = new XElement(Mc + "_-prcss_-sfGethumcontainer01Response", new XAttribute(XNamespace.Xmlns + "n0", Mc),
                        new XElement("EOut", new XElement("EResultNum", num), new XElement("EResultStr", text),
                            new XElement("Reqdatetime1", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), new XElement("Reqdatetime2", ""),
                            new XElement("EHuDetails", num != 0 ? null : unit.Contents.Select(c => HuDetail(hu, unit, c)))));
                    break;
                case "_-PRCSS_-SF_PROCESS_01":
                    if (num == 0)
                    {
                        unit.Location = In("I_LOCTO") != "" ? In("I_LOCTO") : unit.Location;
                        unit.Bookings.Add(In("I_PROCESSTYPE"));
                        file.Save();
                    }
                    answer = new XElement(Rfc + "_-PRCSS_-SF_PROCESS_01.Response", new XAttribute(XNamespace.Xmlns + "n0", Rfc),
                        new XElement("E_RESULT_NUM", num), new XElement("E_RESULT_STR", text));
                    break;
                case "_-prcss_-sf05":
                    // Press output: the quantity of the material goes into the unit, in the given bin.
                    if (num == 0 && Number("IQty") <= 0)
                    {
                        num = 3;
                        text = "Quantity must be positive";
                    }
                    else if (num == 0)
                    {
                        Content content = unit.Contents.FirstOrDefault(c => c.Matnr == In("IMaterial") && c.Bin == In("ILgpla"));
                        if (content == null)
                        {
                            // A new inner unit (ME) gets the next number after the highest one in the file.
                            long me = file.Units.Values.SelectMany(u => u.Contents).Select(c => long.TryParse(c.Humnumberin, out long n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
                            content = new Content() { Humnumberin = me.ToString(), Matnr = In("IMaterial"), Bin = In("ILgpla") };
                            unit.Contents.Add(content);
                        }
                        content.Quantity += Number("IQty");
                        file.Save();
                    }
                    answer = new XElement(Mc + "_-prcss_-sf05Response", new XAttribute(XNamespace.Xmlns + "n0", Mc),
                        new XElement("EResultNum", num), new XElement("EResultStr", text));
                    break;
                case "_-PRCSS_-SF_05_01":
                    // Without a material the unit goes onto the stacker of the workcenter; with one, the
                    // quantity is consumed from the unit's content of that material (and ME, when given).
                    if (num == 0 && In("I_MATNR") == "")
                    {
                        unit.Location = In("I_WORKCENTER") != "" ? In("I_WORKCENTER") : unit.Location;
                        unit.Bookings.Add(In("I_PROCESSTYPE"));
                        file.Save();
                    }
                    else if (num == 0)
                    {
                        Content content = unit.Contents.FirstOrDefault(c => c.Matnr == In("I_MATNR") && (In("I_HUMNUMBERIN") == "" || c.Humnumberin == In("I_HUMNUMBERIN")));
                        if (content == null || Number("I_QTY") < 0 || content.Quantity < Number("I_QTY"))
                        {
                            num = content == null ? 4 : 1;
                            text = content == null ? $"Material {In("I_MATNR")} is not in HU {roof}" : $"Quantity {In("I_QTY")} is not available in HU {roof}";
                        }
                        else
                        {
                            content.Quantity -= Number("I_QTY");
                            unit.Bookings.Add(In("I_PROCESSTYPE"));
                            file.Save();
                        }
                    }
                    answer = new XElement(Rfc + "_-PRCSS_-SF_05_01.Response", new XAttribute(XNamespace.Xmlns + "n0", Rfc),
                        new XElement("RESPONSE", new XElement("RESULT_NUM", num), new XElement("RESULT_STR", text)));
                    break;
                default:
                    throw new InvalidOperationException("Unknown operation " + operation.Name);
            }
            result = $"{num} {text}";
            return answer;
        }

        private static XElement HuDetail(string roof, Unit unit, Content c)
        {
            return new XElement("item", new XElement("Humnumberex", roof), new XElement("Humnumberin", c.Humnumberin), new XElement("Roofnumber", roof),
                new XElement("Quantity", D(c.Quantity)), new XElement("Uom", c.Uom), new XElement("Weightuom", unit.Weightuom),
                new XElement("Weightbr", D(unit.Weightbr)), new XElement("Weightnt", D(unit.Weightnt)),
                new XElement("Material", new XElement("item", new XElement("Matnr", c.Matnr), new XElement("Maktx", c.Maktx),
                    new XElement("Class001",
                        new XElement("item", new XElement("Name", "ZTPV_KTL_1280"), new XElement("Charact", c.Characteristics.Select(k => Charact(k.Key, k.Value)))),
                        new XElement("item", new XElement("Name", "PROCESS_HISTORY"), new XElement("Charact", unit.Bookings.Select(b => Charact("PROCESSTYPE", b))))))));
        }

        private static XElement Charact(string name, string value)
        {
            return new XElement("item", new XElement("Name", name), new XElement("Description", ""), new XElement("Value", value), new XElement("Uom", ""), new XElement("Type", "CHAR"));
        }

        private static string D(decimal? value) => (value ?? 0).ToString(CultureInfo.InvariantCulture);
    }
}
