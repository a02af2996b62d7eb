using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
#if NETFRAMEWORK
using System.Windows.Forms;
#endif
using Serilog.Events;
using Symbol.RFID3;
using static Symbol.RFID3.Antennas;
using static Symbol.RFID3.PreFilters;
using System.Threading;

namespace TrackIS.SharedMethods
{
    /// <summary>
    /// Static helpers that connect Symbol.RFID3 readers, configure antennas, start and stop
    /// inventory and set EPC prefilters.
    /// </summary>
    public class RFIDFunctions
    {
        /// <summary>
        /// Passed to TimeoutMilliseconds on every connect; the value 0 is kept as set here.
        /// </summary>
        static uint motorolaTimeout = 0;
        public static uint motorolaPort = 5084;
        /// <summary>
        /// Shared by all connectReaderAsync loops; cancelling it stops every pending retry, not
        /// just one reader.
        /// </summary>
        public static CancellationToken cancelationToken;
        public static CancellationTokenSource connectCancelationTokenSource = new CancellationTokenSource();      

        public class AccessOperationResult
        {
            public RFIDResults m_Result;
            public string m_VendorMessage;
            public string m_StatusDescription;
            public ACCESS_OPERATION_CODE m_OpCode;

            public AccessOperationResult()
            {
                m_Result = RFIDResults.RFID_NO_ACCESS_IN_PROGRESS;
                m_OpCode = ACCESS_OPERATION_CODE.ACCESS_OPERATION_READ;
            }
        }

        /// <summary>
        /// Any open connection is dropped first, so calling this always reconnects. Returns false
        /// only for a null reader; connect failures are rethrown as a plain Exception carrying the
        /// message and stack trace.
        /// </summary>
        public static bool connectReader(RFIDReader rfidReader, string rfidReaderIP)
        {
            try
            {
#if NETFRAMEWORK
                Cursor.Current = Cursors.WaitCursor;
#endif
                if (rfidReader != null && rfidReader.IsConnected)
                {
                    rfidReader.Disconnect();
                }
                if (rfidReader != null && !rfidReader.IsConnected)
                {
                    rfidReader.Port = motorolaPort;
                    rfidReader.TimeoutMilliseconds = motorolaTimeout;
                    rfidReader.HostName = rfidReaderIP;
                    rfidReader.Connect();
                    return true;
                }
                return false;
            }
            catch (OperationFailureException ex)
            {
#if NETFRAMEWORK
                Cursor.Current = Cursors.Default;
#endif
                throw new System.Exception("Napaka pri povezovanju (OperationFailureException): INFO: $" + ex.Message + " STATUS: " + ex.StatusDescription + "  StackTrace:" + ex.StackTrace);
            }
            catch (EntryPointNotFoundException ex2)
            {
#if NETFRAMEWORK
                Cursor.Current = Cursors.Default;
#endif
                throw new System.Exception("Napaka pri povezovanju (EntryPointNotFoundException): INFO: $" + ex2.Message + " StackTrace:" + ex2.StackTrace);
            }
            catch (System.Exception ex3)
            {
#if NETFRAMEWORK
                Cursor.Current = Cursors.Default;
#endif
                throw new System.Exception("Napaka pri povezovanju (System.Exception): INFO: $" + ex3.Message + " StackTrace:" + ex3.StackTrace);
            }
            finally
            {
#if NETFRAMEWORK
                Cursor.Current = Cursors.Default;
#endif
            }
        }

        /// <summary>
        /// Retries every 2 s until it connects or cancelationToken is cancelled; failures are only
        /// logged, so without cancellation this loop never ends.
        /// </summary>
        public static async Task<bool> connectReaderAsync(RFIDReader rfidReader, string rfidReaderIP)
        {
            while (true)
            {
                try
                {
#if NETFRAMEWORK
                    Cursor.Current = Cursors.WaitCursor;
#endif
                    if (rfidReader != null && rfidReader.IsConnected)
                    {
                        rfidReader.Disconnect();
                    }
                    if (rfidReader != null && !rfidReader.IsConnected)
                    {
                        rfidReader.Port = motorolaPort;
                        rfidReader.TimeoutMilliseconds = motorolaTimeout;
                        rfidReader.HostName = rfidReaderIP;
                        rfidReader.Connect();
#if NETFRAMEWORK
                        Cursor.Current = Cursors.Default;
#endif
                        return true;
                    }
                }
                catch (OperationFailureException exFailure)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), exFailure, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                }
                catch (System.Exception exNapaka)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), exNapaka, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal);
                }

                // When the token is cancelled, Task.Delay throws TaskCanceledException, so the
                // method usually ends with that exception rather than by returning false.
                await Task.Delay(2000, cancelationToken);

                // See if user requested cancel.
                if (cancelationToken.IsCancellationRequested)
                {  
#if NETFRAMEWORK
                    Cursor.Current = Cursors.Default;
#endif
                    return false;
                }
            }
        }

        public static bool disconnectReader(RFIDReader rfidReader)
        {
            if (rfidReader != null && rfidReader.IsConnected)
            {
                rfidReader.Disconnect();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Metoda requestTransmitPowerValues nam vrne vrednost moči antene.
        /// Rabi jih za manuelno spreminjanje in nastavljanje moči antene.
        /// </summary>
        public static int[] requestTransmitPowerValues(RFIDReader rfidReader)
        {
            // Index-to-power table; the values are divided by 10 for dBm below, e.g. 300 is logged
            // as 30.0 dBm, and antenna configs store the index, not the power.
            return rfidReader.ReaderCapabilities.TransmitPowerLevelValues;
        }

        /// <summary>
        /// Metoda requestAntennasConfig nam vrne konfiguracije vseh dostopnih anten na čitalniku.
        /// </summary>
        public static Dictionary<ushort, Config> requestAntennasConfig(RFIDReader rfidReader)
        {
            // Returns an empty dictionary when the reader is disconnected.
            Dictionary<ushort, Config> config = new Dictionary<ushort, Config>();
            if (rfidReader.IsConnected)
            {
                ushort[] availableAntennas = rfidReader.Config.Antennas.AvailableAntennas;
                foreach (ushort animal in availableAntennas)
                {
                    // Radio je Config class deprecated in isti parametri so lahko preneseni v drug class.
                    config.Add(animal, rfidReader.Config.Antennas[animal].GetConfig());
                }
            }
            return config;
        }

        /// <summary>
        /// Metoda setAntenaPowerLevel nastavi moč antene na podanem priklopu.
        /// </summary>
        public static string setAntenaPowerLevel(RFIDReader rfidReader, int antenaID, ushort powerIndex)
        {
            string errMess = "";
            try
            {
                // NULL_INT marks an antenna that is not configured; nothing is done for it.
                if (antenaID != DbCommHelper.NULL_INT)
                {
                    if (rfidReader.IsConnected)
                    {
                        if (rfidReader.Config.Antennas[antenaID].GetPhysicalProperties().IsConnected)
                        {
                            // Radio je Config class deprecated in isti parametri so lahko preneseni v drug class.
                        }
                        else
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Na čitalcu {rfidReader.HostName} nastavljena antena na priklopu {antenaID} ni povezana!",
                                                                                         CommonVariables.Instance.ProgramVersion,
                                                                                         LogEventLevel.Warning, null);
                        }
                    }
                    else
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Moči antene ni mogoče nastaviti, ker čitalec ni priklopljen", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning, null);
                    }
                }
            }
            catch (InvalidUsageException ex)
            {
                errMess = errMess + "Napaka setAntenaPowerLevel setAntenaPowerLevel tipa InvalidUsageException: " + ex.Message + " Vendor message:" + ex.VendorMessage + " " + Environment.NewLine;
            }
            catch (OperationFailureException ex2)
            {
                errMess = errMess + "Napaka setAntenaPowerLevel setAntenaPowerLevel tipa OperationFailureException: " + ex2.Message + " Status description:" + ex2.StatusDescription + " " + Environment.NewLine;
            }
            catch (System.Exception ex3)
            {
                errMess = errMess + "Napaka setAntenaPowerLevel setAntenaPowerLevel: " + ex3.Message + "  " + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(errMess))
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), new Exception(errMess), CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
            }

            return errMess;
        }

        /// <summary>
        /// The RF mode table is applied only when fastRFMode is set; every connected antenna gets
        /// session S0 and a tag population of 100.
        /// </summary>
        public static void configureReadAntennas(RFIDReader rfidReader, bool fastRFMode = false, bool stateAwareSingulation = false)
        {
            uint tableIndex = 0;
            // tableIndex stays 0 when no RF mode tables are reported.
            if (fastRFMode && rfidReader.ReaderCapabilities.RFModes.Length > 0)
            {
                //  Pick RF Table with the highest data rate
                RFModeTable rfModeTable = rfidReader.ReaderCapabilities.RFModes[0];
                uint maxBdr = 0;
                for (int i = 0; i < rfModeTable.Length; ++i)
                {
                    // A strict greater-than keeps the first index when several entries tie on
                    // BdrValue.
                    if (rfModeTable[i].BdrValue > maxBdr)
                    {
                        maxBdr = rfModeTable[i].BdrValue;
                        tableIndex = (uint)i;
                    }
                }
            }

            // Configure Singulation Control to operate in session S0

            bool stateAwareSingulactionSupported = stateAwareSingulation && rfidReader.ReaderCapabilities.IsTagInventoryStateAwareSingulationSupported;
            foreach (ushort antenna in rfidReader.Config.Antennas.AvailableAntennas)
            {
                if (rfidReader.Config.Antennas[antenna].GetPhysicalProperties().IsConnected)
                {
                    // 1: Set the mode table
                    if (fastRFMode)
                    {
                        RFMode thisMode = rfidReader.Config.Antennas[antenna].GetRFMode();
                        thisMode.TableIndex = tableIndex;
                        rfidReader.Config.Antennas[antenna].SetRFMode(thisMode);
                    }


                    // 2: Set Singulation mode                    
                    SingulationControl s1_singulationControl = rfidReader.Config.Antennas[antenna].GetSingulationControl();
                    s1_singulationControl.Session = SESSION.SESSION_S0;
                    s1_singulationControl.TagPopulation = 100;
                    if (stateAwareSingulactionSupported)
                    {
                        s1_singulationControl.Action.PerformStateAwareSingulationAction = true;
                        s1_singulationControl.Action.InventoryState = INVENTORY_STATE.INVENTORY_STATE_A;
                    }
                    rfidReader.Config.Antennas[antenna].SetSingulationControl(s1_singulationControl);
                }
            }
        }
        /// <summary>
        /// Stops any running inventory, purges tags, applies dwell and power, starts inventory,
        /// then applies RF mode and singulation and logs a power readback. An empty
        /// configuredAntennaPorts skips every antenna in the config loops, yet inventory still runs
        /// on all ports because no AntennaInfo is built for it.
        /// </summary>
        public static void startReadOperation(RFIDReader rfidReader, bool fastRFMode = false, bool stateAwareSingulation = false, ushort antennaDwellTime = 0, Dictionary<int, ushort> antennaPowerIndexes = null, HashSet<int> configuredAntennaPorts = null)
        {
            try { rfidReader.Actions.Inventory.Stop(); } catch (OperationFailureException) { } catch (System.Exception ex)
            {
                // Any other failure to stop the inventory is logged and reconfiguration
                // continues; the OperationFailureException path above silently swallows
                // the common stop-while-already-stopped case.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Reader {rfidReader.HostName}: failed to stop inventory before reconfigure: {ex.Message}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning, null);
            }
            // Clears tags buffered from the previous run so they are not reported after the
            // reconfiguration.
            rfidReader.Actions.PurgeTags();

            // Set per-antenna dwell time, transmit power, and adaptive hopping control before
            // starting the inventory. Order matters on some readers: the dwell-time change
            // (SetRfConfig) triggers internal RF-mode revalidation which can reset
            // tableIndex to its inventory default and silently discard the fast-mode
            // RF table applied further below. Doing dwell first lets the fast-RF
            // RFMode change land after the reset.
            foreach (ushort antenna in rfidReader.Config.Antennas.AvailableAntennas)
            {
                // Skip antennas not in this workplace's configured port list.
                // This lets multiple workplaces share a single reader (e.g. Zebra
                // FX9600) by partitioning the 4 physical ports among them. When
                // configuredAntennaPorts is null/empty (legacy single-workplace
                // mode), every connected antenna is used — existing behaviour.
                if (configuredAntennaPorts != null && !configuredAntennaPorts.Contains(antenna)) continue;
                // Disconnected ports are left unconfigured.
                if (!rfidReader.Config.Antennas[antenna].GetPhysicalProperties().IsConnected) continue;

                // A dwell time of 0 leaves the reader's current stop trigger as it is.
                if (antennaDwellTime > 0)
                {
                    try
                    {
                        // Firmware does NOT support per-antenna stop triggers on some readers
                        // (Symbol.RFID3: "do not support per antenna stop triggers, but have a
                        // global trigger that applies to all antennas"). This setting applies
                        // READER-WIDE.
                        Symbol.RFID3.Antennas.AntennaRfConfig rfConfig = rfidReader.Config.Antennas[antenna].GetRfConfig();
                        rfConfig.AntennaStopTriggerConfig.StopTriggerType = ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_TAG_OBSERVATION_TRIGGER;
                        rfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = antennaDwellTime;
                        rfidReader.Config.Antennas[antenna].SetRfConfig(rfConfig);
                    }
                    catch (System.Exception ex)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex.Message, CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning, null);
                    }
                }

                // Ports without an entry in antennaPowerIndexes keep their current power.
                if (antennaPowerIndexes != null && antennaPowerIndexes.TryGetValue(antenna, out ushort powerIndex))
                {
                    try
                    {
                        Symbol.RFID3.Antennas.Config config = rfidReader.Config.Antennas[antenna].GetConfig();
                        config.TransmitPowerIndex = powerIndex;
                        // Frequency hopping spreads the per-dwell energy across multiple channels,
                        // forcing max power (260 / 28.0 dBm on most readers) per channel to achieve
                        // the configured total ERP. Explicitly disable it when we're setting a
                        // specific dBm value; the reader FCC legal budget is per-channel, so
                        // fixed-channel at our requested dBm is both more predictable and
                        // compliant with our configured intent.
                        if (rfidReader.ReaderCapabilities.IsHoppingEnabled) config.TransmitFrequencyIndex = 1;
                        rfidReader.Config.Antennas[antenna].SetConfig(config);
                    }
                    catch (System.Exception ex)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex.Message, CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning, null);
                    }
                }
            }

            // Build the per-reader AntennaInfo once. When a workplace specifies a port
            // subset, inventory actions are restricted to that subset, so other workplaces
            // on the same shared reader can run their own dwell cycles independently
            // without tag observations spilling across rooms.
            Symbol.RFID3.AntennaInfo inventoryAntennaInfo = null;
            // null AntennaInfo lets the inventory use the reader's default antenna set.
            if (configuredAntennaPorts != null && configuredAntennaPorts.Count > 0)
            {
                var selected = rfidReader.Config.Antennas.AvailableAntennas
                    .Where(u => configuredAntennaPorts.Contains(u))
                    .ToArray();
                // If none of the configured ports exists on the reader, the inventory falls back
                // to all antennas.
                if (selected.Length > 0) inventoryAntennaInfo = new Symbol.RFID3.AntennaInfo(selected);
            }

            // Now apply extended features (stateAware + fastRF). These touch RF mode /
            // singulation control and are independent of dwell.
            uint tableIndex = 0;
            if (fastRFMode && rfidReader.ReaderCapabilities.RFModes.Length > 0)
            {
                //  Pick RF Table with the highest data rate
                RFModeTable rfModeTable = rfidReader.ReaderCapabilities.RFModes[0];
                uint maxBdr = 0;
                for (int i = 0; i < rfModeTable.Length; ++i)
                {
                    if (rfModeTable[i].BdrValue > maxBdr)
                    {
                        maxBdr = rfModeTable[i].BdrValue;
                        tableIndex = (uint)i;
                    }
                }
            }

            bool stateAwareSingulactionSupported = stateAwareSingulation && rfidReader.ReaderCapabilities.IsTagInventoryStateAwareSingulationSupported;
            foreach (ushort antenna in rfidReader.Config.Antennas.AvailableAntennas)
            {
                if (configuredAntennaPorts != null && !configuredAntennaPorts.Contains(antenna)) continue;
                if (rfidReader.Config.Antennas[antenna].GetPhysicalProperties().IsConnected)
                {
                    if (fastRFMode)
                    {
                        RFMode thisMode = rfidReader.Config.Antennas[antenna].GetRFMode();
                        thisMode.TableIndex = tableIndex;
                        rfidReader.Config.Antennas[antenna].SetRFMode(thisMode);
                    }
                    SingulationControl s1_singulationControl = rfidReader.Config.Antennas[antenna].GetSingulationControl();
                    s1_singulationControl.Session = SESSION.SESSION_S0;
                    s1_singulationControl.TagPopulation = 100;
                    if (stateAwareSingulactionSupported)
                    {
                        s1_singulationControl.Action.PerformStateAwareSingulationAction = true;
                        s1_singulationControl.Action.InventoryState = INVENTORY_STATE.INVENTORY_STATE_A;
                    }
                    rfidReader.Config.Antennas[antenna].SetSingulationControl(s1_singulationControl);
                }
            }

            // The inventory starts once RF mode and singulation are set, as the reader refuses
            // configuration while an inventory runs.
            try
            {
                rfidReader.Actions.Inventory.Perform(null, new TriggerInfo(), inventoryAntennaInfo);
            }
            catch (Symbol.RFID3.OperationFailureException ex)
            {
                // Ghost session recovery: the reader still thinks an inventory is running
                // (SetSession against it would return RFID_SEQ_INVENTORY_RUNNING). Stop and
                // retry once. The stop must itself not throw, or the retry dispatch would
                // not happen — wrap defensively.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Reader {rfidReader.HostName}: Inventory.Perform failed ({ex.Message}), stopping and retrying.", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning, null);
                try { rfidReader.Actions.Inventory.Stop(); } catch { /* ignore */ }
                // The retry is not guarded, so a second failure propagates to the caller.
                rfidReader.Actions.Inventory.Perform(null, new TriggerInfo(), inventoryAntennaInfo);
            }

            // Verify readback of what the reader actually applied for each connected antenna.
            try
            {
                int[] levels = rfidReader.ReaderCapabilities.TransmitPowerLevelValues;
                foreach (ushort antenna in rfidReader.Config.Antennas.AvailableAntennas)
                {
                    if (configuredAntennaPorts != null && !configuredAntennaPorts.Contains(antenna)) continue;
                    if (!rfidReader.Config.Antennas[antenna].GetPhysicalProperties().IsConnected) continue;
                    try
                    {
                        Symbol.RFID3.Antennas.Config actualCfg = rfidReader.Config.Antennas[antenna].GetConfig();
                        ushort actualIdx = actualCfg.TransmitPowerIndex;
                        // NaN is logged when the index falls outside the power table.
                        double actualDbm = (levels != null && actualIdx < levels.Length) ? (levels[actualIdx] / 10.0) : double.NaN;
                        ushort expectedIdx = 0;
                        bool hasExpected = antennaPowerIndexes != null && antennaPowerIndexes.TryGetValue(antenna, out expectedIdx);
                        double expectedDbm = (hasExpected && levels != null && expectedIdx < levels.Length) ? (levels[expectedIdx] / 10.0) : double.NaN;
                        string marker = hasExpected ? (expectedIdx == actualIdx ? "OK" : "MISMATCH") : "(no expected)";
                        string msg = $"Reader {rfidReader.HostName} antena {antenna} verify: actual TransmitPowerIndex={actualIdx} ({actualDbm:F1} dBm), expected={(hasExpected ? expectedIdx.ToString() : "-")} ({expectedDbm:F1} dBm) [{marker}], TransmitFrequencyIndex={actualCfg.TransmitFrequencyIndex}, IsHoppingEnabled={rfidReader.ReaderCapabilities.IsHoppingEnabled}";
                        // Helpful for diagnosing any silent reader-firmware clamping that may cap
                        // effective ERP below configured dBm.
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), msg, CommonVariables.Instance.ProgramVersion, LogEventLevel.Information, null);
                    }
                    catch (System.Exception ex)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Failed to verify antenna {antenna} on reader {rfidReader.HostName}: {ex.Message}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning, null);
                    }
                }
            }
            catch (System.Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Failed to verify antenna power on reader {rfidReader.HostName}: {ex.Message}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning, null);
            }

            // NOTE on what we deliberately do NOT do here:
            //   - Do NOT enable/disable Config.Antennas.AvailableAntennas around the
            //     inventory action. The per-call AntennaInfo (built above from
            //     configuredAntennaPorts) is what constrains which physical ports an
            //     inventory uses. Disabling the entire AvailableAntennas collection
            //     leaves the reader with zero antenna ports enabled and the next
            //     Inventory.Perform throws Symbol.RFID3.OperationFailureException.
            //
            //   - Do NOT call SetTransmitChannel. Hopping is disabled above via
            //     config.TransmitFrequencyIndex = 1; setting a fixed channel after
            //     that would undo it.
        }

        /// <summary>
        /// Always deletes existing prefilters on a connected reader, so an empty or null list
        /// leaves it with no filtering. Entries with no bytes or a non-positive bit length are
        /// skipped.
        /// </summary>
        public static void SetEPCPreFilters(RFIDReader rfidReader, List<(byte[] prefix, int bitLength)> prefixPatterns)
        {
            if (rfidReader == null || !rfidReader.IsConnected) return;

            // Remove any existing prefilters first
            rfidReader.Actions.PreFilters.DeleteAll();

            if (prefixPatterns == null || prefixPatterns.Count == 0) return;

            foreach (var (prefix, bitLength) in prefixPatterns)
            {
                // A pattern with no bytes or a non-positive length would be an invalid filter.
                if (prefix == null || prefix.Length == 0 || bitLength <= 0) continue;

                var preFilter = new PreFilter();
                preFilter.MemoryBank = Symbol.RFID3.MEMORY_BANK.MEMORY_BANK_EPC;
                preFilter.BitOffset = 32; // After 16-bit CRC + 16-bit PC word
                // The bit count can be shorter than prefix.Length*8, so padding bits in the last
                // byte are not matched.
                preFilter.TagPatternBitCount = (uint)bitLength;
                preFilter.TagPattern = prefix;
                preFilter.FilterAction = Symbol.RFID3.FILTER_ACTION.FILTER_ACTION_DEFAULT;

                rfidReader.Actions.PreFilters.Add(preFilter);
            }
        }

        /// <summary>
        /// Extracts minimal EPC prefix patterns from a list of EPC hex strings.
        /// Finds common prefixes shared across EPCs and returns the shortest patterns
        /// that distinguish between different product groups.
        /// </summary>
        public static List<(byte[] prefix, int bitLength)> ExtractMinimalEPCPrefixes(IEnumerable<string> hexEpcs)
        {
            // Normalize permitted-EPC hex strings:
            //  - strip separators (" ", ":")
            //  - uppercase so mixed-case inputs dedupe and prefix-match correctly
            var sortedEpcs = hexEpcs
                .Where(e => !string.IsNullOrWhiteSpace(e))
                .Select(e => e.Replace(" ", "").Replace(":", "").ToUpperInvariant())
                .Distinct()
                .OrderBy(e => e)
                .ToList();

            var result = new List<(byte[] prefix, int bitLength)>();

            // No usable EPCs gives an empty list; SetEPCPreFilters then leaves no filter at all.
            if (sortedEpcs.Count == 0) return result;

            // Chain-based approach: group strings that share a prefix chain.
            var currentPrefix = sortedEpcs[0];

            for (int i = 1; i < sortedEpcs.Count; i++)
            {
                // Find common prefix length between currentPrefix and this EPC
                int common = 0;
                while (common < currentPrefix.Length && common < sortedEpcs[i].Length
                       && currentPrefix[common] == sortedEpcs[i][common])
                {
                    common++;
                }

                // Only EPCs with no common first character start a new group, so "E2A" and "E3B"
                // merge into the single prefix "E" (4 bits).
                if (common == 0)
                {
                    // Completely different — start new group
                    result.Add(HexPrefixToPattern(currentPrefix));
                    currentPrefix = sortedEpcs[i];
                }
                else
                {
                    // Shorten current prefix to common portion
                    currentPrefix = currentPrefix.Substring(0, common);
                }
            }

            // Add the final prefix
            result.Add(HexPrefixToPattern(currentPrefix));

            return result;
        }

        /// <summary>
        /// Converts a hex prefix string (e.g. "E500000") to a (byte[], bitLength) tuple.
        /// If the hex string has odd length, it is padded with '0' on the right for byte
        /// conversion, but bitLength reflects the original (unpadded) value so the reader
        /// matches only the intended bits.
        /// </summary>
        private static (byte[] prefix, int bitLength) HexPrefixToPattern(string hexPrefix)
        {
            // Each hex digit is 4 bits, e.g. "E5000" gives 20 bits and the bytes E5 00 00.
            int bitLength = hexPrefix.Length * 4;
            string paddedHex = hexPrefix.Length % 2 != 0 ? hexPrefix + "0" : hexPrefix;

            var bytes = new byte[paddedHex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(paddedHex.Substring(i * 2, 2), 16);

            return (bytes, bitLength);
        }

        /// <summary>
        /// Converts hex EPC prefix strings to byte+bitLength prefilter patterns for the reader.
        /// </summary>
        public static void SetEPCPreFiltersFromHexStrings(RFIDReader rfidReader, IEnumerable<string> hexPrefixes)
        {
            // No prefix list → no PreFilter at all. A genuinely empty prefix list means
            // "accept every EPC" — pass that through.
            var prefixPatterns = new List<(byte[], int)>();
            foreach (var hexPrefix in hexPrefixes)
            {
                if (string.IsNullOrWhiteSpace(hexPrefix)) continue;
                var cleaned = hexPrefix.Replace(" ", "").Replace(":", "").ToUpperInvariant();
                if (cleaned.Length % 2 != 0) cleaned += "0";
                var bytes = new byte[cleaned.Length / 2];
                for (int j = 0; j < bytes.Length; j++)
                    bytes[j] = Convert.ToByte(cleaned.Substring(j * 2, 2), 16);
                int bitLength = hexPrefix.Replace(" ", "").Replace(":", "").Length * 4;
                prefixPatterns.Add((bytes, bitLength));
            }
            SetEPCPreFilters(rfidReader, prefixPatterns);
        }

        public static void stopReadOperation(RFIDReader rfidReader)
        {
            // Throws if the reader is not connected or no inventory is running; callers must
            // handle this.
            rfidReader.Actions.Inventory.Stop();
        }
        /// <summary>
        /// Applies to every available antenna, connected or not; the first failure stops the loop
        /// and leaves the remaining antennas unchanged. Returns the error text or an empty string.
        /// </summary>
        public static string setAntennaDwellTime(RFIDReader rfidReader, ushort antennaDwellTime)
        {
            string errMessage = "";
            try
            {
                foreach (ushort antenna in rfidReader.Config.Antennas.AvailableAntennas)
                {
                    // Firmware doesn't support per-antenna stop triggers, so the setting
                    // applied here is functionally reader-wide.
                    Symbol.RFID3.Antennas.AntennaRfConfig rfConfig = rfidReader.Config.Antennas[antenna].GetRfConfig();
                    rfConfig.AntennaStopTriggerConfig.StopTriggerType = ANTENNA_STOP_TRIGGER_TYPE.ANTENNA_STOP_TAG_OBSERVATION_TRIGGER;
                    rfConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = antennaDwellTime;
                    rfidReader.Config.Antennas[antenna].SetRfConfig(rfConfig);
                }
            }
            catch (System.Exception ex)
            {
                errMessage += $"Napaka v nastavljanju dwell time-a na čitalcu z IP {rfidReader.HostName}. Napaka {ex.Message} {Environment.NewLine}";
                if (!string.IsNullOrEmpty(errMessage))
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), new Exception(errMessage), CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                }
            }
            return errMessage;
        }
    }
}
