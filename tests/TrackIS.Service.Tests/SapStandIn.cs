using System.Diagnostics;
using System.Text.Json;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// Starts the SAP SOAP stand-in (stubs/SapSoap) on a free loopback port with its own units file, and
    /// points a running service's production (sapp) and test (sapq) SAP endpoints at it.
    /// </summary>
    public sealed class SapStandIn : IDisposable
    {
        public readonly int Port = RunningService.FreePort();
        public readonly string DataFile;
        public readonly List<string> Output = new List<string>();
        private readonly Process process;

        public SapStandIn(string folder, string units)
        {
            DataFile = Path.Combine(folder, $"sap-units-{Port}.json");
            File.WriteAllText(DataFile, units);
            string dll = Path.Combine(RunningService.RepoRoot, "stubs", "SapSoap", "bin", RunningService.Configuration, "net10.0", "SapSoap.dll");
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {Port} \"{DataFile}\"") { RedirectStandardOutput = true });
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
            process.BeginOutputReadLine();
            for (int i = 0; i < 300 && !Printed("listening"); i++)
            {
                Thread.Sleep(100);
            }
        }

        public bool Printed(string text)
        {
            lock (Output) return Output.Any(line => line.Contains(text));
        }

        /// <summary>Writes the service's appsettings.json; the SAP client reads it at every call.</summary>
        public void PointServiceAt(RunningService service)
        {
            var keys = new Dictionary<string, string>();
            foreach (string system in new[] { "sapp", "sapq" })
            {
                foreach (string endpoint in new[] { "GETHUM_PRCSSSFMODEL", "MOVE_PRCSSSFMODEL", "GETHUM_MultiHU_PRCSSSFGETHUMCONTAINER01", "HUMOUT_PRCSSSF05", "SF_05_01_SVC_PRCSSSF0501" })
                {
                    keys[$"RenvoMex_Connector_Processi_BRISALIO_si_brisalio_{system}_{endpoint}"] = $"http://127.0.0.1:{Port}/{system}/{endpoint}";
                }
            }
            File.WriteAllText(Path.Combine(service.Folder, "service", "appsettings.json"), JsonSerializer.Serialize(keys));
        }

        /// <summary>The unit as the stand-in's data file holds it now.</summary>
        public JsonElement Unit(string roof)
        {
            return JsonDocument.Parse(File.ReadAllText(DataFile)).RootElement.GetProperty(roof);
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(5000);
            }
        }
    }
}
