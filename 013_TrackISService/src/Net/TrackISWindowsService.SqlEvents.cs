/*
 * Turns one read-point trigger into its configured outputs. GenerateOutputEventSQL first forwards
 * the trigger to processing. It then loads the read point and the output events linked to it, in
 * execution order and matching the negative flag. When broadcasting is on, it builds one dashboard
 * entry per event from every analyse result, then runs each event's SQL by type and fires its web
 * URL. SQL and dashboard values come from TAGAnalyseResult properties read by reflection, chosen
 * through ids or names in ListOfTagAnalyseResultClassProperties. WriteEvents is a separate fan-out
 * to processing, the BRISALIO and NET connectors (NET on its own task) and the serial event queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using System.Text.Json;
using TrackIS.DataModel;
using TrackIS.SharedMethods;
using TrackIS.Service.Domain;
using Serilog.Events;

namespace TrackIS.Service.Net
{
    public partial class TrackISWindowsService : BackgroundService
    {
        /// <summary>
        /// analyseResult feeds the QUERY_UNION plain parameters and the TagEPC of the T_IN_SQL and
        /// ANT_LIST branches, while results feeds the dashboard rows, the per-row QUERY executions
        /// and the UNION key passes; the same output event can therefore use one or many results
        /// depending on its sql_event_type.
        /// </summary>
        public void GenerateOutputEventSQL(int idReadPoint, string tag, int _antena, bool negativeEvent, TAGAnalyseResult analyseResult, List<TAGAnalyseResult> results)
        {
            #region try
            // A single outer try means any exception outside the per-event dashboard handler ends
            // the method, so output events after the failing one are not run.
            try
            {

                // Builds a short trace label: the GetCurrentMethod value, then the first six tag
                // characters only when the tag has at least six, the antenna only when it is above
                // -1, and always the read point, e.g. tag "E28011AB", antenna 2, read point 7
                // gives "<method> tag: E28011 ant: 2 readPoint: 7".
                string triggerSource = string.Format("{0} {1}{2}{3}", SharedFunctions.GetCurrentMethod(), tag.Length >= 6 ? string.Format("tag: {0}", string.Concat(tag.Take(6))) : "", _antena > -1 ? string.Format(" ant: {0}", _antena) : "", string.Format(" readPoint: {0}", idReadPoint));

                //SEND EVENT TO PROCESSING
                ProcessingCommunication.SendToProcessing(idReadPoint, tag, _antena, triggerSource);

                //EVENT: OUTPUT
                List<event_output>? foundOutputEvents = new();
                // This is the same list object as results, not a copy, so TagName values filled in
                // during the dashboard pass are also seen by the SQL pass that follows.
                List<TAGAnalyseResult> allResultsForDashboard = results;
                read_point? foundReadPoint;

                // The context is disposed at the end of this block; only the already loaded read
                // point and event_output entities are used after it.
                using (var context = getContextInstance())
                {
                    // Null when no read_point row has this id.
                    foundReadPoint = context.read_point.FirstOrDefault(_readPoint => _readPoint.id == idReadPoint);

                    // Sorting by output_event_execution_order fixes the order in which dashboard
                    // entries are broadcast and SQL events are run below.
                    List<read_point_events> list_read_point_events = context.read_point_events.OrderBy(e => e.output_event_execution_order).Where(_event => (_event.id_read_point == idReadPoint)).ToList();
                    list_read_point_events.ForEach(_foundEvent =>
                    {
                        // One lookup per link row; a link whose event_output row is missing is
                        // skipped, and a link whose negative_event differs from negativeEvent is
                        // ignored, so positive and negative triggers run disjoint event sets; two
                        // links to the same output add it twice and it runs twice.
                        event_output foundOutputEvent = context.event_output.FirstOrDefault(_eventOutput => _eventOutput.id == _foundEvent.id_event_output);
                        if (foundOutputEvent != null && _foundEvent.negative_event == negativeEvent)
                            foundOutputEvents.Add(foundOutputEvent);
                    });
                }

                //Write dashboard events
                if (EventsSignalRBroadcasterObject.EventsSignalRBroadcaster.broadcastMessages)
                {
                    // Each event has its own try/catch, so a failure while building or
                    // broadcasting one dashboard entry is logged and the next event, and the SQL
                    // phase, still run.
                    foundOutputEvents.ForEach(_dashboardEvent =>
                    {
                        try
                        {
                            // The prefix is "NEGATIVE" for negative triggers and empty otherwise,
                            // which leaves a leading space in the message.
                            SendMessageToManagers(string.Format("{0} Web DASHBOARD EVENT: {1}", negativeEvent ? "NEGATIVE" : "", _dashboardEvent.name));

                            // When results is null or empty, create a minimal result with ReadPointId.
                            TAGAnalyseResult result = (results == null || results.Count == 0) ? new TAGAnalyseResult() : results.FirstOrDefault();
                            if (results == null || results.Count == 0)
                                result.ReadPointId = idReadPoint;

                            //Create list of ContentItemList
                            List<List<RestItem>> ContentItemListList = new List<List<RestItem>>();

                            (allResultsForDashboard ?? new List<TAGAnalyseResult>()).ForEach(_analyseResult =>
                            {
                                // Fills a missing TagName from validTAGS keyed by EPC, or with an
                                // empty string when the EPC is unknown; this writes into the
                                // shared result objects.
                                if (string.IsNullOrEmpty(_analyseResult.TagName)) _analyseResult.TagName = TrackISWindowsService.validTAGS.ContainsKey(_analyseResult.TagEPC) ? TrackISWindowsService.validTAGS[_analyseResult.TagEPC] : "";
                                // The template items are rebuilt for every result from the event's
                                // web_event_JSON_keys and web_event_JSON_values, because the loop
                                // below overwrites item values with this result's data.
                                List<RestItem> repoContentItemList = WebEventFunctions.WebEventSQLToRestItemList(_dashboardEvent.web_event_JSON_keys, _dashboardEvent.web_event_JSON_values);

                                if (repoContentItemList.Count > 0)
                                {
                                    //Replace event parameters placeholders with values that event needs (based on JSON DB structure)
                                    repoContentItemList.ForEach(_restItem =>
                                    {
                                        // A placeholder looks like |Name(anything)|; the greedy
                                        // first group backs off to the last "(" that still closes
                                        // before the final "|", so "|AverageRSSI(decimal)|" yields
                                        // AverageRSSI. The match is not anchored, and when it
                                        // succeeds the whole item value is replaced, not just the
                                        // placeholder part.
                                        var match = System.Text.RegularExpressions.Regex.Match(_restItem.Value, @"\|(.+)(\(.+\))\|");
                                        if (match.Success)
                                        {
                                            string propertyName = match.Groups[1].Value; // Extracts the property name between |
                                            // Template names that do not match a known property
                                            // leave the item value unchanged.
                                            AnaylseResultProperties? foundAnalyseResultProperty = ListOfTagAnalyseResultClassProperties.FirstOrDefault(property => property.PropertyName == propertyName);

                                            if (foundAnalyseResultProperty != null)
                                            {
                                                // The found entry's PropertyId is used as an index
                                                // back into the same list, so this relies on each
                                                // entry's PropertyId equalling its list position.
                                                // Generic List values become JSON, decimals use
                                                // invariant culture (dot separator), and everything
                                                // else uses ToString.
                                                object? value = _analyseResult.GetType().GetProperty(ListOfTagAnalyseResultClassProperties[foundAnalyseResultProperty.PropertyId].PropertyName)?.GetValue(_analyseResult, null);

                                                //If it's a list of objects => convert to JSON
                                                if (_analyseResult.GetType().GetProperty(foundAnalyseResultProperty.PropertyName).PropertyType.IsGenericType
                                                    &&
                                                    _analyseResult.GetType().GetProperty(foundAnalyseResultProperty.PropertyName).PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                                    _restItem.Value = JsonSerializer.Serialize(value);
                                                else
                                                    //if is decimal => transform to string with CultureInfo.InvariantCulture to convert number with .
                                                    if (value is decimal)
                                                    _restItem.Value = ((decimal)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                                                else
                                                        _restItem.Value = value.ToString();
                                            }
                                        }
                                    });
                                }

                                //Add BestTagInFrame if not already part of WEB_EVENT param
                                if (!repoContentItemList.Any(i => i.Key == "BestTagInFrame")) repoContentItemList.Add(new RestItem("BestTagInFrame", _analyseResult.BestTagInFrame.ToString()));

                                //Add Discarded if not already part of WEB_EVENT param
                                if (!repoContentItemList.Any(i => i.Key == "Discarded")) repoContentItemList.Add(new RestItem("Discarded", (foundReadPoint.output_only_best_tag && !_analyseResult.BestTagInFrame).ToString()));

                                //Add DiscardedReason if not already part of WEB_EVENT param
                                if (!repoContentItemList.Any(i => i.Key == "DiscardedReason"))
                                {
                                    // Discrimination takes precedence over cross-read demotion;
                                    // e.g. a result that is not discriminated and has
                                    // CrossReadDemotedByReadPoint "Gate2" gets "cross-read:
                                    // Gate2", and a result with neither gets an empty reason.
                                    string reason = "";
                                    if (_analyseResult.Discriminated) reason = "discriminated";
                                    else if (!string.IsNullOrEmpty(_analyseResult.CrossReadDemotedByReadPoint)) reason = $"cross-read: {_analyseResult.CrossReadDemotedByReadPoint}";
                                    repoContentItemList.Add(new RestItem("DiscardedReason", reason));
                                }

                                //Add AvgRSSI if not already part of WEB_EVENT param
                                if (!repoContentItemList.Any(i => i.Key == "AvgRSSI")) repoContentItemList.Add(new RestItem("AvgRSSI", _analyseResult.AverageRSSI.ToString(System.Globalization.CultureInfo.InvariantCulture)));

                                //Add TagEPC if not already part of WEB_EVENT param
                                if (!repoContentItemList.Any(i => i.Key == "TagEPC")) repoContentItemList.Add(new RestItem("TagEPC", _analyseResult.TagEPC ?? ""));

                                // Each result contributes one item list. Besides the template
                                // keys, it gets BestTagInFrame, Discarded, DiscardedReason,
                                // AvgRSSI (invariant culture) and TagEPC, each added only when the
                                // template does not already define that key. Discarded is true
                                // only when the read point outputs only the best tag and this
                                // result is not the best one in its frame.
                                ContentItemListList.Add(repoContentItemList);
                            });

                            // All per-result lists are combined into one content string, so a
                            // single broadcast entry carries every result of the trigger.
                            string webEvent = WebEventFunctions.GetContentList(ContentItemListList);

                            //Find reader hostname for the reader that raised the trigger event,
                            //then collect diagnostics + antenna→readpoint mapping for same-reader read points only.
                            string readerHostName = readPointIdAndDiscriminationsList
                                .Where(r => r.readPointId == idReadPoint).Select(r => r.hostName).FirstOrDefault() ?? "";

                            // Uses the last diagnostics report stored for this read point, or none
                            // when the storage has no entry for it.
                            TriggerDiagnosticsReport diagnosticsReport = RFIDReadDataStorageObject.storage.ContainsKey(idReadPoint)
                                ? RFIDReadDataStorageObject.storage[idReadPoint].LastDiagnosticsReport
                                : null;
                            // Maps each physical antenna port on the same reader host to a read
                            // point name; when several read points share a port, the first one
                            // listed wins. If no host was found, the empty host name matches only
                            // entries whose hostName is also empty. The map is written into the
                            // stored report object itself.
                            if (diagnosticsReport != null)
                                diagnosticsReport.AntennaReadpointMap = readPointIdAndDiscriminationsList
                                    .Where(r => r.hostName == readerHostName && r.antennaPhysicalPort.HasValue)
                                    .GroupBy(r => r.antennaPhysicalPort.Value)
                                    .ToDictionary(g => g.Key, g => g.First().readPointName ?? "");

                            // The entry is stamped with local time at broadcast, not with the read
                            // time.
                            _webEventBroadcaster.Broadcast(
                                new WebEventEntry(
                                    DateTime.Now,
                                    foundReadPoint.name,
                                    _dashboardEvent.name,
                                    webEvent,
                                    triggerSource,
                                    idReadPoint,
                                    readerHostName: readerHostName,
                                    diagnosticsReport: diagnosticsReport));
                        }
                        catch (Exception ex)
                        {
                            // Logged at Fatal level, then the loop moves on to the next dashboard
                            // event.
                            SharedFunctions.LogEvent(string.Format("OUTPUT Napaka: {0} -> {1}", "Web DASHBOARD EVENTS", SharedFunctions.GetCurrentMethod()), ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                        }
                    });
                }

                // The SQL phase runs after all dashboard entries, in the same execution order.
                // After the switch, any event with a non-empty web_event_web_url also sends an
                // HTTP event, whatever its SQL type.
                foreach (event_output _sqlEvent in foundOutputEvents)
                {
                    // sql_event_type is stored as an int and compared with the enum values;
                    // unknown types run no SQL.
                    switch (_sqlEvent.sql_event_type)
                    {
                        // STORED_PROCEDURE and DELETE_TAG share one parameter set: the raw tag and
                        // antenna.
                        case (int)SQLEventTypeEnum.STORED_PROCEDURE:
                        case (int)SQLEventTypeEnum.DELETE_TAG:
                            // Unlike the other branches, this callback only adds the parameters
                            // and does not call ExecuteNonQuery itself.
                            ExecuteNonQueryWithRetry(command =>
                                {
                                    command.Parameters.AddWithValue("@tag", tag);
                                    command.Parameters.AddWithValue("@antena", _antena);
                                });
                            break;

                        // QUERY runs the command once per analyse result, clearing parameters each
                        // time so names can be added again; with an empty results list nothing is
                        // executed.
                        case (int)SQLEventTypeEnum.QUERY:
                            ExecuteNonQueryWithRetry(command =>
                                {
                                    results.ForEach(_analyseResult =>
                                    {
                                        //Clear parameters before loop
                                        command.Parameters.Clear();

                                        // The position in db_values restarts at 0 for every
                                        // result, so the i-th @ word of db_query always maps to
                                        // the i-th db_values entry.
                                        int i = 0;

                                        //// Get Parameter names from DB_QUERY /////
                                        //Get Parameter values from DB_VALUES and Analyse result class Tag object
                                        //Create and add Parameter with named values (e.g. @TagEPC, @TagRSSI, ...)
                                        _sqlEvent.db_query.Split(' ')
                                                                    .Select(p => p.Trim(',', '(', ')', ';', ':')).ToList()
                                                                    .Where(_word => _word.StartsWith("@")).ToList()
                                                                    .ForEach(_parameter =>
                                                                    {
                                                                        // Worked case: db_query "INSERT INTO t VALUES
                                                                        // (@TagEPC, @AverageRSSI)" with db_values "3,5"
                                                                        // trims the words to @TagEPC and @AverageRSSI, which
                                                                        // get the properties with PropertyId 3 and 5. Only
                                                                        // spaces separate words, so "@a=@b" or words split
                                                                        // by line breaks stay one token, and a repeated @
                                                                        // word uses up a second db_values entry.
                                                                        int properyIndex = Convert.ToInt32(_sqlEvent.db_values.Split(',').ToList()[i]);
                                                                        string propertyName = ListOfTagAnalyseResultClassProperties
                                                                                              .Where(_property => _property.PropertyId == properyIndex)
                                                                                              .FirstOrDefault()
                                                                                              .PropertyName;

                                                                        // Properties are read by reflection from each row;
                                                                        // generic List values are passed as JSON text, and
                                                                        // all other values are passed as they are.
                                                                        object? value = _analyseResult.GetType().GetProperty(propertyName).GetValue(_analyseResult, null);
                                                                        i++;

                                                                        //If it's a list of objects => convert to JSON
                                                                        if (_analyseResult.GetType().GetProperty(propertyName).PropertyType.IsGenericType
                                                                            &&
                                                                            _analyseResult.GetType().GetProperty(propertyName).PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                                                            command.Parameters.AddWithValue(_parameter, JsonSerializer.Serialize(value));
                                                                        else
                                                                            command.Parameters.AddWithValue(_parameter, value);

                                                                    });

                                        // One execution per result row, using that row's parameter
                                        // set.
                                        command.ExecuteNonQuery();
                                    });
                                });
                            break;

                        // QUERY_UNION runs once for all results: key parameters from every row,
                        // plain parameters from analyseResult, and a row count.
                        case (int)SQLEventTypeEnum.QUERY_UNION:
                            ExecuteNonQueryWithRetry(command =>
                                {
                                    //Clear parameters before loop
                                    command.Parameters.Clear();

                                    // passNumber gives each result its own key suffix: _0 for the
                                    // first result, _1 for the next, and so on.
                                    int passNumber = 0; //for each pass number do UNION and execute

                                    // The index into db_values restarts for each result in the KEY
                                    // pass and again for the plain-parameter pass below.
                                    int i = 0;
                                    // For each result, the key word written as @NameKEY@ in
                                    // db_query is rewritten to @NameKEY, and every @ word of the
                                    // rewritten text gets the key value under its plain name and
                                    // under name_pass.
                                    results.ForEach(_analyseResult =>
                                    {
                                        ////Create and add Parameter with named values (e.g. @TagEPC, @TagRSSI, ...) for indexed keyword @KEY@
                                        i = 0;
                                        // Worked case: "@TagKEY@ SELECT ..." splits on "@" into
                                        // "", "TagKEY", " SELECT ..."; the first part ending in
                                        // KEY is TagKEY, and the rewrite gives "@TagKEY SELECT
                                        // ...".
                                        string[] dbQueryList = _sqlEvent.db_query.Split('@');
                                        string singleUnionQuery = dbQueryList.Where(part => part.EndsWith("KEY")).FirstOrDefault();
                                        singleUnionQuery = _sqlEvent.db_query.Replace(string.Format("@{0}@", singleUnionQuery), string.Format("@{0}", singleUnionQuery));

                                        //Add and Parameter for indexed KEY
                                        singleUnionQuery.Split(' ')
                                                                .Select(p => p.Trim(',', '(', ')', ';', ':')).ToList()
                                                                .Where(_word => _word.StartsWith("@")).ToList()
                                                                .ForEach(_parameter =>
                                                                {
                                                                    int properyIndex = Convert.ToInt32(_sqlEvent.db_values.Split(',').ToList()[i]);
                                                                    // The key property is named from the first word of
                                                                    // the rewritten query minus its first character, so
                                                                    // with the example above it reads Analyse_TagKEY;
                                                                    // the key word must open the query.
                                                                    string propertyName = "Analyse_" + singleUnionQuery.Split(' ')[0].Substring(1);

                                                                    object? value = _analyseResult.GetType().GetProperty(propertyName).GetValue(_analyseResult, null);
                                                                    i++;

                                                                    //Add KEY without index
                                                                    command.Parameters.AddWithValue(_parameter, value); //BestEPC for void @BestEPC
                                                                    //Add KEY with index
                                                                    command.Parameters.AddWithValue(string.Format("{0}_{1}", _parameter, passNumber), value); //BestEPC for void @BestEPC_0
                                                                });
                                        // Incremented after each result so the next result's key
                                        // parameters get the next suffix.
                                        passNumber += 1;
                                    });
                                    // Reset so the plain-parameter pass starts again from the
                                    // first db_values entry.
                                    i = 0;

                                    // // Get Parameter names from DB_QUERY /////
                                    //Get Parameter values from DB_VALUES and Analyse result class Tag object
                                    //Create and add Parameter with named values (e.g. @TagEPC, @TagRSSI, ...)
                                    _sqlEvent.db_query.Split(' ')
                                                                .Select(p => p.Trim(',', '(', ')', ';', ':')).ToList()
                                                                .Where(_word => _word.StartsWith("@") && !_word.EndsWith("KEY") && !_word.EndsWith("RESULTS_NUM")).ToList()
                                                                .ForEach(_parameter =>
                                                                {
                                                                    // Words ending in KEY or RESULTS_NUM are left out of
                                                                    // this pass; the others map to db_values in order,
                                                                    // as in QUERY.
                                                                    int properyIndex = Convert.ToInt32(_sqlEvent.db_values.Split(',').ToList()[i]);
                                                                    string propertyName = ListOfTagAnalyseResultClassProperties
                                                                                          .Where(_property => _property.PropertyId == properyIndex)
                                                                                          .FirstOrDefault()
                                                                                          .PropertyName;

                                                                    // Plain parameters come from the single
                                                                    // analyseResult argument, not from the rows of
                                                                    // results, so they are shared by the whole union.
                                                                    object? value = analyseResult.GetType().GetProperty(propertyName).GetValue(analyseResult, null);
                                                                    i++;

                                                                    //If it's a list of objects => convert to JSON
                                                                    if (analyseResult.GetType().GetProperty(propertyName).PropertyType.IsGenericType
                                                                        &&
                                                                        analyseResult.GetType().GetProperty(propertyName).PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                                                        command.Parameters.AddWithValue(_parameter, JsonSerializer.Serialize(value));
                                                                    else
                                                                        command.Parameters.AddWithValue(_parameter, value);

                                                                });

                                    //Create param for indexed @RESULTS_NUM
                                    command.Parameters.AddWithValue("@RESULTS_NUM", results.Count);

                                    // One execution covers the whole union, with @RESULTS_NUM set
                                    // to the number of results.
                                    command.ExecuteNonQuery();
                                });
                            break;

                        // Every @ word in the query gets the same value: analyseResult's TagEPC,
                        // or DBNull when there is no analyse result or it has no EPC.
                        case (int)SQLEventTypeEnum.QUERY_T_IN_SQL:
                            ExecuteNonQueryWithRetry(command =>
                                {

                                    //// Get Parameter names from DB_QUERY /////
                                    int i = 0;
                                    _sqlEvent.db_query.Split(' ')
                                                                .Select(p => p.Trim(',', '(', ')', ';', ':')).ToList()
                                                                .Where(_word => _word.StartsWith("@")).ToList()
                                                                .ForEach(_parameter =>
                                                                {
                                                                    // The counter i is incremented but plays no part in
                                                                    // choosing the value.
                                                                    command.Parameters.AddWithValue(_parameter, (analyseResult == null || analyseResult.TagEPC == null) ? DBNull.Value : (object)analyseResult.TagEPC);
                                                                    i++;
                                                                });

                                    //Execute SQL event
                                    command.ExecuteNonQuery();
                                });

                            break;

                        // Binds parameters exactly like QUERY_T_IN_SQL: every @ word gets TagEPC
                        // or DBNull, and the command runs once.
                        case (int)SQLEventTypeEnum.QUERY_ANT_LIST:
                            ExecuteNonQueryWithRetry(command =>
                                {
                                    //// Get Parameter names from DB_QUERY /////
                                    int i = 0;
                                    _sqlEvent.db_query.Split(' ')
                                                                .Select(p => p.Trim(',', '(', ')', ';', ':')).ToList()
                                                                .Where(_word => _word.StartsWith("@")).ToList()
                                                                .ForEach(_parameter =>
                                                                {
                                                                    command.Parameters.AddWithValue(_parameter, (analyseResult == null || analyseResult.TagEPC == null) ? DBNull.Value : (object)analyseResult.TagEPC);
                                                                    i++;
                                                                });

                                    //Execute SQL event
                                    command.ExecuteNonQuery();
                                });
                            break;
                        // Unrecognised SQL types run nothing here, but their web URL is still
                        // handled after the switch.
                        default:
                            break;
                    }

                    //Write web events
                    if (!string.IsNullOrEmpty(_sqlEvent.web_event_web_url))
                        HTTPEventHandling.HTTPEvent(_sqlEvent.web_event_web_url, foundReadPoint, _sqlEvent);
                }
            }
            #endregion
            #region catch
            catch (Exception ex)
            {
                // Logs the failure with the method and the read point id; output events that had
                // not run yet are skipped for this trigger.
                SharedFunctions.LogEvent(string.Format("Napaka: {0} ({1})", SharedFunctions.GetCurrentMethod(), idReadPoint), ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
            }
            #endregion
        }


        /// <summary>
        /// Passes the event on to processing, BRISALIO and NET connectors, then drains the serial event
        /// queue when a dispatcher exists.
        /// </summary>
        public void WriteEvents(int readerPort, int readPoint, string IP_address, string tag, int _antena, bool negativeEvent, TAGAnalyseResult? analyseResult, List<TAGAnalyseResult> results, string triggerSource)
        {
            //SEND EVENT TO PROCESSING
            ProcessingCommunication.SendToProcessing(readPoint, tag, _antena, triggerSource);

            //Write BRISALIO events
            BRISALIOEvents.OnEvent(readPoint, readerPort, tag, triggerSource);

            //Write NET events
            //Async task - removed from serial processing
            Task.Factory.StartNew(() => NETEvents.OnEvent(readPoint, readerPort, tag, negativeEvent, analyseResult, results));

            //Remove from serial queue of events
            if (CommonVariables.Instance.EventDispatcher != null)
                HandleEvents();
        }
    }

}
