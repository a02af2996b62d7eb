/*
 * Connects the reader hardware side of the service to the manager clients: it writes tag memory
 * through a reader, reacts to reader input-port and disconnection events, and pushes state and
 * text messages to registered manager endpoints over HTTP. Input-port changes are matched against
 * read-point events stored in the database; those events start tag collection, or stop it through
 * a per-read-point cancellable delay. Manager requests are not awaited; a continuation watches
 * each one, records when a client first failed and, after a grace period, puts it on the shared
 * unresponsive list. The next state or message broadcast then removes those clients from the
 * active list, cancels their pending requests and clears the shared list, under a lock object it
 * shares with the failure continuation.
 */
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Opc.Ua.Client;
using S7.Net;
using Symbol.RFID3;
using static Symbol.RFID3.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TrackIS.Connector.Jalrofen.BRISALIO.Net;
using TrackIS.Connector.BRISALIO.Pralnica.In.Prese.Net;
using TrackIS.Connector.Qualenix.Gate;
using TrackIS.DataModel;
using TrackIS.Service.CustomEventArgs;
using TrackIS.Service.Domain;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.Siemens;

namespace TrackIS.Service.Net
{
    public partial class TrackISWindowsService : BackgroundService
    {
        /// <summary>
        /// Writes ValueInHex into one memory bank of the tag whose ID is given, using the reader
        /// that owns the read point. Input problems and unexpected exceptions come back as a
        /// one-element list holding a message. When the write is attempted and the reader API
        /// succeeds or reports an operation or usage failure, the list has three elements. Tag
        /// reading on the reader is paused for the write and restarted afterwards with that
        /// reader's stored settings.
        /// </summary>
        internal List<String> WriteRFIDTagMemory(int ReadPointId,string TagIDInHex, string MemoryBank, string Password, ushort Offset, ushort LengthInBytes, string ValueInHex)
        {
            // Nothing is written while the aggregator is stopped; the caller gets a single message
            // instead.
            if (aggregatorState.isRunning)
            {
                int iMemoryBank = -1;
                // Maps the bank name, compared case-insensitively, to the numeric value later cast
                // to MEMORY_BANK; for example "memory_bank_user" becomes 3. Any other name returns
                // before the reader is touched.
                switch (MemoryBank.ToUpper())
                {
                    case "MEMORY_BANK_RESERVED":
                        iMemoryBank = 0;
                        break;
                    case "MEMORY_BANK_EPC":
                        iMemoryBank = 1;
                        break;
                    case "MEMORY_BANK_TID":
                        iMemoryBank = 2;
                        break;
                    case "MEMORY_BANK_USER":
                        iMemoryBank = 3;
                        break;
                    default:
                        return new List<string>() { "Select valid memory bank (MEMORY_BANK_RESERVED, MEMORY_BANK_EPC, MEMORY_BANK_TID or MEMORY_BANK_USER)" };
                }


                // Read points are keys of the shared read storage; each entry knows the reader it
                // belongs to, and that reader performs the write.
                if (RFIDReadDataStorageObject.storage.ContainsKey(ReadPointId)) //check read point exists - not neccessary.
                {
                    RFIDReader rfidReaderObject = RFIDReadDataStorageObject.storage[ReadPointId].ParentRFIDReader;

                    // Reading is stopped before the access operation and the finally block below
                    // restarts it, so the reader goes back to reading on every path past this
                    // point, including the early validation returns inside the try.
                    RFIDFunctions.stopReadOperation(rfidReaderObject);
                    // Preset to a successful write; only the two reader-exception handlers
                    // overwrite it, so reaching the end without an exception reports success.
                    RFIDFunctions.AccessOperationResult accessOperationResult = new RFIDFunctions.AccessOperationResult();
                    accessOperationResult.m_OpCode = ACCESS_OPERATION_CODE.ACCESS_OPERATION_WRITE;
                    accessOperationResult.m_Result = RFIDResults.RFID_API_SUCCESS;

                    try
                    {
                        ushort lengthInBytes = LengthInBytes;

                        if (TagIDInHex.Length == 0)
                            return new List<String>() { "No TagID is defined" };


                        // ValueInHex needs at least two hex digits per byte; digits beyond
                        // LengthInBytes * 2 are ignored. For example LengthInBytes 4 needs 8
                        // digits, so "A1B2C3" is refused.
                        if ((lengthInBytes * 2) > ValueInHex.Length)
                            return new List<String>() { "Data length has to be a word size (LengthInBytes 1 => 2 HEX values, LengthInBytes 2 => 4 HEX Values....)" };

                        // The write must cover whole 2-byte words, which the pairwise loop below
                        // relies on: with an odd length its second assignment would index one byte
                        // past the array.
                        if ((lengthInBytes % 2) != 0)
                            return new List<String>() { "Data length has to be a even number" };

                        /////////////////////////////////////////////////////////////////////////////////////////
                        //READ TAG ID
                        string strReadTagID = TagIDInHex;


                        //WRITE PASSWORD
                        string strPassword = Password;
                        // The access password stays 0 when the Password text is empty.
                        Symbol.RFID3.TagAccess.WriteAccessParams writeAccessParams = new Symbol.RFID3.TagAccess.WriteAccessParams();
                        writeAccessParams.AccessPassword = 0;

                        if (strPassword.Length > 0)
                        {
                            // Only a lowercase "0x" prefix is removed before the rest is parsed as
                            // a hexadecimal 32-bit value; non-hex text or a value too large for 32
                            // bits throws and is returned as a message by the general catch.
                            if (strPassword.StartsWith("0x")) { strPassword = strPassword.Substring(2,strPassword.Length-2); }
                            writeAccessParams.AccessPassword = uint.Parse(strPassword, System.Globalization.NumberStyles.HexNumber);
                        }

                        //WRITE MEMORY BANK
                        writeAccessParams.MemoryBank = (MEMORY_BANK)iMemoryBank;

                        //WRITE OFFSET
                        writeAccessParams.ByteOffset =  (uint)Offset;

                        //UINT32 WriteDataLength
                        writeAccessParams.WriteDataLength = (uint)lengthInBytes;

                        //BYTE[] WriteData
                        byte[] strWriteData = new byte[writeAccessParams.WriteDataLength];


                        // Fills the buffer two bytes per step from consecutive hex digit pairs:
                        // with LengthInBytes 4 and ValueInHex "A1B2C3D4", step i = 0 reads digits
                        // 0-1 and 2-3 into bytes 0 and 1, and step i = 2 reads digits 4-5 and 6-7
                        // into bytes 2 and 3.
                        for (int i=0; i < writeAccessParams.WriteDataLength; i+=2)
                        {
                            strWriteData[i] = byte.Parse(ValueInHex.Substring(i*2,2), System.Globalization.NumberStyles.HexNumber);
                            strWriteData[i+1] = byte.Parse(ValueInHex.Substring((i+1)*2,2), System.Globalization.NumberStyles.HexNumber);
                        }

                        writeAccessParams.WriteData = strWriteData;

                        // Performs the write synchronously against the given tag ID; reader-side
                        // failures surface as the two library exceptions handled below and are
                        // reported in the three-element result rather than as a message.
                        rfidReaderObject.Actions.TagAccess.WriteWait(strReadTagID, writeAccessParams, null);
                    }
                    catch (OperationFailureException opExp)
                    {
                        // The reader's own result code and texts replace the preset success
                        // values.
                        accessOperationResult.m_Result = opExp.Result;
                        accessOperationResult.m_StatusDescription = opExp.StatusDescription;
                        accessOperationResult.m_VendorMessage = opExp.VendorMessage;
                    }
                    catch (InvalidUsageException exc)
                    {
                        // Usage errors are reported as a parameter error together with the
                        // library's info text.
                        accessOperationResult.m_Result = RFIDResults.RFID_API_PARAM_ERROR;
                        accessOperationResult.m_StatusDescription = exc.Info;
                        accessOperationResult.m_VendorMessage = exc.VendorMessage;

                    }
                    catch (Exception Exp)
                    {
                        // Any other exception, such as a hex parse failure, ends the call with
                        // only its message; reading is still restarted by finally.
                        return new List<String>() { Exp.Message };
                    }
                    finally
                    {
                        // Reading restarts with the settings stored under this reader's host name,
                        // each stored field passed back to startReadOperation.
                        _readerRFIDSettings.TryGetValue(rfidReaderObject.HostName, out var settings);
                        RFIDFunctions.startReadOperation(
                            rfidReaderObject,
                            settings.fastMode,
                            settings.rfState,
                            settings.antDwell,
                            settings.antPowerIdx,
                            settings.configuredPorts);
                    }

                    // Three entries in fixed order: result code name, status description, vendor
                    // message.
                    List<String> result = new List<String>();
                    result.Add(accessOperationResult.m_Result.ToString());
                    result.Add(accessOperationResult.m_StatusDescription);
                    result.Add(accessOperationResult.m_VendorMessage);

                    return result;

                }

                // Reached when the read point has no entry in the read storage.
                return new List<String>() { "Read point not valid (no reader found for given read point)" };
                }
                else
                {
                return new List<String>() { "Aggregator is not running" };
            }
        }


        /// <summary>
        /// Returns the machine name of the host running the service.
        /// </summary>
        internal static String GetAggregatorHostName()
        {
            String hostName = System.Environment.MachineName;

            return hostName;
        }




        /// <summary>
        /// Handles reader status events. A nonzero port number marks an input-port change: managers
        /// get the reader's input states and, while the aggregator runs, the read-point events
        /// bound to that port are evaluated in three passes that start collection, schedule delayed
        /// stops and feed multi-condition inputs to their handler. A zero port number is treated as
        /// a disconnection notice, where a lost connection triggers an immediate revive and a
        /// reader exception is only logged. A null event is ignored.
        /// </summary>
        private void Events_ReaderIOChangeStatusNotify(object sender, StatusEventArgs e)
        {
            if (e != null)
            {
                if (e.StatusEventData.GPIEventData.PortNumber != 0) //not disconnect...
                {
                    // The managers get the reader's address with the states of all its inputs.
                    RFIDReader gpiReader = RFIDReaders.FirstOrDefault(rdr => rdr.HostName == ((Events)sender).HostName);
                    // The manager notification goes out even while the aggregator is stopped; it
                    // holds one entry per configured input, numbered from 1.
                    if (gpiReader != null)
                    {
                        GPIStatusEvent?.Invoke(this, new ReaderGPIStateEventArgs(gpiReader.HostName, Enumerable.Range(1, gpiReader.Config.GPI.Length).Select(port => new GPIPortState() { PortId = port, PortState = gpiReader.Config.GPI[port].PortState }).ToList()));
                    }

                    // Collection is only started or stopped while the aggregator runs.
                    if (aggregatorState.isRunning)
                    {
                        // One database context serves all three passes and is handed on to the
                        // multi-GPIO handler in the third, so it stays open until that pass ends.
                        using (var context = new TrackIS_Entities())
                        {
                            context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                            // Start pass: events on this port that start reading, belong to an
                            // enabled reader and have a trigger value. Only those whose trigger
                            // value equals the new port state fire; the rest are skipped.
                            context.read_point_events
                            .Where(_events => _events.event_input.reader_io_port_number == (int)e.StatusEventData.GPIEventData.PortNumber
                            && _events.event_input.reader_io_trigger_value != null && _events.event_input.trigger_rfid_reading == true && _events.read_point.reader.enabled == true).ToList()
                            .ForEach(_events =>
                            {
                                if (_events.event_input.reader_io_trigger_value == e.StatusEventData.GPIEventData.GPIPortState)
                                {
                                    //START TAG COLLECTION

                                    if (_events.event_input.id_input_event_type == 4) //multi condition gpio (must be enabled first - manually)
                                    {
                                        // For a multi-condition input (type 4), every condition
                                        // not yet ended must have a value, read as 1 for true and
                                        // anything else for false, equal to the new state of the
                                        // changed port. For example, with two open conditions
                                        // valued 1 and 1 and the port going high, both match and
                                        // collection starts; one condition valued 0 blocks it.
                                        // With no open conditions All is true and collection
                                        // starts.
                                        if (_events.event_input.multi_gpio_event.Where(_multiConditionEvent => !_multiConditionEvent.ended).All(
                                            _multiConditionEvent =>
                                            {
                                                bool ioValue = Convert.ToInt32(_multiConditionEvent.value) == 1;

                                                bool ret = (ioValue == e.StatusEventData.GPIEventData.GPIPortState);

                                                return ret;

                                            }))
                                        {
                                            RFIDReadDataStorageObject.storage[_events.id_read_point].TriggerDataCollection(true, _events.event_input.id); //actual number is necessary because of stacking option (multi gpio event-> stack option enabled->stop->start->all events different start!)
                                        }


                                    }
                                    else
                                    {
                                        // Single-port inputs start collection as soon as the
                                        // trigger value matches, tagged with the input id.
                                        RFIDReadDataStorageObject.storage[_events.id_read_point].TriggerDataCollection(true, _events.event_input.id);
                                    }
                                }
                            });


                            // Stop pass: same filter with trigger_rfid_reading false; matching
                            // events do not stop at once but go through the delayed stop with the
                            // reader's tag_stop_delay.
                            context.read_point_events
                            .Where(_events => _events.event_input.reader_io_port_number == (int)e.StatusEventData.GPIEventData.PortNumber
                            && _events.event_input.reader_io_trigger_value != null && _events.event_input.trigger_rfid_reading == false && _events.read_point.reader.enabled == true).ToList()
                            .ForEach(_events =>
                            {
                                if (_events.event_input.reader_io_trigger_value == e.StatusEventData.GPIEventData.GPIPortState) //active event inputs only
                                {
                                    //STOP TAG COLLECTION

                                    if (_events.event_input.id_input_event_type == 4) //multi condition gpio 
                                    {
                                        context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                                        // Unlike the start pass, the stop pass checks all
                                        // conditions, ended ones included.
                                        if (_events.event_input.multi_gpio_event.All(_multiConditionEvent =>
                                        {
                                            bool ioValue = Convert.ToInt32(_multiConditionEvent.value) == 1;

                                            return (ioValue == e.StatusEventData.GPIEventData.GPIPortState);

                                        }))
                                        {
                                            // A null tag_stop_delay stops without waiting; a value
                                            // waits that many milliseconds unless another stop for
                                            // the same read point arrives first.
                                            StopTriggerDataCollectionWithDelay(_events.id_read_point, _events.event_input.id, "GPIO stop event", _events.read_point.reader.tag_stop_delay);
                                        }
                                    }
                                    else
                                    {

                                        StopTriggerDataCollectionWithDelay(_events.id_read_point, _events.event_input.id, "GPIO stop event", _events.read_point.reader.tag_stop_delay); //after condition fulfilled...
                                    }
                                }

                            });


                            // Third pass: it walks the active multi-condition entries on the
                            // changed port and hands each to the multi-GPIO handler, which evaluates
                            // the input's conditions and starts or stops collection.
                            context.read_point_events
                            .Where(_events =>
                                _events.read_point.reader.enabled == true && RFIDReadDataStorageObject.storage.Count > 0
                                && _events.event_input.id_input_event_type == 4) //multi condition gpio (this is ALL multievents - that is on refresh UI - so MAIN change port has to be sent)
                                .ToList()
                                .ForEach((_events) =>
                                {
                                    // Only conditions on the changed port that are still open,
                                    // have a value and belong to this input are handed on; the
                                    // handler receives the shared context plus the original sender
                                    // and event arguments.
                                    _events.event_input.multi_gpio_event
                                    .Where(_multiConditionEvent => !_multiConditionEvent.ended
                                        && _multiConditionEvent.event_input_id == _events.event_input.id && _multiConditionEvent.port == (int)e.StatusEventData.GPIEventData.PortNumber && _multiConditionEvent.value != null).ToList()
                                        .ForEach(_result =>
                                        {
                                            Boolean sequenceMatters = (Boolean)_events.event_input.multi_gpio_event_event_sequence_matters;
                                            new MultiGpioHandler() { Service = new ServiceContext() { context = context, EventScope = new GpioEventScope() { Owner = this, sender = sender, e = e } }, _inputEvent = _events }.HandleMultiGpioEvent(_result);
                                        });
                                });
                        }
                    }
                }
                else //disconnect/exception from readers
                {
                    // The lost-connection flag is checked first, so an event carrying both flags
                    // is handled as a lost connection and revived. The reader is found by matching
                    // its reported computer name to the sender's text.
                    if (e.StatusEventData.DisconnectionEventData.DisconnectEventInfo.HasFlag(DISCONNECTION_EVENT_TYPE.CONNECTION_LOST))
                    {
                        RFIDReader reader = RFIDReaders.Where(rdr => rdr.Info.ComputerName == sender.ToString()).First();
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Detected CONNECTION LOST event on reader " + reader.HostName + "...init immediate revive!", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning, null);
                        ReaderState readerState = new ReaderState(reader.HostName, "", ReaderStateStatus.CONNECTION_LOST);

                        // Revival starts right away from inside the event handler, with the state
                        // marked as connection lost.
                        ReviveReader(reader, readerState);
                    }
                    else if (e.StatusEventData.DisconnectionEventData.DisconnectEventInfo.HasFlag(DISCONNECTION_EVENT_TYPE.READER_EXCEPTION))
                    {
                        // A reader exception is logged with its flags, but the reader is not
                        // revived here.
                        RFIDReader reader = RFIDReaders.Where(rdr => rdr.Info.ComputerName == sender.ToString()).First();
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Detected READER_EXCEPTION event on reader " + reader.HostName + " INFO: " + e.StatusEventData.DisconnectionEventData.DisconnectEventInfo.ToString(), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error, null);
                    }
                }
            }
        }

        /// <summary>
        /// Only one delayed stop is pending at any time for a read point: a new call cancels the
        /// read point's previous wait, so that earlier stop never runs. For example, stop A with
        /// delay 500 followed 200 ms later by stop B of the same read point means only B's stop happens.
        /// </summary>
        public async void StopTriggerDataCollectionWithDelay(int id_read_point, int id_event_input, string name, int? delay)
        {
            // Ensure only one delayed execution at a time per read point (cancel its previous delay)
            CancellationTokenSource delayTokenSource = new CancellationTokenSource();
            // Registers the new source for the read point, or cancels the one already registered
            // and replaces it. The cancelled call's Task.Delay then throws TaskCanceledException
            // and that call ends silently. A source left by a call that already finished is
            // cancelled too, which has no effect on it.
            _cancellationTokenSourceDelayStoppingTrigger.AddOrUpdate(id_read_point, delayTokenSource, (_, previous) => { previous.Cancel(); return delayTokenSource; });

            try
            {
                if (delay.HasValue)
                {
                    // Waits delay milliseconds, e.g. 500 for a reader tag_stop_delay of 500;
                    // without a value the stop follows immediately.
                    await Task.Delay(delay.Value, delayTokenSource.Token);
                }
                // Managers are told before the stop takes effect; with no delay the text reports 0
                // ms.
                SendMessageToManagers($" MULTI IO TRIGGER {name} :DATA ALL GOOD (STOP WAS DELAYED FOR {delay.GetValueOrDefault()} ms BECAUSE OF TRIGGER STACKING OPTION ENABLED) ");

				
				// Stops collection for the read point under the event input that asked for it, the
				// same input id the start pass passes in.
				RFIDReadDataStorageObject.storage[id_read_point].TriggerDataCollection(false, id_event_input);
            }
            catch (TaskCanceledException)
            {
                // Task was canceled because a newer delay overrode it – ignore silently
            }
        }

        /// <summary>
        /// Lists, as text lines, the conditions on one port of one reader for each enabled
        /// multi-condition input (type 4) that starts reading; ended conditions are included.
        /// Returns an empty list when the aggregator is stopped or nothing matches. A line looks
        /// like "port: 3 condition:X sequence: 2", where the sequence part shows a fixed text
        /// instead of the number when the input's order does not matter.
        /// </summary>
        internal List<String> GetMultiIOEventCondition(String hostname, int portNumber)
        {
            List<String> retStringList = new List<string>();

            if (aggregatorState.isRunning)
            {
                using (var context = new TrackIS_Entities())
                {
                    context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;


                    context.read_point_events


                    .Where(_events => _events.read_point.reader.enabled == true &&
                                        _events.event_input.trigger_rfid_reading == true && RFIDReadDataStorageObject.storage.Count > 0 &&
                                        _events.event_input.id_input_event_type == 4) //multi condition gpio (this is ALL multievents - that is on refresh UI - so MAIN change port has to be sent)
                    .ToList()
                    .ForEach((_inputEvent) =>
                    {
                        if (RFIDReadDataStorageObject.storage.Count > 0)
                        {
                            // The host name is compared through the read point's reader in the
                            // read storage, not through the database record.
                            if (RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].ParentRFIDReader.HostName == hostname)
                            {
                                _inputEvent.event_input.multi_gpio_event

                                  .Where(_multiConditionEvent => _multiConditionEvent.event_input_id == _inputEvent.event_input.id && _multiConditionEvent.port == portNumber && _multiConditionEvent.value != null)
                                     .ToList()
                                         .ForEach(_result =>
                                         {
                                             // The input's sequence flag decides for all of its
                                             // conditions whether their lines show a sequence
                                             // number.
                                             Boolean sequenceMatters = (Boolean)_inputEvent.event_input.multi_gpio_event_event_sequence_matters;

                                             retStringList.Add($"port: {_result.port} condition:{_result.condition} sequence: {(sequenceMatters ? (object)_result.sequence_number : "Ni pomembno")}");
                                         });
                            }
                        }
                    });
                }
            }

            return retStringList;
        }

        /// <summary>
        /// Posts the given state as JSON to each active manager that is not already marked
        /// unresponsive. Requests are not awaited: each carries its client's cancellation token and
        /// its outcome is judged later in FireForgetNotifyManager. A client is marked here only if
        /// starting the request throws; afterwards all marked clients are removed.
        /// </summary>
        private void NotifyClientsAboutAggregatorState (AggregatorState aggregatorState)
        {
            try
            {
                // Iterates a copy, so clients added or removed during the loop do not break
                // enumeration.
                foreach (Uri clientUri in trackISManagerActiveRESTConnections.ToList()) //iterate through clients
                {
                    try
                    {
                        if (!unresponsiveURIs.Contains(clientUri))
                        {
                            StringContent aggregatorStateJsonSerialized = new StringContent(System.Text.Json.JsonSerializer.Serialize(aggregatorState), Encoding.UTF8, "application/json");

                            FireForgetNotifyManager(clientUri, httpClient.PostAsync($"{clientUri}/TrackIS_Manager/SetAggregatorServiceState", aggregatorStateJsonSerialized, GetManagerRequestToken(clientUri)));
                        }
                    }
                    catch (Exception e)
                    {
                        // The unresponsive list is shared with the failure continuation and the
                        // removal step, so additions take the same lock.
                        lock (synchronization_locker_for_manager_clients)
                        {
                            unresponsiveURIs.Add(clientUri);
                        }

                        // An aggregate failure is logged once per inner exception; any other
                        // exception is logged as is.
                        if (e is AggregateException aggExp)
                        {
                            foreach (Exception ex in aggExp.InnerExceptions)
                            {
                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"TrackIS Manager client unresponsive! (NotifyClientsAboutAggregatorState) {e.Message} {DateTime.Now} {Dns.GetHostName()} {CommonVariables.Instance.ServicePort} (Client {clientUri.AbsoluteUri}) ", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, ex);
                            }
                        }
                        else
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"TrackIS Manager client unresponsive! (NotifyClientsAboutAggregatorState) {e.Message} {DateTime.Now} {Dns.GetHostName()} {CommonVariables.Instance.ServicePort} (Client {clientUri.AbsoluteUri}) ", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, e);
                        }
                    }
                }

                // Removes every marked client, including ones marked earlier by failed
                // continuations, and empties the shared list.
                RemoveUnresponsiveClients(unresponsiveURIs);
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);
            }
        }

        /// <summary>
        /// Receives the shared unresponsive list itself and empties it when done. Each removed
        /// client's token source is cancelled and discarded, so a later request to the same URI
        /// gets a fresh source from GetManagerRequestToken.
        /// </summary>
        private void RemoveUnresponsiveClients(List<Uri> unresponsiveClients)
        {
            if (unresponsiveClients.Count > 0)
            {
                // Cancels the pending requests of the removed clients only. Those requests then
                // complete as cancelled in FireForgetNotifyManager.
                lock (synchronization_locker_for_manager_clients) //trackISManagerActiveRESTConnections & unresponsiveClients should be protected always (in the same lock!)
                {
                    foreach (Uri unresponsiveClientUri in unresponsiveClients)
                    {
                        try
                        {
                            if (_managerRequestCancellation.TryRemove(unresponsiveClientUri, out var requestCancellation))
                            {
                                requestCancellation.Cancel(); //cancel all waiting requests to client
                            }

                            // A URI missing from the active list is logged as a warning and the
                            // loop goes on; an empty active list skips the attempt and its log.
                            if (trackISManagerActiveRESTConnections.Count > 0)
                            {
                                if (trackISManagerActiveRESTConnections.Remove(unresponsiveClientUri))
                                {
                                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Client successfully removed {"" + " " + DateTime.Now + " " + Dns.GetHostName() + " " + CommonVariables.Instance.ServicePort} (Client {unresponsiveClientUri.AbsoluteUri})", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);
                                }
                                else
                                {
                                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Client remove FAILED {"" + " " + DateTime.Now + " " + Dns.GetHostName() + " " + CommonVariables.Instance.ServicePort} (Client {unresponsiveClientUri.AbsoluteUri})", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning, null);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Error removing unresponsive client! {e.Message} {DateTime.Now} {Dns.GetHostName()} {CommonVariables.Instance.ServicePort} (Client {unresponsiveClientUri.AbsoluteUri})", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning, e);
                        }
                    }

                    // Clearing inside the lock keeps failure continuations from adding a URI
                    // between the loop and the clear.
                    if (unresponsiveClients != null && unresponsiveClients.Count > 0)
                    {
                        unresponsiveClients.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// One cancellation source per manager URI, shared by all requests sent to it; created on
        /// demand by GetManagerRequestToken and cancelled and dropped by RemoveUnresponsiveClients.
        /// </summary>
        private readonly ConcurrentDictionary<Uri, CancellationTokenSource> _managerRequestCancellation = new ConcurrentDictionary<Uri, CancellationTokenSource>();

        private CancellationToken GetManagerRequestToken(Uri client)
        {
            // Under contention GetOrAdd may run the factory more than once, but only one source is
            // stored and its token is returned to every caller.
            return _managerRequestCancellation.GetOrAdd(client, _ => new CancellationTokenSource()).Token;
        }

        /// <summary>
        /// Placed in ContinueWith to handle notifying manager dependent on request status.
        /// </summary>
        private void FireForgetNotifyManager(Uri client, Task<HttpResponseMessage> task)
        {
            // The continuation runs whatever the request's outcome. A faulted or cancelled request
            // starts or continues the client's failure timer; once the grace period has passed
            // since the first failure, the client is put on the unresponsive list for the next
            // broadcast to remove. For example, with a two-minute grace period, failures 0 s and
            // 60 s after the first keep the first timestamp, and a failure at 125 s marks the
            // client.
            task.ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    // GetOrAdd keeps the earliest failure time; later failures do not reset it.
                    _managerFirstFailure.GetOrAdd(client, _ => DateTime.UtcNow);

                    if (DateTime.UtcNow - _managerFirstFailure[client] >= _managerGracePeriod)
                    {
                        lock (synchronization_locker_for_manager_clients) //trackISManagerActiveRESTConnections & unresponsiveClients should be protected always (in the same lock!)
                        {
                            // The check keeps a client from being listed twice when several failed
                            // requests pass the grace period close together.
                            if (!unresponsiveURIs.Contains(client))
                            {
                                unresponsiveURIs.Add(client);
                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                                       $"[{Dns.GetHostName()}:{CommonVariables.Instance.ServicePort}] Manager " +
                                       $"{client.AbsoluteUri} unresponsive for over {(int)_managerGracePeriod.TotalMinutes} minute(s) — removing from active connections.",
                                       CommonVariables.Instance.ProgramVersion,
                                       Serilog.Events.LogEventLevel.Warning,
                                       null);
                            }
                        }


                        // Clearing the timestamp means a client that keeps failing starts a new
                        // grace period from its next failure.
                        _managerFirstFailure.TryRemove(client, out _);
                    }
                }
                else if (t.IsCompletedSuccessfully)
                {
                    // Any response counts here, error status codes included, because HttpClient
                    // returns them without faulting the task. If the client had a recorded
                    // failure, the timer is cleared and the recovery is logged with the first
                    // failure time.
                    if (_managerFirstFailure.TryRemove(client, out var firstFailure))
                    {
                        // Recovered — log it if it was previously failing
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                            $"[{Dns.GetHostName()}:{CommonVariables.Instance.ServicePort}] Manager " +
                            $"{client.AbsoluteUri} recovered (was unreachable since {firstFailure:HH:mm:ss} UTC).",
                            CommonVariables.Instance.ProgramVersion,
                            Serilog.Events.LogEventLevel.Information,
                            null);
                    }
                }
            });
        }


        /// <summary>
        /// Sends a text message to each active, reachable manager as a GET request with the message
        /// in the query string, then removes marked clients the same way as the state broadcast.
        /// The message is also stored through the client-message log when that option is on; this
        /// runs in its own try, so a logging failure does not affect sending and a sending failure
        /// does not skip logging.
        /// </summary>
        public void SendMessageToManagers(string message)
        {
            try
            {
                    foreach (Uri clientUri in trackISManagerActiveRESTConnections.ToList())
                    {
                        try
                        {
                        if (!unresponsiveURIs.Contains(clientUri)) //send only to reachable uri
                        {

                                // As in the state broadcast, the request is not awaited; its
                                // result goes to FireForgetNotifyManager under the client's shared
                                // cancellation token.
                                FireForgetNotifyManager(clientUri, httpClient.GetAsync($"{clientUri}/TrackIS_Manager/SendMessageToManager?message={message}", GetManagerRequestToken(clientUri)));

                        }
                        }
                        catch (Exception e)
                        {
                            if (e is AggregateException aggExp)
                            {
                                foreach (Exception ex in aggExp.InnerExceptions)
                                {
                                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"TrackIS Manager client unresponsive! (SendMessageToManagers)  {e.Message} {DateTime.Now} {Dns.GetHostName()} {CommonVariables.Instance.ServicePort} (Client {clientUri.AbsoluteUri})", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning, ex);
                                }
                            }
                            else
                            {
                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"TrackIS Manager client unresponsive! (SendMessageToManagers)  {e.Message} {DateTime.Now} {Dns.GetHostName()} {CommonVariables.Instance.ServicePort} (Client {clientUri.AbsoluteUri})", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning, e);
                            }

                            // Only a synchronous failure while starting the request marks the
                            // client here.
                            lock (synchronization_locker_for_manager_clients)
                            {
                                unresponsiveURIs.Add(clientUri);
                            }
                        }
                    }

                RemoveUnresponsiveClients(unresponsiveURIs);
            }
            catch (Exception e)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), e, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);
            }


            try
            {
                if (CommonVariables.Instance.LogClientMessages)
                {
                    SharedFunctions.LogClientMessage(CommonVariables.Instance.ConnectionString, message); //recursive logging impossible...
                }
            }
            catch (Exception e)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), e, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);
            }

        }

    }

}
