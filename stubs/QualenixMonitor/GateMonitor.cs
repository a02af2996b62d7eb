// Stand-in for a Qualenix gate monitor, the screen at a gate that the service's Qualenix gate
// connector (QualenixGateCommunication.SendApiCallsAsync) posts each handling-unit check to, at
// http://<registered IP>:8080/api/QualenixHUData. It listens on 127.0.0.1:<port>, answers that POST
// with 200, and prints what arrived: each unit with its state and read/unread items, and the tags
// that belong to no unit. Other requests get 404.
// Usage: dotnet QualenixMonitor.dll [port] (default 8080)
using System.Net;
using System.Text.Json;

namespace QualenixMonitor
{
    public sealed class GateMonitor : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> received = new List<string>();
        private readonly TextWriter output;

        public GateMonitor(int port, TextWriter output = null)
        {
            this.output = output ?? TextWriter.Null;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            this.output.WriteLine($"gate monitor on http://127.0.0.1:{port}/api/QualenixHUData");
            _ = Task.Run(Serve);
        }

        /// <summary>The bodies posted to /api/QualenixHUData so far, in order.</summary>
        public IReadOnlyList<string> Received { get { lock (received) return received.ToList(); } }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/api/QualenixHUData")
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    continue;
                }
                lock (received) received.Add(body);
                output.WriteLine($"{DateTime.Now:HH:mm:ss} POST /api/QualenixHUData from {context.Request.RemoteEndPoint.Address}");
                using (JsonDocument check = JsonDocument.Parse(body))
                {
                    foreach (JsonElement hu in check.RootElement.GetProperty("Items").EnumerateArray())
                    {
                        var items = hu.GetProperty("Items").EnumerateArray().Select(item => $"{item.GetProperty("Name").GetString()} {(item.GetProperty("isRead").GetBoolean() ? "read" : "UNREAD")}");
                        output.WriteLine($"  HU {hu.GetProperty("HU").GetString()} state {hu.GetProperty("State").GetInt32()} (0 green, 1 yellow, 2 red): {string.Join(", ", items)}");
                    }
                    output.WriteLine($"  tags on no HU: {string.Join(", ", check.RootElement.GetProperty("SingleTagList").EnumerateArray().Select(tag => tag.GetString()))}");
                }
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            using GateMonitor monitor = new GateMonitor(args.Length > 0 ? int.Parse(args[0]) : 8080, Console.Out);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
