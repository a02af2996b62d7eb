/*
 * Sorts reader and camera events into read-point storage, output events and notices to connected
 * manager clients, and starts the web host that runs the service. StoreTagData files each tag read
 * under every read point mapped to the reporting host and antenna port.
 * Event_AnalyseResultReceived takes a finished analysis from an RFID or Zebra camera source and
 * clears that read point's one-shot scan-only and manual-trigger flags. It reports the result to
 * managers, then either generates output events or broadcasts a NO READ web event. Hit-count and
 * GPI events are posted as JSON to each manager URI not yet marked unresponsive, and failing URIs
 * are collected for RemoveUnresponsiveClients. Main loads settings before building the logger and
 * host, because both read CommonVariables.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.OpenApi.Models;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.MSSqlServer;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;
using System.Collections.Concurrent;
using System.ServiceProcess;
using TrackIS.DataModel;
using TrackIS.Service.CustomEventArgs;
using TrackIS.Service.Domain;
using TrackIS.Service.Net.Domain;
using TrackIS.SharedMethods;
using S7.Net;
using System.Diagnostics.Eventing.Reader;
using System.Net;
using System.Text;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Threading.Channels;
using System.Text.Json;
using static TrackIS.Service.Domain.RFIDReadDataStorage;
using System.Net.NetworkInformation;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using System.Threading.RateLimiting;
using Microsoft.Extensions.Localization;
using Opc.Ua;
using System.Security.Cryptography;
using System.Text.Json.Serialization;
using TrackIS.Connector.Jalrofen.BRISALIO.Net;
using TrackIS.Connector.BRISALIO.Pralnica.In.Prese.Net;
using TrackIS.Connector.BRISALIO.PralnaLinija.Torronix;

namespace TrackIS.Service.Net
{
    public partial class TrackISWindowsService : BackgroundService
    {
        private void StoreTagData(String hostName, UInt16 antennaPhysicalPort, String tagID, SByte peakRSSI)
        {
            // One antenna can feed several read points, each with its own discriminator, so every
            // matching mapping gets the read. An empty match stores nothing and never takes the
            // lock.
            List<ReadPointIdAndDiscrimination> readPointsToStore = readPointIdAndDiscriminationsList.Where(item => (item.hostName == hostName) && (item.antennaPhysicalPort == antennaPhysicalPort)).ToList();

            if (readPointsToStore.Count > 0)
            {
                // Storage writes share synchronization_locker with the reads-per-second map in
                // Event_HitCountResultReceived.
                lock (synchronization_locker)
                {
                    foreach (var item in readPointsToStore)
                    {
                        // The entry's own IsDataCollectionTriggered() result is passed in with the
                        // read. The indexer throws if a mapped readPointId has no storage entry.
                        RFIDReadDataStorageObject.storage[item.readPointId].StoreData(tagID, peakRSSI, item.discrimanate, RFIDReadDataStorageObject.storage[item.readPointId].IsDataCollectionTriggered(), antennaPhysicalPort);
                        // The hit is counted per discriminator, after the data is stored.
                        RFIDReadDataStorageObject.storage[item.readPointId].ReadPointHitCount(item.discrimanate);
                    }
                }
            }
        }

        private void Event_AnalyseResultReceived(object? sender, TagAnalysisEventArgs e)
        {

            // Both values stay -1 when the sender is neither an RFIDData nor a ZebraFSCamera. With
            // a non-null e, such a sender matches neither branch below, and nothing is sent.
            int idReadPoint = -1;
            int sourceTriggerId = -1;

            if (sender is RFIDData tagDataEntry)
            {
                idReadPoint = tagDataEntry.ReadPointId;
                sourceTriggerId = tagDataEntry.SourceInputTriggerId;
            }
            else if(sender is TrackIS.Service.Net.Domain.ZebraFSCameraStorage.ZebraFSCamera zebraEntry)
            {
                idReadPoint = zebraEntry.ReadPointId;
                sourceTriggerId = zebraEntry.SourceInputTriggerId;
            }

            // A null e only produces a bare message carrying the read point id.
            if (e != null)
            {
                List<TAGAnalyseResult> result = e.Results;

                if (sender is RFIDData)
                {
                    // Clean up flags for this read point
                    bool isScanOnly;
                    bool isManualTrigger;
                    // Remove returns whether the flag was set, so reading and clearing happen in
                    // one step under _scanOnlyLock. Each flag therefore affects only the next
                    // result. Both flags are cleared even when scan-only wins the prefix.
                    lock (_scanOnlyLock)
                    {
                        isScanOnly = _scanOnlyReadPoints.Remove(idReadPoint);
                        isManualTrigger = _manualTriggerReadPoints.Remove(idReadPoint);
                    }

                    string prefix = isScanOnly ? "[SCAN ONLY] " : isManualTrigger ? "[MANUAL TRIGGER] " : "";
                    // Each EPC is shown by its validTAGS name if it has one. Otherwise it shows as
                    // "Invalid TAG" when the read point keeps validated tags only, or as the raw
                    // EPC. For example, an unknown EPC shows as "Invalid TAG" on a validated-only
                    // point and as itself on any other point.
                    SendMessageToManagers(String.Format("{0}Prejet rezultat na bralni točki {1} -> Rezultat:{2}", prefix, idReadPoint, String.Join(",", result.Select(item => validTAGS.ContainsKey(item.TagEPC) ? validTAGS[item.TagEPC] : RFIDReadDataStorageObject.storage[idReadPoint].ValidatedTagsOnly ? "Invalid TAG" : item.TagEPC).ToList())));
                    if (!isScanOnly)
                    {
                        // Forward manual-trigger flag as the trigger source override
                        string overrideSource = isManualTrigger ? "MANUAL_TRIGGER" : null;

                        // With tags the first flag is false. With none it is true, and a NO READ
                        // web event is also broadcast. The RFID path passes true as the second
                        // flag.
                        if (result.Count > 0)
                        {
                            GenerateOutputEvents(idReadPoint, sourceTriggerId, result, false, true, false, overrideSource);
                        }
                        else
                        {
                            GenerateOutputEvents(idReadPoint, sourceTriggerId, result, true, true, false, overrideSource);
                            BroadcastNoReadWebEvent(idReadPoint, overrideSource);
                        }
                    }
                    else
                    {
                        // Scan-only: process reads but tag them as SCAN_ONLY
                        if (result.Count > 0)
                            GenerateOutputEvents(idReadPoint, sourceTriggerId, result, false, false, true, "SCAN_ONLY");
                        else
                            BroadcastNoReadWebEvent(idReadPoint, "SCAN_ONLY");
                    }
                }
                else if (sender is TrackIS.Service.Net.Domain.ZebraFSCameraStorage.ZebraFSCamera)
                {
                    bool isScanOnly;
                    bool isManualTrigger;
                    lock (_scanOnlyLock)
                    {
                        isScanOnly = _scanOnlyReadPoints.Remove(idReadPoint);
                        isManualTrigger = _manualTriggerReadPoints.Remove(idReadPoint);
                    }

                    string prefix = isScanOnly ? "[SCAN ONLY] " : isManualTrigger ? "[MANUAL TRIGGER] " : "";
                    // Camera results are listed by raw TagEPC, without the validTAGS name lookup
                    // used for RFID.
                    SendMessageToManagers(String.Format("{0}Prejet rezultat na bralni točki {1} (Zebra Camera) -> Rezultat:{2}", prefix, idReadPoint, String.Join(",", result.Select(item => item.TagEPC).ToList())));
                    if (!isScanOnly)
                    {
                        string overrideSource = isManualTrigger ? "MANUAL_TRIGGER" : null;

                        // Camera success depends on no result having Error set, not on the count.
                        // An empty result list therefore takes the success path with zero tags.
                        if (e.Results.Any(item => item.Error) == false)
                        {
                            // Unlike the RFID path, the second flag is false for camera results.
                            GenerateOutputEvents(idReadPoint, sourceTriggerId, result, false, false, false, overrideSource);
                        }
                        else
                        {
                            GenerateOutputEvents(idReadPoint, sourceTriggerId, result, true, false, false, overrideSource);
                            BroadcastNoReadWebEvent(idReadPoint, overrideSource);
                        }
                    }
                    else
                    {
                        if (e.Results.Any(item => item.Error) == false)
                            GenerateOutputEvents(idReadPoint, sourceTriggerId, result, false, false, true, "SCAN_ONLY");
                        else
                            BroadcastNoReadWebEvent(idReadPoint, "SCAN_ONLY");
                    }
                }
            }
            else
            {
                SendMessageToManagers(String.Format("Prejet rezultat na bralni točki {0}", idReadPoint));
            }
        }

        /// <summary>
        /// Broadcasts a NO READ web event for a read point that completed a trigger cycle without decoding any tags.
        /// </summary>
        private void BroadcastNoReadWebEvent(int idReadPoint, string triggerSource)
        {
            try
            {
                // A new context is opened per call, with its connection string replaced by the
                // configured one. The name falls back to an empty string when no read_point row
                // matches.
                string readPointName = "";
                using (var dbEntities = new TrackIS_Entities())
                {
                    dbEntities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
                    readPointName = dbEntities.read_point.FirstOrDefault(rp => rp.id == idReadPoint)?.name ?? "";
                }

                // The first reader host mapped to this read point is used, or an empty string if
                // none is mapped.
                string readerHostName = readPointIdAndDiscriminationsList
                    .Where(r => r.readPointId == idReadPoint)
                    .Select(r => r.hostName)
                    .FirstOrDefault() ?? "";

                // Populate diagnostics info for the no-read event
                TriggerDiagnosticsReport? diag = null;
                // Diagnostics exist only for read points with an RFIDReadDataStorage entry. Other
                // read points broadcast with a null report.
                if (RFIDReadDataStorageObject?.storage != null && RFIDReadDataStorageObject.storage.ContainsKey(idReadPoint))
                {
                    diag = RFIDReadDataStorageObject.storage[idReadPoint].LastDiagnosticsReport;
                }

                if (diag != null)
                {
                    // The map is rebuilt from every mapping on the same reader host, skipping
                    // those with no antenna port. Each port keeps the first read point name in its
                    // group. For example, mappings on ports 1, 1 and 2 give two entries. The
                    // stored report object itself is changed.
                    diag.AntennaReadpointMap = readPointIdAndDiscriminationsList
                        .Where(r => r.hostName == readerHostName && r.antennaPhysicalPort.HasValue)
                        .GroupBy(r => r.antennaPhysicalPort!.Value)
                        .ToDictionary(g => g.Key, g => g.First().readPointName ?? "");
                }

                // "[]" is the empty tag list carried by a NO READ entry.
                _webEventBroadcaster.Broadcast(new WebEventEntry(DateTime.Now, readPointName, "NO READ", "[]", TriggerSource: triggerSource,
                    ReadPointId: idReadPoint, ReaderHostName: readerHostName, DiagnosticsReport: diag));
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and swallowed, so the caller's output handling
                // continues.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), String.Format("Failed to broadcast NO READ web event for readpoint {0}: {1}", idReadPoint, ex.Message), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning, null);
            }
        }

        private void Event_HitCountResultReceived(object sender, TagHitCountEventArgs e)
        {
            // The latest count per reader host and read point overwrites the previous one. An
            // empty host name skips this table, but the event is still forwarded.
            if (!string.IsNullOrEmpty(e.ReaderHostName))
            {
                lock (synchronization_locker)
                {
                    if (!_readerReadPointReadsPerSec.ContainsKey(e.ReaderHostName))
                        _readerReadPointReadsPerSec[e.ReaderHostName] = new Dictionary<int, int>();
                    _readerReadPointReadsPerSec[e.ReaderHostName][e.ReadPointId] = e.Count;
                }
            }

            // Iterating a ToList copy lets the connection list change without breaking the loop.
            foreach (Uri item in trackISManagerActiveRESTConnections.ToList())
            {
                try
                {
                    if (!unresponsiveURIs.Contains(item))
                    {
                        StringContent queryString = new StringContent("");

                        try
                        {

                            // A serialization failure is rethrown as a plain Exception and caught
                            // below, which marks this URI unresponsive even though it never
                            // received a request.
                            queryString = new StringContent(System.Text.Json.JsonSerializer.Serialize(e), Encoding.UTF8, "application/json");
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(String.Format("Error serializing HitCountResult (Event_HitCountResultReceived) {0} {1} {2} {3} ", ex.Message, DateTime.Now, Dns.GetHostName(), CommonVariables.Instance.ServicePort));
                        }

                        // The PostAsync task is handed to FireForgetNotifyManager without being
                        // awaited here. The catch below sees only exceptions raised while starting
                        // the call.
                        FireForgetNotifyManager(item, httpClient.PostAsync(item + "/TrackIS_Manager/SendHitStatisticToManager", queryString));
                    }
                }
                catch (Exception ex)
                {
                    // Additions to unresponsiveURIs take the manager-clients lock. The Contains
                    // check above runs without it.
                    lock (synchronization_locker_for_manager_clients)
                    {
                        unresponsiveURIs.Add(item);
                    }

                    if (ex is AggregateException)
                    {
                        // Each inner exception is logged separately, all with the outer
                        // exception's message.
                        foreach (var exException in ((AggregateException)ex).InnerExceptions)
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), String.Format("TrackIS Manager client unresponsive! (Event_HitCountResultReceived) {0} {1} {2} {3} ", ex.Message, DateTime.Now, Dns.GetHostName(), CommonVariables.Instance.ServicePort), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, exException);
                        }
                    }
                    else
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), String.Format("TrackIS Manager client unresponsive! (Event_HitCountResultReceived) {0} {1} {2} {3} ", ex.Message, DateTime.Now, Dns.GetHostName(), CommonVariables.Instance.ServicePort), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, ex);
                    }
                }

                // The cleanup runs once per URI inside the loop, not once after it.
                RemoveUnresponsiveClients(unresponsiveURIs);
            }
        }

        private void Event_GPIStatusReceived(object sender, ReaderGPIStateEventArgs e)
        {

            // Uses the same snapshot, skip and mark-unresponsive pattern as the hit-count handler,
            // posting to SendGPIStatusToManager.
            foreach (Uri item in trackISManagerActiveRESTConnections.ToList())
            {
                try
                {
                    if (!unresponsiveURIs.Contains(item))
                    {
                        StringContent queryString = new StringContent("");

                        try
                        {
                            queryString = new StringContent(System.Text.Json.JsonSerializer.Serialize(e), Encoding.UTF8, "application/json");
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(String.Format("Error serializing GPIStatusReceived (Event_GPIStatusReceived) {0} {1} {2} {3} ", ex.Message, DateTime.Now, Dns.GetHostName(), CommonVariables.Instance.ServicePort));
                        }

                        FireForgetNotifyManager(item, httpClient.PostAsync(item + "/TrackIS_Manager/SendGPIStatusToManager", queryString));
                    }
                }
                catch (Exception ex)
                {
                    lock (synchronization_locker_for_manager_clients)
                    {
                        unresponsiveURIs.Add(item);
                    }

                    if (ex is AggregateException)
                    {
                        foreach (var exException in ((AggregateException)ex).InnerExceptions)
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), String.Format("TrackIS Manager client unresponsive! (Event_GPIStatusReceived) {0} {1} {2} {3} ", ex.Message, DateTime.Now, Dns.GetHostName(), CommonVariables.Instance.ServicePort), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, exException);
                        }
                    }
                    else
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), String.Format("TrackIS Manager client unresponsive! (Event_GPIStatusReceived) {0} {1} {2} {3} ", ex.Message, DateTime.Now, Dns.GetHostName(), CommonVariables.Instance.ServicePort), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, ex);
                    }
                }

                RemoveUnresponsiveClients(unresponsiveURIs);
            }
        }
    }

    /// <summary>
    /// Entry point: reads the settings, then hosts the service (a Windows service there, a console
    /// host elsewhere) with its REST controllers, Swagger and the MCP tools on ServiceIP:ServicePort.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// A single instance is created in Main and handed to the host, so other code can reach the
        /// running service through this field.
        /// </summary>
        internal static TrackISWindowsService _trackIsService;

        public static void Main(string[] args)
        {
            // Settings must load first, because the log sink's connection string and the Kestrel
            // address come from CommonVariables.
            TrackISWindowsService.LoadServiceSettings();
            // Registers the SqlClient provider under its invariant name so DbProviderFactories
            // lookups by that name succeed.
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlClientFactory.Instance);

            // The Properties and MessageTemplate standard columns are dropped, so system_log rows
            // store neither.
            ColumnOptions columnOptions = new ColumnOptions();
            columnOptions.Store.Remove(StandardColumn.Properties);
            columnOptions.Store.Remove(StandardColumn.MessageTemplate);
            // Information and above are logged, except ASP.NET Core's own categories, which are
            // raised to Warning.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .MinimumLevel.Override("Microsoft.AspNetCore", LogEventLevel.Warning)
                .WriteTo.MSSqlServer(CommonVariables.Instance.ConnectionString, new MSSqlServerSinkOptions { TableName = "system_log" }, columnOptions: columnOptions)
                .CreateLogger();

            _trackIsService = new TrackISWindowsService();

            // Setting the content root to the executable's folder makes file resolution
            // independent of the working directory a service is started with.
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            // UseWindowsService only takes effect when running under the Windows service manager,
            // so the same binary also runs as a console host.
            builder.Host.UseWindowsService();
            builder.Host.UseSerilog();
            // Kestrel listens only on the configured address and port. IPAddress.Parse throws on a
            // malformed ServiceIP, and startup stops.
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Parse(CommonVariables.Instance.ServiceIP), CommonVariables.Instance.ServicePort));
            // IncludeFields lets System.Text.Json serialize and bind public fields as well as
            // properties in controller payloads.
            builder.Services.AddControllers().AddJsonOptions(options => options.JsonSerializerOptions.IncludeFields = true);
            builder.Services.AddSwaggerGen(options =>
            {
                options.SwaggerDoc("v1", new OpenApiInfo { Title = "TrackIS Service", Version = "v1" });
                options.DocumentFilter<TrackIS.Service.Net.Communication.HideInSwaggerDocumentFilter>();
            });
            builder.Services.AddMcpServer().WithHttpTransport().WithTools<TrackIS.Service.Net.Communication.McpTools.SystemLogTool>();
            // Registering the existing instance, rather than a type, makes the host run the object
            // stored in _trackIsService.
            builder.Services.AddHostedService(_ => _trackIsService);

            WebApplication app = builder.Build();
            app.UseSwagger();
            app.UseSwaggerUI();
            app.MapControllers();
            // The MCP tools are served over HTTP under the /mcp path.
            app.MapMcp("/mcp");

            try
            {
                app.Run();
            }
            finally
            {
                // Flushing in finally writes any buffered log events to SQL Server even when Run
                // throws.
                Log.CloseAndFlush();
            }
        }
    }
}
