/*
 * Drives digital outputs on a MOXA I/O module through the MXIO library. SetMultipleDOStatusAsync
 * connects and reads eight coils starting at 0. It changes only the channels named in a
 * channel-to-value dictionary, writes all eight back and disconnects, logging failures instead of
 * throwing them. ConvertToDictionary builds that dictionary from matching port and value lists,
 * and SemaphoreColor supplies ready-made value lists for three outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MOXA_CSharp_MXIO;
using Serilog.Events;

namespace TrackIS.SharedMethods.Domain.MOXA
{
    public static class MOXACommunication
    {
        /// <summary>
        /// Runs the blocking MXIO calls on a thread-pool thread. The body sits inside one try, so
        /// its errors end as log entries rather than as a faulted task.
        /// </summary>
        public static async Task SetMultipleDOStatusAsync(string ipAddress, Dictionary<int, int> outputs)
        {
            await Task.Run(() =>
            {
                try
                {
                    int[] handle = new int[1];
                    string moduleName = "moxa";
                    uint timeout = 2000;
                    // Each call opens a new connection on port 502 with a 2000 ms timeout, and
                    // nothing is kept between calls. A non-zero result is a library error code.
                    int response = MXIO_CS.MXEIO_E1K_Connect(Encoding.UTF8.GetBytes(ipAddress), 502, timeout, handle, Encoding.UTF8.GetBytes(moduleName));

                    if (response != 0)
                    {

                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Connection failed. Error code: {response}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                        return;
                    }

                    // Track DO statuses
                    byte[] coilBytes = new byte[1];
                    // Reading first makes this a read-modify-write: channels missing from the
                    // dictionary are written back in the state they already had.
                    response = MXIO_CS.MXIO_ReadCoils(handle[0], 1, 0, 8, coilBytes);

                    if (response != 0)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Failed to read current DO values. Error code: {response}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                        MXIO_CS.MXEIO_Disconnect(handle[0]);
                        return;
                    }

                    // Update coils based on the provided dictionary
                    foreach (var output in outputs)
                    {
                        int channel = output.Key;
                        int value = output.Value;

                        // Channels outside 0 to 7 are logged and skipped, and the rest still
                        // apply. Because every accepted channel is below 8, channel / 8 is always
                        // 0 and one byte is enough.
                        if (channel < 0 || channel >= 8) // Assuming 8 DOs
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Invalid channel: {channel}. Must be between 0 and {7}.", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                            continue;
                        }

                        // Only 1 sets a bit, and any other value clears it. Example: current byte
                        // 5 (outputs 0 and 2 on) with {0:0, 1:1} gives 6 (outputs 1 and 2 on).
                        if (value == 1)
                            coilBytes[channel / 8] |= (byte)(1 << (channel % 8));
                        else
                            coilBytes[channel / 8] &= (byte)~(1 << (channel % 8));
                    }

                    // Write the updated coils back to the device
                    response = MXIO_CS.MXIO_WriteCoils(handle[0], 0, 8, coilBytes);                  

                    if (response == 0)
                    {
                        SharedFunctions.ConsoleWriteDebug("Semaphore IP: " + ipAddress + " Values "+ string.Join(",", coilBytes) +",  ", "", ConsoleColor.Red, ConsoleColor.Yellow);
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Successfully wrote multiple DO statuses.", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                    }
                    else
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Failed to write DOs. Error code: {response}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                    }

                    MXIO_CS.MXEIO_Disconnect(handle[0]);
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Failed to set DO status. Error: " + ex.Message, CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                }
            });
        }

        /// <summary>
        /// Pairs the n-th port with the n-th value. Commas and semicolons both separate entries,
        /// and empty entries and surrounding spaces are dropped before the counts are compared.
        /// Example: "0, 1;2" with "1,0,1" gives {0:1, 1:0, 2:1}.
        /// </summary>
        public static Dictionary<int, int> ConvertToDictionary(string ports, string values)
        {
            if (ports == null || values == null)
                throw new ArgumentNullException("Input strings cannot be null.");

            char[] delimiters = new[] { ',', ';' };
            string[] portsArray = ports.Split(delimiters, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray();
            string[] valuesArray = values.Split(delimiters, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).ToArray();

            if (portsArray.Length != valuesArray.Length)
                throw new ArgumentException("Mismatch in number of ports and values.");

            Dictionary<int, int> dictionary = new Dictionary<int, int>();

            for (int i = 0; i < portsArray.Length; i++)
            {
                if (!int.TryParse(portsArray[i], out int port))
                    throw new FormatException($"Invalid integer in ports at index {i}: '{portsArray[i]}'");

                if (!int.TryParse(valuesArray[i], out int value))
                    throw new FormatException($"Invalid integer in values at index {i}: '{valuesArray[i]}'");

                // A repeated port keeps its last value: ports "1,1" with values "0,1" give {1:1}.
                // Two empty strings give an empty dictionary.
                dictionary[port] = value;
            }

            return dictionary;
        }

        /// <summary>
        /// Each constant is a three-entry values list in the format ConvertToDictionary takes.
        /// Paired with ports "0,1,2", GREEN gives {0:1, 1:0, 2:0}.
        /// </summary>
        public class SemaphoreColor
        {
            public const string GREEN = "1,0,0";
            public const string ORANGE = "0,1,0";
            public const string RED = "0,0,1";
            public const string GREEN_ORANGE = "1,1,0";
            public const string GREEN_RED = "1,0,1";
            public const string ORANGE_RED = "0,1,1";
            public const string ALL = "1,1,1";
            public const string NONE = "0,0,0";
        }
    }
}
