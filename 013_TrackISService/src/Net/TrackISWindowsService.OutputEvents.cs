/*
 * Handles an event on an RFID read point: it loads the read point and its active output events
 * from the database, prepares the tag analysis results, and dispatches them to TCP/UDP, web
 * service, MQTT and plugin outputs. Plugin outputs flagged for single execution register their
 * plugin id in a shared dictionary under a lock. Results can be reduced to the best tag and merged
 * by tag name, which adds a score bonus for repeated reads. A separate entry point removes one
 * manager REST connection that matches a given IP.
 */
using Microsoft.OpenApi.Models;
using Opc.Ua;
using Opc.Ua.Client;
using S7.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.AspNetCore.StaticFiles;
using ModelContextProtocol.Server;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Microsoft.Extensions.Hosting;
using Symbol.RFID3;
using System.Threading.Channels;
using TrackIS.DataModel;
using TrackIS.SharedMethods;

namespace TrackIS.Service.Net
{
    public partial class TrackISWindowsService : BackgroundService
    {
        /// <summary>
        /// Finds the first registered manager REST connection whose absolute URI contains the given
        /// IP text and passes it to RemoveUnresponsiveClients. The loop breaks on the first match,
        /// so at most one connection is removed per call. When nothing matches, an empty list is
        /// passed.
        /// </summary>
        internal void RequestDisconnectClient(string clientIP)
        {
            try
            {
                var clientIdToRemove = new List<Uri>();

                // The lock only covers the scan. RemoveUnresponsiveClients runs after the lock is
                // released.
                lock (synchronization_locker_for_manager_clients)
                {
                    // ToList iterates a copy, so the shared collection is only read here.
                    foreach (var connection in trackISManagerActiveRESTConnections.ToList())
                    {
                        if (connection.AbsoluteUri.Contains(clientIP))
                        {
                            clientIdToRemove.Add(connection);
                            break;
                        }
                    }
                }

                RemoveUnresponsiveClients(clientIdToRemove);
            }
            catch (Exception e)
            {
                // Exceptions are logged at Information level and not rethrown, so the caller never
                // sees the failure.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), e, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);
            }
        }

        /// <summary>
        /// Works in one database context per call. It collects the active output events for the
        /// matching read-point events, stops with a warning if none exist, and filters and merges
        /// the results according to the read point's flags. It then runs movement handling and
        /// dispatches to the senders. TCP/UDP and web service outputs are skipped when webEventOnly
        /// is set. MQTT and plugin outputs always run. A null results list is passed to the senders
        /// unchanged.
        /// </summary>
        private void GenerateOutputEvents(int idReadPoint, int sourceInputEvent, List<TAGAnalyseResult> results, bool negativeEvent = false, bool logTags = false, bool webEventOnly = false, string triggerSource = null)
        {
            using (TrackIS_Entities context = new TrackIS_Entities())
            {
                // The connection string is replaced before the first query, so every query in this
                // context uses the configured database.
                context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                var foundReadPoint = context.read_point.FirstOrDefault(_readPoint => _readPoint.id == idReadPoint);

                // Managers are notified even when the read point is not found. In that case "/"
                // stands in for the name and nothing else happens.
                SendMessageToManagers($"EVENT na bralni točki: {(foundReadPoint != null ? foundReadPoint.name : "/")}  (id:{idReadPoint}){(negativeEvent ? " - NI REZULTATA" : "")}");

                if (foundReadPoint != null)
                {
                    var foundOutputEvents = new List<event_output>();


                    // A continuous read point takes every event row of the read point, whatever
                    // input event fired. Otherwise only rows whose id_event_input equals
                    // sourceInputEvent are used. The rows are materialised before the nested
                    // queries run.
                    context.read_point_events.Where(_readPointEvent => _readPointEvent.id_read_point == idReadPoint && (_readPointEvent.id_event_input == sourceInputEvent || foundReadPoint.continuous)).ToList().ForEach(_foundReadPointEvent =>
                    {
                        // Non-plugin outputs are loaded as tracked entities. Plugin outputs are
                        // queried separately below with AsNoTracking.
                        var queryResults = (from _eventOutput in context.event_output
                                            where _eventOutput.id_read_point_event == _foundReadPointEvent.id && (_eventOutput.active == true) && _eventOutput.id_output_event_type != (int)OutputEventTypeEnum.Plugin
                                            select _eventOutput).ToList();

                        foundOutputEvents.AddRange(queryResults);

                        //mark source of run for every output event
                        queryResults.ForEach(_eventOutput =>
                        {
                            // TriggerSource is set on the loaded entities, so every sender sees
                            // what started this run.
                            _eventOutput.TriggerSource = triggerSource;
                        });

                        //obtain all connected plugin events with current event, flag ProcessSingleExecution is inherited
                        var pluginFrameworkResults = (from _eventOutput in context.event_output
                                                      where _eventOutput.id_read_point_event == _foundReadPointEvent.id && (_eventOutput.active == true) && _eventOutput.id_output_event_type == (int)OutputEventTypeEnum.Plugin
                                                      select _eventOutput).AsNoTracking().ToList();

                        //lock plugins list
                        pluginFrameworkResults.ForEach(_pluginFrameworkEventOutput =>
                        {
                            _pluginFrameworkEventOutput.TriggerSource = triggerSource;

                            //Add plugin ID to lock list
                            lock (CommonVariables.Instance.AllExclusivePluginIDFrameworkThreads)
                            {
                                // A plugin id is added once, with value 0, and only for outputs
                                // with process_single_execution true. Locking the shared
                                // dictionary itself guards it against concurrent event threads.
                                if (_pluginFrameworkEventOutput.process_single_execution == true && !CommonVariables.Instance.AllExclusivePluginIDFrameworkThreads.ContainsKey((int)_pluginFrameworkEventOutput.plugin_id))
                                {
                                    CommonVariables.Instance.AllExclusivePluginIDFrameworkThreads.Add((int)_pluginFrameworkEventOutput.plugin_id, 0);
                                }
                            }
                        });

                        foundOutputEvents.AddRange(pluginFrameworkResults);

                    });

                    // Returning here skips the tag logging, the result filtering,
                    // HandleMovementOutputEvent and every sender.
                    if (foundOutputEvents.Count == 0)
                    {
                        var msgNoOutputFrEvent = $"NO OUTPUT EVENTS found for event on readpoint {foundReadPoint.name} ({foundReadPoint.id})";
                        SendMessageToManagers(msgNoOutputFrEvent);
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), msgNoOutputFrEvent, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                        return;
                    }


                    if (logTags && results != null && results.Count > 0)
                    {
                        // Tags marked best come first, then higher read scores. An EPC found in
                        // validTAGS is shown with its name in parentheses.
                        var detectedTags = string.Join(" | ", results.OrderByDescending(t => t.BestTagInFrame).ThenByDescending(t => t.TagReadScore).Select(t => $"{(t.BestTagInFrame ? "[BEST] " : "")}{t.TagEPC}{(validTAGS.ContainsKey(t.TagEPC) ? " (" + validTAGS[t.TagEPC] + ")" : "")} RSSI={t.AverageRSSI}"));
                        string classProgramInfo = SharedFunctions.GetCurrentMethod();
                        SharedFunctions.LogEvent(classProgramInfo, $"Read point '{foundReadPoint.name}': {results.Count} tag(s): {detectedTags}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);
                    }

                    var allResultsForDashboard = results != null ? results.ToList() : null;

                    if (results != null)
                    {
                        // Filter only the tag with the best RSSI during the read attempt
                        if (foundReadPoint.output_only_best_tag)
                        {
                            // Keeps only items flagged BestTagInFrame. If none are flagged, the
                            // list becomes empty and the senders receive an empty list.
                            results = results.Where(item => item.BestTagInFrame).ToList();
                        }

                        // An EPC missing from validTAGS gets an empty name, so a later merge
                        // groups all unknown EPCs into one entry.
                        results?.ForEach(_analyseResult => _analyseResult.TagName = validTAGS.ContainsKey(_analyseResult.TagEPC) ? validTAGS[_analyseResult.TagEPC] : "");

                        var result = string.Join(", ", results.OrderByDescending(tag => tag.TagReadScore).Select(tag => $"({tag.TagName}: {tag.TagReadScore})"));
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Prebrane vrednosti pred MERGE-em po imenu TAGa: " + result, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);

                        if (foundReadPoint.validated_tags_only)
                        {
                            // Merging replaces the list with new aggregated objects, one per tag
                            // name, and resets the best-tag flag from the summed scores.
                            results = MergeAndSumByTagName(results);
                        }

                        result = string.Join(", ", results.OrderByDescending(tag => tag.TagReadScore).Select(tag => $"({tag.TagName}: {tag.TagReadScore})"));
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Prebrane vrednosti po MERGE-u po imenu TAGa: " + result, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);

                        // Movement handling runs on the final filtered or merged list, before any
                        // output is dispatched.
                        results?.ForEach(TAGAnalysisRoutine.HandleMovementOutputEvent);
                    }

                    //1. TCP and UDP port events
                    if (!webEventOnly) foundOutputEvents.Where(_event => _event.db_connection_string != null && _event.db_query != null).ToList().ForEach(_event => TCPUDPPortMessageSender.SendTCPUDPPortMessage(_event, results, ListOfTagAnalyseResultClassProperties));

                    //2. Web service
                    if (!webEventOnly) foundOutputEvents.Where(_event => _event.web_service_address != null).ToList().ForEach(_event => WebServiceMessageSender.SendWebServiceMessage(_event, results, AvailabilityStatusEnum.NA, null));

                    //3. MQTT
                    foundOutputEvents.Where(_event => _event.id_output_event_type == (int)OutputEventTypeEnum.MQTT && !string.IsNullOrEmpty(_event.web_event_endpoint)).ToList().ForEach(_event => MqttMessageSender.SendMqttMessage(_event, results));

                    //4. Plugin execution
                    foundOutputEvents.Where(_event => _event.id_output_event_type == (int)OutputEventTypeEnum.Plugin).ToList().ForEach(_event => PluginExecutor.ExecutePlugin(_event, results));
                }
            }
        }

        /// <summary>
        /// Method to merge and sum the score and count values grouped by the name of the tag, instead by the full EPC of the tag
        /// </summary>
        public static List<TAGAnalyseResult> MergeAndSumByTagName(List<TAGAnalyseResult> list)
        {
            // Null or empty input yields a new empty list, so callers never get null back.
            if (list == null || !list.Any())
            {
                return new List<TAGAnalyseResult>();
            }

            // Each group's scores are multiplied by the group size times 1.2 when the group has
            // more than one item. Two reads scoring 10 and 5 give a multiplier of 2.4 and a total
            // of 24 + 12 = 36. A single read scoring 10 stays 10. Counts and availability
            // percentages are plain sums. All other fields come from the group's first item, and
            // BestTagInFrame starts false.
            var groupedResults = list.GroupBy(tag => tag.TagName)
                                     .Select(group => new TAGAnalyseResult
                                     {
                                         TagName = group.Key,
                                         CountInTimeFrame = group.Sum(item => item.CountInTimeFrame),
                                         // Apply a bonus to the score if the same tag is read multiple times and they are not two separate tag IDs but only one that has been validly read multiple times
                                         // In most cases, when modulation is applied, several specific tag IDs are validly read.
                                         // The more times the same tag is read, the more points are added.
                                         TagReadScore = group.Sum(item => item.TagReadScore * (group.Count() > 1 ? group.Count() * 1.2m : 1.0m)),
                                         AvailabilityPercentInFrame = group.Sum(item => item.AvailabilityPercentInFrame),
                                         // All tag IDs are added to the resulting tag for possible diagnostic purposes
                                         TagEPC = String.Join(", ", group.Select(item => item.TagEPC)),
                                         ReadPointName = group.First().ReadPointName,
                                         ReadPointId = group.First().ReadPointId,
                                         AverageRSSI = group.First().AverageRSSI,
                                         BestTagInFrame = false,
                                         AnalyseTimestamp = group.First().AnalyseTimestamp,
                                         Error = group.First().Error,
                                         ErrorMessage = group.First().ErrorMessage,
                                         JsonTransformations = group.First().JsonTransformations,
                                         Discriminated = group.First().Discriminated
                                     }).ToList();

            if (groupedResults.Any())
            {
                // OrderByDescending is stable, so on equal scores the group that appears first in
                // grouping order is marked as the best tag.
                var bestTag = groupedResults.OrderByDescending(item => item.TagReadScore).First();
                bestTag.BestTagInFrame = true;
            }

            // Exactly one entry carries BestTagInFrame true whenever the input was non-empty.
            return groupedResults;
        }
    }

}
