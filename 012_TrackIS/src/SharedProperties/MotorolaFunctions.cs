/*
 * Wraps the Symbol.RFID3 reader API: connecting once with failures thrown, or retrying every two
 * seconds until cancelled, disconnecting, reading the power table and antenna configs, setting
 * antenna power and dwell time, and starting and stopping inventory. The static port, timeout and
 * token are shared by every call and applied on each connect. setAntenaPowerLevel and
 * setAntennaDwellTime catch their own errors, log them through SharedFunctions.LogEvent and return
 * the text, where an empty string means no exception occurred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Symbol.RFID3;
using Symbol.RFID3.Antennas;
using System.Threading;
using System.Windows.Forms;
using Serilog.Events;

namespace TrackIS.SharedProperties
{
    /// <summary>
    /// Used by SharedFunctions.LogEvent's message overload to wrap plain message text in an
    /// exception object for Serilog.
    /// </summary>
    class MessageException : Exception
    {
        public MessageException()
        {
        }

        public MessageException(string message) : base(message)
        {
        }

        public MessageException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    class RFIDFunctions
    {
        static uint motorolaTimeout = 0; //determines connect timeout, if = 0 - forever
        /// <summary>
        /// Public so it can be changed before connecting; every connect call copies it to
        /// rfidReader.Port.
        /// </summary>
        public static uint motorolaPort = 5084;

        /// <summary>
        /// connectReaderAsync reads this token, not connectCancelationTokenSource; until it is
        /// assigned it is the default token, which never cancels, so the retry loop would only end
        /// on a successful connect.
        /// </summary>
        public static CancellationToken cancelationToken;
        static public CancellationTokenSource connectCancelationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Holds one access operation's result, vendor message, status description and op code; a
        /// new instance starts as no access in progress with the read op code.
        /// </summary>
        public class AccessOperationResult
        {
            // the result from the RFID Action operation
            public RFIDResults m_Result;
            // the vendor status from the RFID Action operation
            public string m_VendorMessage;
            // the status description from the RFID Action operation
            public string m_StatusDescription;
            // the operation code for this status result
            public ACCESS_OPERATION_CODE m_OpCode;

            // Initializes a new instance of the <see cref="AccessOperationResult"/> class
            public AccessOperationResult()
            {
                m_Result = RFIDResults.RFID_NO_ACCESS_IN_PROGRESS;
                m_OpCode = ACCESS_OPERATION_CODE.ACCESS_OPERATION_READ;
            }
        }

        public static bool connectReader(RFIDReader rfidReader, String rfidReaderIP)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // A reader that is already connected is disconnected first, so calling this on a
                // live connection reconnects it to the given IP.
                if (rfidReader != null && rfidReader.IsConnected)
                {
                    rfidReader.Disconnect();
                }

                // IsConnected is checked again after the disconnect; false is returned only when
                // the reader is null or still reports being connected.
                if (rfidReader != null && !rfidReader.IsConnected)
                {
                    rfidReader.Port = motorolaPort;
                    rfidReader.TimeoutMilliseconds = motorolaTimeout;
                    rfidReader.HostName = rfidReaderIP;
                    rfidReader.Connect();
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (OperationFailureException exFailure)
            {
                // Each catch rethrows a plain Exception whose message embeds the source message,
                // the status text where available, and the stack trace, so callers see one
                // exception type for every failure.
                Cursor.Current = Cursors.Default;
                throw new Exception("Napaka pri povezovanju (OperationFailureException): INFO: $" + exFailure.Message + " STATUS: " + exFailure.StatusDescription + "  StackTrace:" + exFailure.StackTrace);
            }
            catch (EntryPointNotFoundException exNotFound)
            {
                Cursor.Current = Cursors.Default;
                throw new Exception("Napaka pri povezovanju (EntryPointNotFoundException): INFO: $" + exNotFound.Message + " StackTrace:" + exNotFound.StackTrace);
            }
            catch (Exception exNapaka)
            {
                Cursor.Current = Cursors.Default;
                throw new Exception("Napaka pri povezovanju (System.Exception): INFO: $" + exNapaka.Message + " StackTrace:" + exNapaka.StackTrace);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Tries to connect, then waits two seconds and tries again until one Connect succeeds and
        /// returns true, or the shared token is cancelled; each failed attempt is logged at Fatal
        /// level and does not end the loop.
        /// </summary>
        public static async Task<bool> connectReaderAsync(RFIDReader rfidReader, String rfidReaderIP)
        {
            while (true)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    if (rfidReader != null && rfidReader.IsConnected)
                    {
                        rfidReader.Disconnect();
                    }

                    // With a null reader neither branch runs and nothing throws, so the loop only
                    // waits and checks for cancellation.
                    if (rfidReader != null && !rfidReader.IsConnected)
                    {
                        rfidReader.Port = motorolaPort;
                        rfidReader.TimeoutMilliseconds = motorolaTimeout;
                        rfidReader.HostName = rfidReaderIP;
                        rfidReader.Connect();
                        
                        Cursor.Current = Cursors.Default;
                        return true;                        
                    }
                }
                catch (OperationFailureException exFailure)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), exFailure, CommonVariables.ProgramVersion, LogEventLevel.Fatal);
                }
                catch (Exception exNapaka)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), exNapaka, CommonVariables.ProgramVersion, LogEventLevel.Fatal);
                }

                // The delay uses the shared token, so cancelling during the wait makes Task.Delay
                // throw TaskCanceledException; the delay sits outside the try, so that exception
                // reaches the caller.
                await Task.Delay(2000, cancelationToken);

                //idea is that the app gets ready baased on a cancelation token from another running task and this cancelation token kills this task
                if (cancelationToken.IsCancellationRequested)
                {
                    Cursor.Current = Cursors.Default;
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns true only when it disconnected a connected reader; a null or already
        /// disconnected reader gives false without any call to the reader.
        /// </summary>
        public static bool disconnectReader(RFIDReader rfidReader)
        {
            if ((rfidReader != null) && rfidReader.IsConnected)
            {
                rfidReader.Disconnect();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the reader's transmit power table with no connection check.
        /// SharedFunctions.FindClosestPowerIndex picks the first index whose value is at least the
        /// requested one: for the table 100, 150, 200 a request of 160 gives index 2, and a request
        /// of 250 also gives 2, the last index.
        /// </summary>
        internal static int[] requestTransmitPowerValues(RFIDReader rfidReader)
        {
            return rfidReader.ReaderCapabilities.TransmitPowerLevelValues;
        }

        /// <summary>
        /// Maps each available antenna id to its current config; a disconnected reader yields an
        /// empty dictionary, while a repeated antenna id would make Add throw.
        /// </summary>
        internal static Dictionary<ushort, Config> requestAntennasConfig(RFIDReader rfidReader)
        {
            Dictionary<ushort, Config> dictionary = new Dictionary<ushort, Config>();

            if (rfidReader.IsConnected)
            {
                ushort[] antennas = rfidReader.Config.Antennas.AvailableAntennas;
                foreach (ushort antena in antennas)
                {
                    dictionary.Add(antena, rfidReader.Config.Antennas[antena].GetConfig());
                }
            }
            return dictionary;
        }

        /// <summary>
        /// antenaID -1 skips all work and returns an empty string. A disconnected reader or an
        /// unconnected antenna is only logged as a warning and still returns empty, so an empty
        /// result does not prove the power was applied; only caught exceptions fill the returned
        /// text.
        /// </summary>
        internal static string setAntenaPowerLevel(RFIDReader rfidReader, int antenaID, ushort powerIndex)
        {
            string powerString = "";

            try
            {
                if (antenaID != -1)
                {
                    if (rfidReader.IsConnected)
                    {
                        if (rfidReader.Config.Antennas[antenaID].GetPhysicalProperties().IsConnected)
                        {
                            Config antenaConfig = rfidReader.Config.Antennas[antenaID].GetConfig();
                            antenaConfig.TransmitPowerIndex = powerIndex;
                            rfidReader.Config.Antennas[antenaID].SetConfig(antenaConfig);
                            rfidReader.Config.SaveLlrpConfig(0);
                        }

                        else
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), String.Format("Na čitalcu {0} nastavljena antena na priklopu {1} ni povezana!", rfidReader.HostName, antenaID), CommonVariables.ProgramVersion, LogEventLevel.Warning, null);
                        }
                    }
                    else
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Moči antene ni mogoče nastaviti, ker čitalec ni priklopljen", CommonVariables.ProgramVersion, LogEventLevel.Warning, null);
                    }
                }
            }
            catch (InvalidUsageException ex1)
            {
                powerString += String.Format("Napaka setAntenaPowerLevel setAntenaPowerLevel tipa InvalidUsageException: {0} Vendor message:{1} {2}", ex1.Message, ex1.VendorMessage, Environment.NewLine);
            }
            catch (OperationFailureException ex2)
            {
                powerString += String.Format("Napaka setAntenaPowerLevel setAntenaPowerLevel tipa OperationFailureException: {0} Status description:{1} {2}", ex2.Message, ex2.StatusDescription, Environment.NewLine);
            }
            catch (Exception ex)
            {
                powerString += String.Format("Napaka setAntenaPowerLevel setAntenaPowerLevel: {0}  {1}", ex.Message, Environment.NewLine);
            }

            if (!string.IsNullOrEmpty(powerString))
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), new Exception(powerString), CommonVariables.ProgramVersion, LogEventLevel.Warning);
            }

            return powerString;
        }

        /// <summary>
        /// Applies session 0 and a tag population of 50 to each physically connected antenna, then
        /// starts inventory; nothing is caught here, so reader errors reach the caller.
        /// </summary>
        internal static void startReadOperation(RFIDReader rfidReader)
        {
            //set singulation control parameters
            SingulationControl singulationControl = new SingulationControl();
            singulationControl.Session = SESSION.SESSION_0;
            singulationControl.TagPopulation = 50;

            foreach (ushort antena in rfidReader.Config.Antennas.AvailableAntennas)
            {
                if (rfidReader.Config.Antennas[antena].GetPhysicalProperties().IsConnected)
                {
                    rfidReader.Config.Antennas[antena].SetSingulationControl(singulationControl);
                }
            }

            rfidReader.Actions.Inventory.Perform();
        }

        internal static void stopReadOperation(RFIDReader rfidReader)
        {
            rfidReader.Actions.Inventory.Stop();
        }

        /// <summary>
        /// Sets every available antenna, connected or not, to stop on dwell time with the given
        /// value. An exception ends the loop, so antennas handled before it keep the new setting
        /// and later ones do not.
        /// </summary>
        internal static string setAntennaDwellTime(RFIDReader rfidReader, ushort antennaDwellTime)
        {
            string powerString = "";

            try
            {
                foreach (ushort antena in rfidReader.Config.Antennas.AvailableAntennas)
                {
                    AntennaRfConfig antennaRFConfig = rfidReader.Config.Antennas[antena].GetRfConfig();
                    antennaRFConfig.AntennaStopTriggerConfig.StopTriggerType = ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_ON_DWELL_TIME;
                    antennaRFConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = antennaDwellTime;
                    rfidReader.Config.Antennas[antena].SetRfConfig(antennaRFConfig);
                }
            }
            catch (Exception ex)
            {
                powerString += String.Format("Napaka v nastavljanju dwell time-a na čitalcu z IP {0}. Napaka {1} {2}", rfidReader.HostName, ex.Message, Environment.NewLine);
                if (!string.IsNullOrEmpty(powerString))
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), new Exception(powerString), CommonVariables.ProgramVersion, LogEventLevel.Warning);
                }
            }

            return powerString;

        }
    }
}
