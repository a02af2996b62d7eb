/*
 * Static helpers around a Symbol.RFID3 RFIDReader: connecting once or in a retry loop,
 * disconnecting, reading power levels and antenna configurations, setting transmit power and dwell
 * time, and starting or stopping inventory. The connect methods apply the shared static port and
 * timeout and show a wait cursor; only the static cancelationToken ends the retry loop. The
 * configuration and inventory methods use rfidReader.Config and Actions, so they expect a
 * connected reader. startReadOperation applies singulation settings before starting the inventory
 * that stopReadOperation ends. The setter methods log errors and return them as text, which is
 * empty on success.
 */
using Symbol.RFID3;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TrackIS.SharedProperties
{
    class RFIDFunctions
    {
        /// <summary>
        /// Applied unchanged to TimeoutMilliseconds on every connect.
        /// </summary>
        private static uint motorolaTimeout = 0;
        public static uint motorolaPort = 5084;// default port
        /// <summary>
        /// connectReaderAsync reads only cancelationToken, so cancelling this source affects it
        /// only once this source's Token has been assigned there.
        /// </summary>
        public static CancellationTokenSource connectCancelationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// While this field holds its default value it never signals cancellation, so
        /// connectReaderAsync keeps retrying.
        /// </summary>
        public static CancellationToken cancelationToken;

        /// <summary>
        /// trys to connect to specified RFID reader
        /// </summary>
        /// <param name="rfidReader"></param>
        /// <param name="rfidReaderIP"></param>
        /// <returns>True if success, otherwise false</returns>
        public static bool connectReader(RFIDReader rfidReader, String rfidReaderIP)
        {
            // An already connected reader is disconnected first, so every call reconnects with the
            // current port, timeout and host. The method returns false only for a null reader or
            // one that still reports connected after Disconnect. Any exception is rethrown as a
            // plain Exception carrying type, message and stack trace, and finally restores the
            // cursor either way.
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                if (rfidReader != null)
                {
                    if (rfidReader.IsConnected)
                    {
                        rfidReader.Disconnect();
                    }
                }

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
            catch (OperationFailureException ex)
            {
                Cursor.Current = Cursors.Default;
                throw new System.Exception("Napaka pri povezovanju (OperationFailureException): INFO: $" + ex.Message + " STATUS: " + ex.StatusDescription + "  StackTrace:" + ex.StackTrace);
            }

            catch (EntryPointNotFoundException ex)
            {
                Cursor.Current = Cursors.Default;
                throw new System.Exception("Napaka pri povezovanju (EntryPointNotFoundException): INFO: $" + ex.Message + " StackTrace:" + ex.StackTrace);
            }

            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                throw new System.Exception("Napaka pri povezovanju (System.Exception): INFO: $" + ex.Message + " StackTrace:" + ex.StackTrace);
            }
            finally
            {
                Cursor.Current = Cursors.Default;

            }
        }


        /// <summary>
        /// trys to connect to specified RFID reader asychroniously. if unsuccessfull retryes every two seconds. 
        /// </summary>
        /// <param name="rfidReader"></param>
        /// <param name="rfidReaderIP">The IP address of the reader to connect</param>
        /// <returns>True if success, otherwise false</returns>
        public static async Task<bool> connectReaderAsync(RFIDReader rfidReader, String rfidReaderIP)
        {

            // Loops until Connect succeeds or cancellation is seen; each failure is logged at
            // Fatal level and followed by a two-second wait. A null reader never connects, so the
            // loop just waits until cancelled. The wait cursor stays set across retries.
            while (true)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    if (rfidReader != null)
                    {
                        if (rfidReader.IsConnected)
                        {
                            rfidReader.Disconnect();
                        }
                    }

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
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), exFailure, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                }
                catch (Exception exNapaka)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), exNapaka, CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Fatal);
                }

                // If the token is cancelled during the wait, Task.Delay throws
                // TaskCanceledException, which lies outside the try and faults the returned task.
                // False is returned only when cancellation is noticed after a completed delay.
                await Task.Delay(2000, cancelationToken);
                if (cancelationToken.IsCancellationRequested)
                {
                    Cursor.Current = Cursors.Default;
                    return false;
                }
            }
        }

        /// <summary>
        /// disconnects the reader
        /// </summary>
        /// <param name="rfidReader"></param>
        /// <returns>true if the reader was disconnected</returns>
        public static bool disconnectReader(RFIDReader rfidReader)
        {
            // Returns true only when it actually called Disconnect; a null or already disconnected
            // reader gives false.
            if (rfidReader != null)
            {
                if (rfidReader.IsConnected)
                {
                    rfidReader.Disconnect();
                    return true;
                }
                else { return false; }
            }
            else
            {
                return false;
            }
        }

        internal static int[] requestTransmitPowerValues(RFIDReader rfidReader)
        {
            // Levels are listed by index, and FindClosestPowerIndex picks the first index whose
            // level is at least the wanted value. For example, levels {1000, 1500, 2000} with
            // value 1200 give index 1, and value 2500 gives the last index, 2.
            return rfidReader.ReaderCapabilities.TransmitPowerLevelValues;
        }

        internal static Dictionary<ushort, Symbol.RFID3.Antennas.Config> requestAntennasConfig(RFIDReader rfidReader)
        {
            // A disconnected reader yields an empty dictionary; otherwise there is one entry per
            // available antenna, keyed by its id.
            Dictionary<ushort, Symbol.RFID3.Antennas.Config> config = new Dictionary<ushort, Symbol.RFID3.Antennas.Config>();

            if (rfidReader.IsConnected)
            {
                ushort[] antennas = rfidReader.Config.Antennas.AvailableAntennas;
                foreach (ushort antenna in antennas)
                {
                    config.Add(antenna, rfidReader.Config.Antennas[antenna].GetConfig());
                }
            }
            return config;
        }

        internal static string setAntenaPowerLevel(RFIDReader rfidReader, int antenaID, ushort powerIndex)
        {
            string exStr = "";
            try
            {
                // An id of -1 skips everything and returns an empty string. A disconnected reader
                // or an antenna that is not physically attached also returns an empty string,
                // after logging a warning.
                if (antenaID != -1)
                {
                    if (rfidReader.IsConnected)
                    {
                        if (rfidReader.Config.Antennas[antenaID].GetPhysicalProperties().IsConnected)
                        {
                            // Reads the current config so that only TransmitPowerIndex changes,
                            // writes it back, then calls SaveLlrpConfig.
                            Symbol.RFID3.Antennas.Config config = rfidReader.Config.Antennas[antenaID].GetConfig();

                            config.TransmitPowerIndex = powerIndex;
                            rfidReader.Config.Antennas[antenaID].SetConfig(config);
                            rfidReader.Config.SaveLlrpConfig();
                        }
                        else
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("Na čitalcu {0} nastavljena antena na priklopu {1} ni povezana!", rfidReader.HostName, antenaID), CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                        }
                    }
                    else
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Moči antene ni mogoče nastaviti, ker čitalec ni priklopljen", CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                    }
                }
            }
            catch (InvalidUsageException invEx)
            {
                exStr += String.Format("Napaka setAntenaPowerLevel setAntenaPowerLevel tipa InvalidUsageException: {0} Vendor message:{1} {2}", invEx.Message, invEx.VendorMessage, System.Environment.NewLine);
            }
            catch (OperationFailureException fEx)
            {
                exStr += String.Format("Napaka setAntenaPowerLevel setAntenaPowerLevel tipa OperationFailureException: {0} Status description:{1} {2}", fEx.Message, fEx.StatusDescription, System.Environment.NewLine);
            }
            catch (Exception ex)
            {
                exStr += String.Format("Napaka setAntenaPowerLevel setAntenaPowerLevel: {0}  {1}", ex.Message, System.Environment.NewLine);
            }
            // Errors are collected as text, logged once as a warning and returned, so callers see
            // failure as a non-empty string rather than an exception.
            if (!String.IsNullOrEmpty(exStr))
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), new Exception(exStr), CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
            }
            return exStr;
        }

        /// <summary>
        /// izvede read operation na RFID čitalcu
        /// </summary>
        /// <param name="rfidReader"></param>
        internal static void startReadOperation(RFIDReader rfidReader)
        {
            // Session S0 and a tag population of 50 go to each physically connected antenna before
            // the inventory starts; nothing here catches exceptions, so reader errors reach the
            // caller.
            Symbol.RFID3.Antennas.SingulationControl singulationControlSettings = new Symbol.RFID3.Antennas.SingulationControl();
            singulationControlSettings.Session = SESSION.SESSION_S0;
            singulationControlSettings.TagPopulation = 50;
            foreach (ushort antenna in rfidReader.Config.Antennas.AvailableAntennas)
            {
                if (rfidReader.Config.Antennas[antenna].GetPhysicalProperties().IsConnected)
                {
                    rfidReader.Config.Antennas[antenna].SetSingulationControl(singulationControlSettings);
                }
            }

            rfidReader.Actions.Inventory.Perform();
        }
        /// <summary>
        /// zaustavi read operation na RFID čitalcu
        /// </summary>
        /// <param name="rfidReader"></param>
        internal static void stopReadOperation(RFIDReader rfidReader)
        {
            // Ends the inventory begun by startReadOperation; exceptions are not caught here.
            rfidReader.Actions.Inventory.Stop();
        }


        internal static string setAntennaDwellTime(RFIDReader rfidReader, ushort antennaDwellTime)
        {
            string exceptionMessage = "";
            try
            {
                // Every available antenna, connected or not, is set to stop after antennaDwellTime
                // milliseconds; for example, 500 ends each antenna's turn after 500 ms. An
                // exception stops the loop, so earlier antennas keep the change and later ones do
                // not. The message is logged and returned, and it is empty on success.
                foreach (ushort antenna in rfidReader.Config.Antennas.AvailableAntennas)
                {
                    Symbol.RFID3.Antennas.AntennaRfConfig antennaRfConfig = rfidReader.Config.Antennas[antenna].GetRfConfig();

                    antennaRfConfig.AntennaStopTriggerConfig.StopTriggerType = ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_ON_N_MILLISECOND_ELAPSED;
                    antennaRfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = antennaDwellTime;

                    rfidReader.Config.Antennas[antenna].SetRfConfig(antennaRfConfig);
                }
            }
            catch (Exception ex)
            {
                exceptionMessage += string.Format("Napaka v nastavljanju dwell time-a na čitalcu z IP {0}. Napaka {1} {2}", rfidReader.HostName, ex.Message, Environment.NewLine);
                if (!String.IsNullOrEmpty(exceptionMessage))
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), new Exception(exceptionMessage), CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                }
            }
            return exceptionMessage;
        }

        /// <summary>
        /// Holds the outcome of one access operation; a new instance starts as
        /// RFID_COMMAND_IN_PROCESS with no operation code.
        /// </summary>
        public class AccessOperationResult
        {
            public RFIDResults m_Result;
            public String m_VendorMessage;
            public String m_StatusDescription;
            public ACCESS_OPERATION_CODE m_OpCode;

            public AccessOperationResult()
            {
                m_Result = RFIDResults.RFID_COMMAND_IN_PROCESS;
                m_OpCode = ACCESS_OPERATION_CODE.ACCESS_OPERATION_NONE;
            }
        }
    }
}
