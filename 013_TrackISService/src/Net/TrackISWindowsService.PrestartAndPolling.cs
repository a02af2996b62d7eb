/*
 * Checks that readers can be reached before start-up, and runs two polling loops that turn outside
 * signals into RFID data-collection starts and stops and into output events. PrestartCheck pings
 * enabled readers in the RFID and camera type ranges and builds a status text and a pass flag. It
 * then disconnects and clears the in-memory RFIDReaders list. SiemensPollingLoop reads PLC tags
 * every 500 ms, groups them by read point, event input and polarity, and acts on matching
 * read_point_events rows when a read value changes. DatabasePollingLoop runs a configured scalar
 * query for each database input on the same cadence and compares the result with a trigger value.
 * Both loops run until aggregatorState.isRunning turns false, and they share
 * RFIDReadDataStorageObject.storage, whose entries they start and stop through
 * TriggerDataCollection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Hosting;
using S7.Net;
using Serilog.Events;
using Symbol.RFID3;
using TrackIS.DataModel;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.Siemens;
using static TrackIS.Service.Net.Domain.DatabaseEventInputStorage;

namespace TrackIS.Service.Net
{
    public partial class TrackISWindowsService : BackgroundService
    {
        #region Functions
        /// <summary>
        /// prestartCheckStatusString gets one line for each pinged reader, and
        /// prestartCheckSuccessul ends up false if any ping raised a PingException. Readers whose
        /// type is -1 or outside 0–40 are not pinged and do not affect the flag. Any other
        /// exception, from the database or from PingHost, leaves the method without a result and
        /// without clearing RFIDReaders.
        /// </summary>
        AggregatorState PrestartCheck()
        {
            AggregatorState result = new AggregatorState();
            // Starts true and is only ever set to false, so a single unreachable reader fails the
            // whole check.
            bool prestartCheckPassed = true;
 
            using (TrackIS_Entities db_context = new TrackIS_Entities())
            {
                // The connection string is set before any query runs, so every query in this block
                // goes to the configured CommonVariables connection string.
                db_context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                // enabled is nullable, so the comparison with (bool?)true excludes rows that are
                // false as well as rows that are null.
                List<reader> enabledReaders = db_context.reader.Where((r => r.enabled == ((bool?)true))).ToList();
                foreach (reader reader in enabledReaders)
                {
                    int id_reader_type = reader.id_reader_type;
                    // Type -1 is skipped outright, so such a reader adds no status line and cannot
                    // fail the check.
                    if (id_reader_type == -1)
                    {
                        continue;
                    }
                    // Types 0 to 19 are pinged on the fixed RFIDFunctions.motorolaPort, not on the
                    // port stored on the reader row.
                    if (id_reader_type >= 0 && id_reader_type < 20)
                    {
                        try
                        {
                            SharedFunctions.PingHost(reader.reader_IPv4.ToString(), (int)RFIDFunctions.motorolaPort);
                            result.prestartCheckStatusString += string.Format("RFID Reader {0} na IP {1} je dosegljiv.", reader.name, reader.reader_IPv4) + Environment.NewLine;
                        }
                        catch (System.Net.NetworkInformation.PingException e)
                        {
                            // The failure is written to the log only at Information level, even
                            // though it fails the whole prestart check.
                            prestartCheckPassed = false;
                            result.prestartCheckStatusString += string.Format("RFID Reader {0} na IP {1} NI DOSEGLJIV!", reader.name, reader.reader_IPv4) + Environment.NewLine;
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), (Exception)e, CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                        }
                    }
                    else if (id_reader_type >= 20 && id_reader_type <= 40)
                    {
                        // Types 20 to 40 inclusive are pinged on the reader row's own port, and
                        // that port is included in the status line.
                        try
                        {
                            SharedFunctions.PingHost(reader.reader_IPv4.ToString(), (int)reader.port);
                            result.prestartCheckStatusString += string.Format("Camera Reader {0} na IP {1}:{2} je dosegljiv.", reader.name, reader.reader_IPv4, reader.port) + Environment.NewLine;
                        }
                        catch (System.Net.NetworkInformation.PingException e)
                        {
                            prestartCheckPassed = false;
                            result.prestartCheckStatusString += string.Format("Camera Reader {0} na IP {1}:{2} NI DOSEGLJIV!", reader.name, reader.reader_IPv4, reader.port) + Environment.NewLine;
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), (Exception)e, CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                        }
                    }
                }
            }

            //Zato, da preverim, če je reader zaprt ...
            foreach (var reader in RFIDReaders)
            {
                // Null entries and readers that are not connected are skipped. A connected reader
                // has its read operation stopped before Disconnect is called.
                if (reader != null && reader.IsConnected)
                {
                    RFIDFunctions.stopReadOperation(reader);
                    reader.Disconnect();
                }
            }
  
            // RFIDReaders is left empty, including the null and disconnected entries that the loop
            // above skipped.
            RFIDReaders.Clear();

            result.prestartCheckSuccessul = prestartCheckPassed;
            return result;
        }

        /// <summary>
        /// Polarity of a Siemens event group: all events positive, all events negative, or a mix
        /// that the polling loop rejects as a configuration error.
        /// </summary>
        public enum EventStatus
        {
            Positive,
            Negative,
            MixedForbiden
        }

        /// <summary>
        /// Classifies a group by its negative_event flags. For example, flags {false,false} give
        /// Positive, {true} gives Negative and {true,false} gives MixedForbiden. A null or empty
        /// Events list throws ArgumentException, so callers must pass a group that holds at least
        /// one event.
        /// </summary>
        public EventStatus GetSiemensEventType(SiemensInputEventGroup group)
        {
            if (group.Events == null || group.Events.Count == 0)
                throw new ArgumentException("Event group is empty.");

            bool hasNegative = group.Events.Any(e => e.negative_event);
            bool hasPositive = group.Events.Any(e => !e.negative_event);

            if (hasNegative && hasPositive)
                return EventStatus.MixedForbiden;
            if (hasNegative)
                return EventStatus.Negative;

            return EventStatus.Positive;
        }

        /// <summary>
        /// Polls the given PLC inputs until aggregatorState.isRunning is false. The groups and
        /// their event objects are built once before the loop and reused on every pass. Exceptions
        /// inside the loop are caught and logged under a back-off, so a failing PLC is retried on
        /// the next pass instead of ending the loop.
        /// </summary>
        private void SiemensPollingLoop(List<SiemensInputEvent> siemensPollingInputs)
        {
            DateTime nextLog = DateTime.MinValue;
            int errorCount = 0;
            //Trick to update this context even if the DB changes
            using (TrackIS_Entities db_context = new TrackIS_Entities())
            {
                db_context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
                // Keyed as "IPv4:field definition" and cleared at the start of each group.
                Dictionary<string, string> readValues = new Dictionary<string, string>();
                // Holds the "-1" extra-info entry from the latest read in the current group, so
                // the error logs below can append it. It is reset to null at the start of each
                // group.
                string additionalInfoString = null;
                // A single request list is reused for every tag. It is cleared and refilled with
                // one entry before each ReadFromPLC call, so each tag is read by its own call.
                LinkedList<SiemensReadRequestStructure> readDefinition = new LinkedList<SiemensReadRequestStructure>();
                // Events that share read point, event input and negative_event form one group.
                // Every group built here therefore has a single polarity and at least one event.
                // EventInputName is taken from the group's first event.
                List<SiemensInputEventGroup> siemensGroups = siemensPollingInputs.GroupBy(e => new { e.readpoint_id, e.id_event_input, e.negative_event }).Select(
                    g => new SiemensInputEventGroup
                    {
                        ReadpointId = g.Key.readpoint_id,
                        EventInputId = g.Key.id_event_input,
                        EventInputName = g.First().event_input_name,
                        Events = g.ToList(),
                        LastReadValue = null
                    }
                    ).ToList();

                errorCount = 0;
                nextLog = DateTime.MinValue;
                // The running flag is only checked between whole passes, so a stop request waits
                // until every group's PLC reads in the current pass have finished.
                while (aggregatorState.isRunning)
                {

                    try
                    {
                        ///Sleep is here to prevent potential DOS
                        Thread.Sleep(500);
                        foreach (SiemensInputEventGroup siemensGroup in siemensGroups)
                        {
                            readValues.Clear();
                            additionalInfoString = null;

                            foreach (SiemensInputEvent siemensEvent in siemensGroup.Events)
                            {
                                readDefinition.Clear();
                                readDefinition.AddLast(new SiemensReadRequestStructure
                                {
                                    varType = siemensEvent.siemens_var_type,
                                    address = siemensEvent.siemens_field_definition
                                });

                                // Reads one tag from an S7-1500 CPU at the event's IPv4 address.
                                // The code below expects the result to be keyed by field
                                // definition, with an optional "-1" entry for extra information.
                                Dictionary<string, string> tagValues = SiemensFunctions.ReadFromPLC(CpuType.S71500, siemensEvent.siemens_IPv4, 0, 1, readDefinition);

                                ///Check for additional info.
                                if (tagValues.ContainsKey("-1")){
                                    additionalInfoString = tagValues["-1"];
                                }
                                string mapToKey = siemensEvent.siemens_IPv4 + ":" + siemensEvent.siemens_field_definition;
                                // If the result has no entry for the field definition, this
                                // Dictionary indexer throws KeyNotFoundException. The outer catch
                                // logs it, and the remaining groups are skipped for this pass.
                                readValues[mapToKey] = tagValues[siemensEvent.siemens_field_definition];
                                // The value is stored on the event object, which lives for the
                                // whole loop, so it carries over from one pass to the next.
                                siemensEvent.lastReadValue = tagValues[siemensEvent.siemens_field_definition];
                            }
                            if (siemensGroup.Events.Count > 0)
                            {
                                // Actions fire only on passes where at least one event in the
                                // group reports readValueChanged. A group that keeps evaluating
                                // true without a change does not fire again.
                                if (siemensGroup.Events.Any(item => item.readValueChanged))
                                {
                                     EventStatus evStatus = GetSiemensEventType(siemensGroup);
                                    bool evalTrue = siemensGroup.EvaluateEventGroup();
                                    
                                    // Positive groups act when the evaluation is true, and
                                    // negative groups act when it is false. The opposite outcome
                                    // does nothing for either polarity.
                                    switch (evStatus)
                                    {
                                        case EventStatus.Positive:
                                            if (evalTrue)
                                            {
                                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"PLC values changed an match for input event {siemensGroup.EventInputName} with id ({siemensGroup.EventInputId}). Event type: {evStatus}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information); ;

                                                //Haha! The trick is that we do not send data away yet, but when the PLC signals positive value. When PLC signals negative value, we send data away. 
                                                db_context.read_point_events.Where(_events => _events.event_input.id == siemensGroup.EventInputId
                                                                                                           && _events.event_input.trigger_rfid_reading == true
                                                                                                           && _events.read_point.reader.enabled == true
                                                                                                           && _events.negative_event == false).ToList()
                                                                                                          .ForEach(_inputEvent =>
                                                                                                          {
                                                                                                              //Trigger storageobject to save incomming data ...

                                                                                                              SendMessageToManagers($"POSITIVE PLC TRIGGER RFID:ACCEPTED BEGIN");
                                                                                                              //tle pošleš sporočilo (če ne obstaja že obstoječi metapodatek!
                                                                                                              if (!RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].IsDataCollectionTriggered())
                                                                                                              {
                                                                                                                  // Collection is started only if this read point is
                                                                                                                  // not already collecting, so repeated positive
                                                                                                                  // changes do not restart it. The event input id is
                                                                                                                  // passed along with the start.
                                                                                                                  SendMessageToManagers($"POSITIVE PLC TRIGGER RFID: DATA ALL GOOD (START)");
                                                                                                                  RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerDataCollection(true, _inputEvent.id_event_input);
                                                                                                              }
                                                                                                          });
                                                // Rows whose event input does not trigger RFID
                                                // reading get output events straight away, without
                                                // collecting data, with false as the last argument
                                                // for a positive trigger.
                                                db_context.read_point_events.Where(_events => _events.event_input.id == siemensGroup.EventInputId
                                                                                            && _events.event_input.trigger_rfid_reading == false
                                                                                            && _events.read_point.reader.enabled == true
                                                                                            && _events.negative_event == false).ToList()
                                                                                           .ForEach(_inputEvent =>
                                                                                           {
                                                                                                //Trigger storageobject to save incomming data ...

                                                                                                SendMessageToManagers($"POSITIVE PLC TRIGGER {siemensGroup.EventInputName} | GENERATING OUTPUT EVENTS (NO RFID Collecting)");
                                                                                                GenerateOutputEvents(_inputEvent.id_read_point, _inputEvent.id_event_input, null, false);
                                                                                           });
                                            }
                                            break;
                                        case EventStatus.Negative:
                                            // A negative group acts when its evaluation turns
                                            // false, which is the mirror of the positive case
                                            // above.
                                            if (!evalTrue)
                                            {
                                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"PLC values changed an NOT match (negative trigger) for input event {siemensGroup.EventInputName} with id ({siemensGroup.EventInputId}). Event type: {evStatus}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information); ;

                                                //Haha! The trick is that we do not send data away yet, but when the PLC signals positive value. When PLC signals negative value, we send data away. 
                                                db_context.read_point_events.Where(_events => _events.event_input.id == siemensGroup.EventInputId
                                                                                                           && _events.event_input.trigger_rfid_reading == true
                                                                                                           && _events.read_point.reader.enabled == true
                                                                                                           && _events.negative_event == true).ToList()
                                                                                                          .ForEach(_inputEvent =>
                                                                                                          {
                                                                                                              //Trigger storageobject to save incomming data ...
                                                                                                              if (RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].IsDataCollectionTriggered() && RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerAutoStopInms == 0)
                                                                                                              {
                                                                                                                  // Collection is stopped only if it is running and
                                                                                                                  // TriggerAutoStopInms is 0. A read point with a
                                                                                                                  // nonzero auto-stop value is left running by this
                                                                                                                  // loop.
                                                                                                                  SendMessageToManagers($"NEGATIVE PLC TRIGGER RFID:DATA ALL GOOD (STOP)");
                                                                                                                  RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerDataCollection(false, _inputEvent.id_event_input);
                                                                                                              }
                                                                                                          });
                                                db_context.read_point_events.Where(_events => _events.event_input.id == siemensGroup.EventInputId
                                                                                            && _events.event_input.trigger_rfid_reading == false
                                                                                            && _events.read_point.reader.enabled == true
                                                                                            && _events.negative_event == true).ToList()
                                                                                           .ForEach(_inputEvent =>
                                                                                           {
                                                                                                //Trigger storageobject to save incomming data ...
                                                                                                SendMessageToManagers($"NEGATIVE PLC TRIGGER {siemensGroup.EventInputName} | GENERATING OUTPUT EVENTS (NO RFID Collecting)");
                                                                                               // Negative rows without RFID reading pass true as
                                                                                               // the last argument, the counterpart of the false
                                                                                               // used for positive rows.
                                                                                               GenerateOutputEvents(_inputEvent.id_read_point, _inputEvent.id_event_input, null, true);
                                                                                           });
                                            }
                                            break;
                                        case EventStatus.MixedForbiden:
                                            // The throw lands in the outer catch, so the
                                            // configuration error is logged under the shared
                                            // back-off. The remaining groups in this pass are
                                            // skipped, and polling continues on the next pass.
                                            throw new Exception("Application Error in configuration - same event cannot be positive and negative at the same time");

                                    }
                                }
                            }
                            else
                            {
                                // Reached only when a group has no events. It reports a read with
                                // no result, limited in frequency by nextLog.
                                String additionalTextInfo = "";
                                DateTime currentTime = DateTime.Now;
                                if (currentTime >= nextLog)
                                {
                                    SendMessageToManagers($"Napaka pri branju PLC (B) {siemensGroup.EventInputName}: ni rezultata pri branju!");
                                    if (additionalInfoString != null) { 
                                        additionalTextInfo = " Additional info: "+ additionalInfoString;
                                    }
                                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Napaka pri branju PLC {siemensGroup.EventInputName} : ni rezultata pri branju! {DateTime.Now} {additionalTextInfo}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                                    // The interval doubles with each logged error and is capped at
                                    // 300 s. errorCount 0, 1 and 2 give 1, 2 and 4 s, and from
                                    // errorCount 9 (2^9 = 512) it stays at 300 s. errorCount is
                                    // never reset inside the loop, so once the cap is reached it
                                    // holds even after reads recover.
                                    int nextInterval = (int)Math.Min(Math.Pow(2, errorCount), 300);
                                    nextLog = currentTime.AddSeconds(nextInterval);
                                    errorCount++;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Shares nextLog and errorCount with the no-result branch, so both kinds
                        // of error draw on one back-off. Exceptions that occur before nextLog is
                        // reached are not reported at all.
                        DateTime currentTime = DateTime.Now;
                        if (currentTime >= nextLog)
                        {
                            // Managers receive the full stack trace as well as the exception
                            // message.
                            SendMessageToManagers("Generalna napaka pri branju PLC (C) " + e.Message + " Stack trace: "+ e.StackTrace);

                            String additionalTextInfo = "";
                            // additionalInfoString still holds the value from the group that was
                            // being processed when the exception occurred, or null if no "-1"
                            // entry had been read yet.
                            if (additionalInfoString != null)
                            {
                                additionalTextInfo = " Additional info: " + additionalInfoString;
                            }
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Generalna napaka pri branju PLC {e.Message} Stack trace: {e.StackTrace} {additionalTextInfo}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                            int nextInterval = (int)Math.Min(Math.Pow(2, errorCount), 300);
                            nextLog = currentTime.AddSeconds(nextInterval);
                            errorCount++;
                        }
                    }
                }
            }
        }

    

        /// <summary>
        /// Polls one scalar query per database input until aggregatorState.isRunning is false.
        /// Collection starts while the result equals db_trigger_value and stops otherwise, and
        /// output events fire once for each new match.
        /// </summary>
        private void DatabasePollingLoop(List<DatabaseEventInput> databasePollingInputs)
        {
            // Each input keeps one SqlConnection for the whole loop. The connection is opened and
            // closed around every query rather than held open.
            List<(DatabaseEventInput, SqlConnection)> dbEventInputTuple = new List<(DatabaseEventInput, SqlConnection)>();
            databasePollingInputs.ForEach(inputEvent =>
                {
                    try
                    {
                        // An input whose connection string the SqlConnection constructor rejects
                        // is logged and left out of the list, so it is never polled.
                        SqlConnection sqlConn = new SqlConnection(inputEvent.db_connection_string);
                        dbEventInputTuple.Add((inputEvent, sqlConn));
                    }
                    catch (Exception ex)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    }

                });

            using (TrackIS_Entities db_context = new TrackIS_Entities())
            {
                db_context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
                
                //Trick to update this context even if the DB changes
                HashSet<DatabaseEventInput> triggeredInputs = new HashSet<DatabaseEventInput>();
                while (aggregatorState.isRunning)
                {
                    ///Sleep is here to prevent potential DOS
                    Thread.Sleep(500);

                    // Failures are caught separately for each input, so the other inputs are still
                    // polled in the same pass.
                    foreach ((DatabaseEventInput databaseEventInput, SqlConnection dbConn) in dbEventInputTuple)
                    {
                        try
                        {
                            using (SqlCommand command = new SqlCommand(databaseEventInput.db_trigger_query, dbConn))
                            {
                                // If Open throws, the outer catch logs it and this input is tried
                                // again on the next pass.
                                dbConn.Open();

                                ///On executing, we can have Invalid Coumn error (app crashed)
                                string dbQueryValue = string.Empty; ;
                                // The inner catch keeps a failing query from skipping Close below,
                                // so the connection is not left open for the next pass.
                                // dbQueryValue stays empty in that case.
                                try
                                {
                                    // A null result becomes an empty string, which is then
                                    // compared with db_trigger_value like any other value.
                                    dbQueryValue = command.ExecuteScalar()?.ToString() ?? string.Empty;
                                }
                                catch(Exception dbex)
                                {
                                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), dbex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);

                                }

                                dbConn.Close();

                               // While the value keeps matching,
                               // this branch runs on every 500 ms pass and sends the START
                               // messages each time, but collection is only started when it is not
                               // already running, and output events only on the first matching pass.
                               if (dbQueryValue == databaseEventInput.db_trigger_value)
                               {
                                    // Unlike the PLC loop, these queries do not filter on
                                    // negative_event, so rows of either polarity for this input
                                    // are started here and stopped in the else branch.
                                    SendMessageToManagers($" DATABASE TRIGGER {databaseEventInput.name} START VALUE");

                                   //Haha! The trick is that we do not send data away yet, but when the PLC signals positive value. When PLC signals negative value, we send data away. 
                                   db_context.read_point_events.Where(_events => _events.event_input.id == databaseEventInput.id_event_input
                                                                                              && _events.event_input.trigger_rfid_reading == true
                                                                                              && _events.read_point.reader.enabled == true).ToList()
                                                                                             .ForEach(_inputEvent =>
                                                                                             {
                                                                                                 //Trigger storageobject to save incomming data ...

                                                                                                 SendMessageToManagers($" DATABASE TRIGGER:ACCEPTED BEGIN");
                                                                                                 //tle pošleš sporočilo (če ne obstaja že obstoječi metapodatek!
                                                                                                 if (!RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].IsDataCollectionTriggered())
                                                                                                 {
                                                                                                     SendMessageToManagers($" DATABASE TRIGGER: DATA ALL GOOD (START)");
                                                                                                     // Collection starts only for read points that are
                                                                                                     // not already collecting, with the event input id
                                                                                                     // passed along.
                                                                                                     RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerDataCollection(true, _inputEvent.id_event_input);
                                                                                                 }
                                                                                             });

                                   // Add returns true only when the input was not already in the
                                   // set, that is, on the first match after a non-match or at
                                   // start-up. The if governs only the single statement that
                                   // follows it.
                                   if (triggeredInputs.Add(databaseEventInput))
                                   db_context.read_point_events.Where(_events => _events.event_input.id == databaseEventInput.id_event_input
                                                                                && _events.event_input.trigger_rfid_reading == false
                                                                                && _events.read_point.reader.enabled == true).ToList()
                                                                               .ForEach(_inputEvent =>
                                                                               {
                                                                                   //Trigger storageobject to save incomming data ...

                                                                                   SendMessageToManagers($" DATABASE TRIGGER {databaseEventInput.name}: GENERATING OUTPUT EVENTS (NO RFID Collecting)");
                                                                                   GenerateOutputEvents(_inputEvent.id_read_point, _inputEvent.id_event_input, null, false);
                                                                               });
                               }
                               else
                               {
                                    // Removing the input here re-arms the rising edge for its next
                                    // match. Unlike the PLC loop, a non-match generates no output
                                    // events; it only stops RFID collection.
                                    triggeredInputs.Remove(databaseEventInput);
                                    db_context.read_point_events.Where(_events => _events.event_input.id == databaseEventInput.id_event_input
                                                                                               && _events.event_input.trigger_rfid_reading == true
                                                                                               && _events.read_point.reader.enabled == true).ToList()
                                                                                              .ForEach(_inputEvent =>
                                                                                              {
                                                                                                  //Trigger storageobject to save incomming data ...
                                                                                                  if (RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].IsDataCollectionTriggered() && RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerAutoStopInms == 0)
                                                                                                  {
                                                                                                      // Runs only when the read point is collecting and
                                                                                                      // TriggerAutoStopInms is 0, so a non-match on every
                                                                                                      // pass does nothing to read points that are idle or
                                                                                                      // use auto-stop.
                                                                                                      SendMessageToManagers($" DATABASE TRIGGER:DATA ALL GOOD (STOP)");
                                                                                                      RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerDataCollection(false, _inputEvent.id_event_input);
                                                                                                  }
                                                                                              });
                               }
                            }

                        }
                        catch (Exception e) {
                            // Logged on every failing pass with no back-off, unlike the PLC loop,
                            // so a lasting error adds a log entry about every 500 ms.
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), e, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                        }
                    }
                }
            }
        }


        #endregion
    }
}
