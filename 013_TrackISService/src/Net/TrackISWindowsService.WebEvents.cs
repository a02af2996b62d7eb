/*
 * Turns the analysed tag reads of one read point into outgoing notifications configured in the
 * event_output table. These are HTTP requests built from templated URL, query, header and JSON
 * fields, flat JSON posts to a web service address, and dashboard messages sent over HTTP and,
 * when configuration enables it, published through the EMQX connection. Each call opens its own
 * TrackIS_Entities context, loads the active output rows linked to the read point, and fills
 * "|Name(...)|" placeholders by reading that property of a TAGAnalyseResult through reflection,
 * with names checked against the shared ListOfTagAnalyseResultClassProperties. The last two
 * methods report the HaveToReboot flag through EventAggregator as a FlashProgram string.
 */
using System;
using System.Net.Http;
using System.Timers;
using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using TrackIS.SharedMethods;
using TrackIS.DataModel;
using System.Net.NetworkInformation;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Symbol.RFID3;
using TrackIS.Connector.Jalrofen.BRISALIO.Net;
using TrackIS.Plugin.Raltavan;
using static TrackIS.SharedMethods.SharedFunctions;
using TrackIS.Service.Domain;
using System.Data.SqlClient;
using System.Data.Entity;
using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Events;
using TrackIS.Connector.BRISALIO.PralnicaInPrese.Net;
using Qualenix.Gate;
using TrackIS.Connector.BRISALIO.KTLBrezice.Net;
using TrackIS.Connector.BRISALIO.PLTorronix;

namespace TrackIS.Service.Net
{
    public partial class TrackISWindowsService : BackgroundService
    {

        /* WEB EVENTS */
        public void ProcessOnWebEvents(List<TAGAnalyseResult> results, int idReadPoint, bool negativeEvent)
        {
            // For each matching output row, builds one request whose URL, query and headers come
            // from the first result and whose body holds one entry per result. The request is then
            // sent on a background task, so this method returns before any response arrives.
            try
            {
                using (TrackIS_Entities context = new TrackIS_Entities(CommonVariables.Instance.ConnectionString))
                {
                    // Rows are selected by output type 1, active, the exact negative_only flag,
                    // and a link to this read point. ProcessOnWebServices uses the same filter, so
                    // a row matched here is also matched there when both are called.
                    context.event_output.Where(e => e.negative_only == negativeEvent && e.active == true && e.id_output_type == 1 && e.event_output_read_point.Any(r => r.id_read_point == idReadPoint))
                    .ToList().ForEach(_webServiceEvent =>
                    {
                        // Each row has its own try, so an exception while building one row's
                        // request is logged and the remaining rows are still processed.
                        try
                        {
                            SendMessageToManagers((negativeEvent ? "NEGATIVE" : "") + " Web OUTPUT EVENT: " + _webServiceEvent.name);
                            // URL, query and header placeholders can name only one set of values,
                            // so they are filled from the first result. With no results a blank
                            // TAGAnalyseResult takes its place.
                            var firstResult = results != null && results.Count > 0 ? results.FirstOrDefault() : new TAGAnalyseResult();
                            if(results == null || results.Count == 0)
                            {
                                // Only the read point id is set on the blank result, so a
                                // placeholder naming any other property gets that property's
                                // default value.
                                firstResult.ReadPointId = idReadPoint;
                            }
                            List<RestItem> URLItemList = new List<RestItem>();
                            List<RestItem> QueryItemList = new List<RestItem>();
                            List<RestItem> HeaderItemList = new List<RestItem>();
                            List<List<RestItem>> ContentItemListList = new List<List<RestItem>>();

                            // Each key/value column pair of the row becomes a list of RestItem
                            // entries. An entry whose value holds no placeholder is left as
                            // literal text.
                            URLItemList = WebEventFunctions.WebEventSQLToRestItemList(_webServiceEvent.web_event_url_keys, _webServiceEvent.web_event_url_values);
                            QueryItemList = WebEventFunctions.WebEventSQLToRestItemList(_webServiceEvent.web_event_query_keys, _webServiceEvent.web_event_query_values);
                            HeaderItemList = WebEventFunctions.WebEventSQLToRestItemList(_webServiceEvent.web_event_headers_keys, _webServiceEvent.web_event_headers_values);

                            if (URLItemList.Count > 0)
                            {
                                // A value matching the pattern is replaced as a whole by the
                                // property's value, so any text around the placeholder inside the
                                // same value is dropped.
                                URLItemList.ForEach(restItem =>
                                {
                                    // For example "|TagEPC(text)|" matches with group 1 "TagEPC",
                                    // and that name is then looked up in the property list. A name
                                    // not in the list leaves the value unchanged.
                                    Match match = Regex.Match(restItem.Value, @"\|(.+)(\(.+\))\|");
                                    if (match.Success)
                                    {
                                        string propertyName = match.Groups[1].Value;
                                        AnaylseResultProperties analyseResultProperty = ListOfTagAnalyseResultClassProperties.FirstOrDefault(property => property.PropertyName == propertyName);
                                        if (analyseResultProperty != null)
                                        {
                                            // The property list is indexed by PropertyId here, so
                                            // this read expects each entry's PropertyId to equal
                                            // its position in the list.
                                            var value = firstResult.GetType().GetProperty(ListOfTagAnalyseResultClassProperties[analyseResultProperty.PropertyId].PropertyName)?.GetValue(firstResult, null);

                                            // A property of type List<T> is written as a JSON
                                            // array string, for example ["a","b"], and not as the
                                            // type name that ToString would give.
                                            if (firstResult.GetType().GetProperty(analyseResultProperty.PropertyName).PropertyType.IsGenericType && firstResult.GetType().GetProperty(analyseResultProperty.PropertyName).PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                            {
                                                restItem.Value = JsonSerializer.Serialize(value);

                                            }
                                            else
                                            {
                                                // Decimals use the invariant culture, so 12.5 is
                                                // written "12.5" and not "12,5" on a machine with a
                                                // comma culture. A null value on this branch is
                                                // written as an empty string.
                                                if(value is decimal)
                                                    restItem.Value = ((decimal)value).ToString(CultureInfo.InvariantCulture);
                                                else
                                                    restItem.Value = value?.ToString() ?? "";
                                            }
                                        }
                                    }
                                });
                            }
                            // Query entries get the same substitution as the URL entries, also
                            // taken from the first result. Null entries in the list are skipped.
                            if (QueryItemList != null && QueryItemList.Count > 0)
                            {
                                QueryItemList.ForEach(restItem =>
                                {
                                    if (restItem != null)
                                    {
                                        Match match = Regex.Match(restItem.Value, @"\|(.+)(\(.+\))\|");
                                        if (match.Success)
                                        {
                                            string propertyName = match.Groups[1].Value;
                                            AnaylseResultProperties analyseResultProperty = ListOfTagAnalyseResultClassProperties.FirstOrDefault(property => property.PropertyName == propertyName);
                                            if (analyseResultProperty != null)
                                            {
                                                var value = firstResult.GetType().GetProperty(ListOfTagAnalyseResultClassProperties[analyseResultProperty.PropertyId].PropertyName)?.GetValue(firstResult, null);

                                                if (firstResult.GetType().GetProperty(analyseResultProperty.PropertyName).PropertyType.IsGenericType && firstResult.GetType().GetProperty(analyseResultProperty.PropertyName).PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                                {
                                                    restItem.Value = JsonSerializer.Serialize(value);
                                                }
                                                else
                                                {

                                                    if (value is decimal)
                                                        restItem.Value = ((decimal)value).ToString(CultureInfo.InvariantCulture);
                                                    else
                                                        restItem.Value = value.ToString();
                                                }
                                            }
                                        }
                                    }

                                });
                            }
                            // Header entries are filled the same way. They are added to the
                            // request only after it is created on the background task.
                            if (HeaderItemList != null && HeaderItemList.Count > 0)
                            {
                                HeaderItemList.ForEach(restItem =>
                                {
                                    if (restItem != null)
                                    {
                                        Match match = Regex.Match(restItem.Value, @"\|(.+)(\(.+\))\|");
                                        if (match.Success)
                                        {
                                            string propertyName = match.Groups[1].Value;
                                            AnaylseResultProperties analyseResultProperty = ListOfTagAnalyseResultClassProperties.FirstOrDefault(property => property.PropertyName == propertyName);
                                            if (analyseResultProperty != null)
                                            {
                                                var value = firstResult.GetType().GetProperty(ListOfTagAnalyseResultClassProperties[analyseResultProperty.PropertyId].PropertyName)?.GetValue(firstResult, null);

                                                if (firstResult.GetType().GetProperty(analyseResultProperty.PropertyName).PropertyType.IsGenericType && firstResult.GetType().GetProperty(analyseResultProperty.PropertyName).PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                                {
                                                    restItem.Value = JsonSerializer.Serialize(value);

                                                }
                                                else
                                                {
                                                    if (value is decimal)
                                                        restItem.Value = ((decimal)value).ToString(CultureInfo.InvariantCulture);
                                                    else
                                                        restItem.Value = value.ToString();
                                                }
                                            }
                                        }
                                    }

                                });
                            }


                            // The endpoint column supplies the base address, and the filled URL
                            // entries are passed to InsertUrlParameters together with it.
                            var urlFinal = WebEventFunctions.InsertUrlParameters(_webServiceEvent.web_event_endpoint, URLItemList);

                            string queryString = WebEventFunctions.QueryParameters(QueryItemList);

                            // The query string is appended exactly as QueryParameters returns it,
                            // with no separator added here.
                            urlFinal = urlFinal + queryString;

                            // When results is null, no body entry is built and the body comes from
                            // an empty list of entries.
                            results?.ForEach(_analyseResult =>
                            {
                                List<RestItem> ContentItemList = new List<RestItem>();
                                // The JSON key/value columns are converted again for each result,
                                // and that result's substitutions are made on the freshly returned
                                // list.
                                ContentItemList = WebEventFunctions.WebEventSQLToRestItemList(_webServiceEvent.web_event_JSON_keys, _webServiceEvent.web_event_JSON_values); 
                                if(ContentItemList.Count > 0)
                                {
                                   
                                    ContentItemList.ForEach(restItem =>
                                    {
                                        Match match = Regex.Match(restItem.Value, @"\|(.+)(\(.+\))\|");
                                        if (match.Success)
                                        {
                                            string propertyName = match.Groups[1].Value;
                                            AnaylseResultProperties analyseResultProperty = ListOfTagAnalyseResultClassProperties.FirstOrDefault(property => property.PropertyName == propertyName);
                                            if (analyseResultProperty != null)
                                            {
                                                // Body placeholders read the current result, unlike
                                                // the URL, query and header placeholders, which read
                                                // the first result.
                                                var value = _analyseResult.GetType().GetProperty(ListOfTagAnalyseResultClassProperties[analyseResultProperty.PropertyId].PropertyName)?.GetValue(_analyseResult, null);

                                                if (_analyseResult.GetType().GetProperty(analyseResultProperty.PropertyName).PropertyType.IsGenericType && _analyseResult.GetType().GetProperty(analyseResultProperty.PropertyName).PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                                {
                                                    restItem.Value = JsonSerializer.Serialize(value);

                                                }
                                                else
                                                {
                                                    if(value is decimal)
                                                        restItem.Value = ((decimal)value).ToString(CultureInfo.InvariantCulture);
                                                    else
                                                        restItem.Value = value.ToString();
                                                }
                                            }
                                        }
                                    });

                                }

                                // Entries are added in the order of results, so the body lists the
                                // results in the order they arrived.
                                ContentItemListList.Add(ContentItemList);
                            });

                            // All per-result entry lists are combined into a single JSON string,
                            // which is sent as the request body.
                            string contentJson = WebEventFunctions.GetContentList(ContentItemListList);

                            // A request goes out also without results: its URL, query and headers
                            // come from the blank result and its body is an empty list.
                            if (firstResult != null)
                            {
                                // The request runs on a fire-and-forget task. The status check's
                                // WebException is not seen by the catch blocks below; a
                                // continuation logs it.
                                Task.Run(() =>
                                {
                                    // A new HttpClient is created and disposed for each request.
                                    using (var httpClient = new HttpClient())
                                    {
                                        // A request type of 0 sends GET, and every other value
                                        // sends POST.
                                        var request = new HttpRequestMessage
                                        {
                                            RequestUri = new Uri(urlFinal),
                                            Method = _webServiceEvent.id_web_event_request_type == 0 ? HttpMethod.Get : HttpMethod.Post
                                        };
                                        // Only request type 1 attaches the JSON body, so a POST
                                        // with any other non-zero type goes out without a body.
                                        if (_webServiceEvent.id_web_event_request_type == 1)
                                        {
                                            request.Content = new StringContent(contentJson, Encoding.UTF8, "application/json");

                                        }

                                        HttpResponseMessage response = null;
                                        HeaderItemList.ForEach(headerItem =>
                                        {
                                            // Header values are the ones filled from the first
                                            // result before the task started.
                                            request.Headers.Add(headerItem.Key, headerItem.Value);
                                        });
                                        // Result blocks the pool thread until the response
                                        // arrives, so a transport failure faults the task and
                                        // reaches the logging continuation.
                                        response = httpClient.SendAsync(request).Result;

                                        // Only status 200 counts as success. A 201 or 204 response
                                        // also throws and is logged as a fault.
                                        if (response.StatusCode != System.Net.HttpStatusCode.OK)
                                        {
                                            throw new System.Net.WebException(string.Format("Web request {1} result is NOT 200 (OK), but is {0}", response.StatusCode, _webServiceEvent.web_event_endpoint));
                                        }
                                    }
                                }).ContinueWith(t => LogEvent(string.Format("OUTPUT Napaka: {0} -> {1}", "Web EVENTS", nameof(ProcessOnWebEvents)), t.Exception, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal), TaskContinuationOptions.OnlyOnFaulted);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs a failure of this row alone. Requests already started for
                            // earlier rows are not affected.
                            LogEvent(string.Format("OUTPUT Napaka: {0} -> {1}", "Web EVENTS", GetCurrentMethod()), ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Reached when opening the context or running the query fails, in which case no
                // row is processed.
                LogEvent(string.Format("OUTPUT Napaka: {0} -> {1}", "Web EVENTS", GetCurrentMethod()), ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
            }
        }


        /// <summary>
        /// Posts every result to each matching row's web_service_address as a flat JSON object of
        /// configured names and property values. Each result is sent as its own request on a
        /// background task.
        /// </summary>
        public void ProcessOnWebServices(List<TAGAnalyseResult> results, int idReadPoint, bool negativeEvent)
        {
            try
            {
                using (TrackIS_Entities context = new TrackIS_Entities(CommonVariables.Instance.ConnectionString))
                {
                    // The filter is the same as in ProcessOnWebEvents, so both methods act on the
                    // same rows.
                    context.event_output.Where(e => e.negative_only == negativeEvent && e.active == true && e.id_output_type == 1 && e.event_output_read_point.Any(r => r.id_read_point == idReadPoint))
                    .ToList().ForEach(_webServiceEvent =>
                    {
                        try
                        {
                            SendMessageToManagers((negativeEvent ? "NEGATIVE" : "") + " WEB OUTPUT EVENT: " + _webServiceEvent.name);
                            // When results is null or empty, nothing is sent for any row, unlike
                            // ProcessOnWebEvents, which still sends one request.
                            results?.ForEach(_analyseResult =>
                            {
                                Dictionary<string, string> data = new Dictionary<string, string>();

                                // i pairs the n-th kept key with the n-th comma-separated value.
                                // For keys "a;;b" and values "4,7", "a" gets property 4 and "b"
                                // gets property 7.
                                int i = 0;
                                // Keys split on any of , ; : or space, but values split on comma
                                // only. Empty keys between separators are dropped.
                                _webServiceEvent.web_service_JSON_Keys.Split(new[] { ',', ';', ':', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(_parameter =>
                                {
                                    // The values column is split again for every key. A value that
                                    // is not a number, or fewer values than keys, throws, and the
                                    // row's catch below logs it.
                                    int properyIndex = Convert.ToInt32(_webServiceEvent.web_service_JSON_values.Split(',').ToList()[i]);
                                    // Properties are found here by matching PropertyId and not by
                                    // list position. An id with no entry makes FirstOrDefault
                                    // return null, which throws on PropertyName.
                                    var propertyName = ListOfTagAnalyseResultClassProperties
                                        .Where(_property => _property.PropertyId == properyIndex)
                                        .FirstOrDefault().PropertyName;
                                    var value = _analyseResult.GetType().GetProperty(propertyName).GetValue(_analyseResult, null);
                                    i++;
                                    // List properties become a JSON array string. Other values
                                    // become their ToString text, and null becomes an empty
                                    // string.
                                    if (_analyseResult.GetType().GetProperty(propertyName).PropertyType.IsGenericType && _analyseResult.GetType().GetProperty(propertyName).PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                        data.Add(_parameter, JsonSerializer.Serialize(value));
                                    else
                                        data.Add(_parameter, value?.ToString() ?? "");


                                });

                                // One task is started per result, so requests for the same row can
                                // run concurrently and finish in any order.
                                Task.Run(() =>
                                {
                                    using (var httpClient = new HttpClient())
                                    {

                                        // The dictionary serializes to an object such as
                                        // {"a":"E200","b":"3"}, in which every value is a string.
                                        var contentJsonString = JsonSerializer.Serialize(data);
                                        var content = new StringContent(contentJsonString, Encoding.UTF8, "application/json");

                                        var response = httpClient.PostAsync(_webServiceEvent.web_service_address, content).Result;

                                        // Any status other than 200, including other 2xx codes,
                                        // throws and is logged by the continuation below.
                                        if (response.StatusCode != System.Net.HttpStatusCode.OK)
                                        {
                                            throw new System.Net.WebException(string.Format("Web Service query result is NOT 200 (OK), but is {0}", response.StatusCode));
                                        }
                                    }
                                }).ContinueWith(t => LogEvent(string.Format("OUTPUT Napaka: {0} -> {1}", "WEB EVENTS", nameof(ProcessOnWebServices)), t.Exception, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal), TaskContinuationOptions.OnlyOnFaulted);
                            });
                        }
                        catch (Exception ex)
                        {
                            // An exception while building one result's data skips the remaining
                            // results of that row. Requests already started for earlier results
                            // still run.
                            LogEvent(string.Format("OUTPUT Napaka: {0} -> {1}", "WEB EVENTS", GetCurrentMethod()), ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                LogEvent(string.Format("OUTPUT Napaka: {0} -> {1}", "WEB EVENTS", GetCurrentMethod()), ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
            }
        }



        /// <summary>
        /// Builds one JSON message per active dashboard output row linked to the reader's read
        /// point, with one entry per result. Messages are published through the EMQX connection
        /// when enabled, then each is sent over HTTP synchronously on the calling thread. Only the
        /// HTTP sends have a catch, so failures in the database or build steps propagate to the
        /// caller.
        /// </summary>
        public void ProcessOnDashboardEvent(List<TAGAnalyseResult> results, string readerHostName)
        {
            List<EventOutputForDashboard> _eventOutputForDashboards = new List<EventOutputForDashboard>();

            // The first instance on this host that has an antenna port is taken as the read point.
            // With none, the method returns.
            var foundReadPoint = ListOfInstances
                .Where(r => r.hostName == readerHostName && r.antennaPhysicalPort != null)
                .FirstOrDefault();
            // The first instance on this host with a non-null antenna port supplies the read point
            // id and output_only_best_tag for every message.
            if (foundReadPoint == null) return;


            using (TrackIS_Entities context = new TrackIS_Entities(CommonVariables.Instance.ConnectionString))
            {
                // Dashboard rows are output type 2, and unlike the web event rows they are not
                // filtered by negative_only.
                var foundOutputEvents = context.event_output.Where(e => e.active == true && e.id_output_type == 2 && e.event_output_read_point.Any(r => r.id_read_point == foundReadPoint.readPointId)).ToList();

                // With no dashboard rows, the method returns before anything is published or sent.
                if (foundOutputEvents.Count == 0) return;

                foundOutputEvents.ForEach(_dashboardEvent =>
                {
                    EventOutputForDashboard _eventOutputForDashboard = new EventOutputForDashboard();

                    // Topic is set only when event_topic has text. Otherwise it keeps the value
                    // EventOutputForDashboard gives it.
                    if (!string.IsNullOrEmpty(_dashboardEvent.event_topic))
                    {
                        _eventOutputForDashboard.Topic = _dashboardEvent.event_topic;
                    }
                    _eventOutputForDashboard._eventOutput = _dashboardEvent;

                    List<TAGAnalyseResult> allResultsForDashboard = new List<TAGAnalyseResult>();
                    // This is the caller's list and not a copy, so TagName values filled below are
                    // written into the caller's result objects. A null list throws at the ForEach
                    // below.
                    allResultsForDashboard = results;

                    List<List<RestItem>> ContentItemListList = new List<List<RestItem>>();
                    allResultsForDashboard.ForEach(_analyseResult =>
                    {
                        // A result without a name gets the name stored for its EPC in validTAGS.
                        // An EPC not found there gives an empty name.
                        if (string.IsNullOrEmpty(_analyseResult.TagName))
                            _analyseResult.TagName = validTAGS.ContainsKey(_analyseResult.TagEPC) ?
                                validTAGS[_analyseResult.TagEPC] : "";

                        // Configured JSON fields are converted fresh for each result and filled
                        // from that result with the same placeholder rules as the web events.
                        List<RestItem> ContentItemList = WebEventFunctions.WebEventSQLToRestItemList(_dashboardEvent.web_event_JSON_keys, _dashboardEvent.web_event_JSON_values);
                        if (ContentItemList.Count > 0)
                        {

                            ContentItemList.ForEach(restItem =>
                            {
                                Match match = Regex.Match(restItem.Value, @"\|(.+)(\(.+\))\|");
                                if (match.Success)
                                {
                                    string propertyName = match.Groups[1].Value;
                                    AnaylseResultProperties analyseResultProperty = ListOfTagAnalyseResultClassProperties.FirstOrDefault(property => property.PropertyName == propertyName);
                                    if (analyseResultProperty != null)
                                    {
                                        var value = _analyseResult.GetType().GetProperty(ListOfTagAnalyseResultClassProperties[analyseResultProperty.PropertyId].PropertyName)?.GetValue(_analyseResult, null);

                                        if (_analyseResult.GetType().GetProperty(analyseResultProperty.PropertyName).PropertyType.IsGenericType && _analyseResult.GetType().GetProperty(analyseResultProperty.PropertyName).PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                            restItem.Value = JsonSerializer.Serialize(value);
                                        else
                                            if (value is decimal)
                                            restItem.Value = ((decimal)value).ToString(CultureInfo.InvariantCulture);
                                        else
                                            restItem.Value = value.ToString();
                                    }
                                }
                            });

                        }
                        // The fields below are added only when the configuration has not already
                        // supplied that key, so a configured key overrides the default.
                        if (!ContentItemList.Any(i => i.Key == "BestTagInFrame"))
                            ContentItemList.Add(new RestItem("BestTagInFrame", _analyseResult.BestTagInFrame.ToString()));
                        if (!ContentItemList.Any(i => i.Key == "Discarded"))
                            ContentItemList.Add(new RestItem("Discarded", (foundReadPoint.output_only_best_tag && !_analyseResult.BestTagInFrame).ToString()));
                        if (!ContentItemList.Any(i => i.Key == "DiscardedReason"))
                        {
                            // Discrimination wins over a cross-read demotion. A result demoted by
                            // read point "RP2" and not discriminated gets "cross-read: RP2", and a
                            // result with neither gets an empty reason.
                            string reason = "";
                            if (_analyseResult.Discriminated) reason = "discriminated";
                            else if (!string.IsNullOrEmpty(_analyseResult.CrossReadDemotedByReadPoint)) reason = "cross-read: " + _analyseResult.CrossReadDemotedByReadPoint;
                            ContentItemList.Add(new RestItem("DiscardedReason", reason));
                        }
                        // The invariant culture keeps a decimal point in the RSSI text on any
                        // machine culture.
                        if (!ContentItemList.Any(i => i.Key == "AvgRSSI"))
                            ContentItemList.Add(new RestItem("AvgRSSI", _analyseResult.AverageRSSI.ToString(CultureInfo.InvariantCulture)));
                        if (!ContentItemList.Any(i => i.Key == "TagEPC"))
                            ContentItemList.Add(new RestItem("TagEPC", _analyseResult.TagEPC ?? ""));

                        ContentItemListList.Add(ContentItemList);
                    });

                    // All results for this row are combined into one JSON string, used both for
                    // the published message and for the HTTP body.
                    string contentJson = WebEventFunctions.GetContentList(ContentItemListList);
                    _eventOutputForDashboard.ContentJson = contentJson;
                    _eventOutputForDashboards.Add(_eventOutputForDashboard);

                });
            }

            /* SEND to EMQX if SET in APP CONFIG */
            bool enableEMQX = ConfigurationHelper.GetBool("appsettings", "EMQX", false);
            // The EMQX setting is read on every call from the appsettings section and defaults to
            // false.
            if (enableEMQX)
            {
                _eventOutputForDashboards.ForEach(_eventOutputForDashboard => {
                    // Connect is called before each publish, once per dashboard row.
                    EMQXConnection.Connect();
                    // A row without a topic is not published but is still sent over HTTP below.
                    if(_eventOutputForDashboard.Topic != null)
                        EMQXConnection.PublishMessage(_eventOutputForDashboard.Topic, _eventOutputForDashboard.ContentJson);
                });
                    
            }

            /* WEB EVENTS */
                  _eventOutputForDashboards.ForEach(_eventOutputForDashboard =>
                        {
                            // Each row's request has its own try, so a failed request is logged
                            // and the next row is still sent.
                            try
                            {
                            using (var httpClient = new HttpClient())
                            {
                                // The endpoint is used exactly as stored. Dashboard requests get
                                // no URL substitution, query string or headers.
                                var request = new HttpRequestMessage
                                {
                                    RequestUri = new Uri(_eventOutputForDashboard._eventOutput.web_event_endpoint),
                                    Method = _eventOutputForDashboard._eventOutput.id_web_event_request_type == 0 ? HttpMethod.Get : HttpMethod.Post
                                };
                                // As with web events, type 0 is GET, any other type is POST, and
                                // only type 1 carries the JSON body.
                                if (_eventOutputForDashboard._eventOutput.id_web_event_request_type == 1)
                                {
                                    request.Content = new StringContent(_eventOutputForDashboard.ContentJson, Encoding.UTF8, "application/json");

                                }

                                HttpResponseMessage response = null;
                                // Result blocks the calling thread, so rows are sent one after
                                // another and the method returns only after the last response.
                                response = httpClient.SendAsync(request).Result;
                                // Only status 200 is treated as success. Any other status throws
                                // and is logged by the catch below.
                                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                                {
                                    throw new System.Net.WebException(string.Format("Web request {1} result is NOT 200 (OK), but is {0}", response.StatusCode, _eventOutputForDashboard._eventOutput.web_event_endpoint));
                                }
                            }
                            }
                            catch (Exception ex)
                            {
                                // A missing or malformed endpoint throws while the Uri is built
                                // and is logged here along with failed responses.
                                LogEvent(string.Format("OUTPUT Napaka: {0} -> {1}", "DASHBOARD EVENTS", GetCurrentMethod()), ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                            }
                        });
        }



        public void ProcessOnTwin(string readerKeyName)
        {
            // FlashProgram carries the reboot flag as the string "true" or "false", not as a bool.
            string m = "false";
            if (CommonVariables.Instance.HaveToReboot) m = "true";
            // A single update is sent, for the given reader key only.
            EventAggregator.ScanPointInfosUpdate(new List<ScanPointInfoUpdate> { new ScanPointInfoUpdate() { readerKeyName = readerKeyName, FlashProgram = m } });
        }
        /// <summary>
        /// Acts only when a reboot is pending: it reports FlashProgram "true" for the reader and
        /// then starts the software update. When HaveToReboot is false, it does nothing.
        /// </summary>
        public void ProcessOnTwinAndReader(string readerKeyName)
        {
            if (CommonVariables.Instance.HaveToReboot)
            {
                string m = "true";

                EventAggregator.ScanPointInfosUpdate(new List<ScanPointInfoUpdate> { new ScanPointInfoUpdate() { readerKeyName = readerKeyName, FlashProgram = m } });
                // The calling thread is blocked for one second between publishing the update and
                // starting the software update.
                Thread.Sleep(1000);
                // The software update runs synchronously on the calling thread after the pause.
                CommonVariables.Instance.RunSoftwareUpdate();
            }
        }
    }
}
