// Stand-in for the Raltavan SELVIREN MES, the customer's server that the Raltavan connector
// (RaltavanCommunication) calls. It listens on 127.0.0.1:<port> and answers the two calls from a
// data file of work orders, read on every call:
//   [ { "Workplace": "LINE-1", "WorkOrderCode": "WO-24001", "Pallets": [ { "Rfid": "...", "Quantity": "40" } ] } ]
// POST /PairRfidWithWorkOrder {rfid, workplaceCode, quantity}: pairs the pallet with the work order
//   on that workplace (moved there if it was paired before), writes the file back and answers
//   {WorkOrderCode, ResultMessage}; NoWorkOrderOnWorkplace when the workplace has none.
// POST /NotifyPalletePresentAtGate {rfid}: answers {ResultMessage} OK for a paired pallet,
//   RfidNotLinked for an unknown one.
// A missing parameter is answered with MissingParameter-<name>. Every request and answer is printed.
// Usage: dotnet RaltavanMES.dll [port [workorders.json]] (default 8097)
using System.Net;
using System.Text;
using System.Text.Json;

namespace RaltavanMES
{
    public sealed class MesServer : IDisposable
    {
        public class WorkOrder
        {
            public string Workplace { get; set; }
            public string WorkOrderCode { get; set; }
            public List<Pallet> Pallets { get; set; } = new List<Pallet>();
        }

        public class Pallet
        {
            public string Rfid { get; set; }
            public string Quantity { get; set; }
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFile;
        private readonly TextWriter output;

        public MesServer(int port, string dataFile, TextWriter output = null)
        {
            this.dataFile = dataFile;
            this.output = output ?? TextWriter.Null;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            this.output.WriteLine($"Raltavan MES on http://127.0.0.1:{port}/, work orders from {Path.GetFullPath(dataFile)}");
            _ = Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string path = context.Request.Url.AbsolutePath;
                output.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.HttpMethod} {path} {body}");
                Dictionary<string, string> request = context.Request.HttpMethod == "POST" ? JsonSerializer.Deserialize<Dictionary<string, string>>(body) : null;
                object answer = path == "/PairRfidWithWorkOrder" && request != null ? Pair(request)
                    : path == "/NotifyPalletePresentAtGate" && request != null ? PalletAtGate(request)
                    : null;
                if (answer == null)
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    continue;
                }
                string json = JsonSerializer.Serialize(answer);
                output.WriteLine($"  -> {json}");
                context.Response.ContentType = "application/json";
                context.Response.Close(Encoding.UTF8.GetBytes(json), false);
            }
        }

        private static string Missing(Dictionary<string, string> request, params string[] names)
            => names.Where(name => string.IsNullOrEmpty(request.GetValueOrDefault(name))).Select(name => "MissingParameter-" + name).FirstOrDefault();

        private object Pair(Dictionary<string, string> request)
        {
            string missing = Missing(request, "rfid", "workplaceCode", "quantity");
            if (missing != null)
            {
                return new { WorkOrderCode = (string)null, ResultMessage = missing };
            }
            List<WorkOrder> orders = JsonSerializer.Deserialize<List<WorkOrder>>(File.ReadAllText(dataFile));
            WorkOrder order = orders.FirstOrDefault(o => o.Workplace == request["workplaceCode"]);
            if (order == null)
            {
                return new { WorkOrderCode = (string)null, ResultMessage = "NoWorkOrderOnWorkplace" };
            }
            orders.ForEach(o => o.Pallets.RemoveAll(p => p.Rfid == request["rfid"]));
            order.Pallets.Add(new Pallet { Rfid = request["rfid"], Quantity = request["quantity"] });
            File.WriteAllText(dataFile, JsonSerializer.Serialize(orders, new JsonSerializerOptions { WriteIndented = true }));
            return new { order.WorkOrderCode, ResultMessage = "OK" };
        }

        private object PalletAtGate(Dictionary<string, string> request)
        {
            string missing = Missing(request, "rfid");
            List<WorkOrder> orders = JsonSerializer.Deserialize<List<WorkOrder>>(File.ReadAllText(dataFile));
            bool linked = orders.Any(o => o.Pallets.Any(p => p.Rfid == request.GetValueOrDefault("rfid")));
            return new { ResultMessage = missing ?? (linked ? "OK" : "RfidNotLinked") };
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            using MesServer server = new MesServer(args.Length > 0 ? int.Parse(args[0]) : 8097, args.Length > 1 ? args[1] : "workorders.json", Console.Out);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
