/*
 * Static helpers used across the service: logging to the console and to Serilog, caller-name
 * lookup, a TCP reachability check, RFID power-index and GPO output helpers, AES string
 * encryption, storing and trimming client messages in SQL Server, and small parse and validation
 * helpers. Every LogEvent overload prints through ConsoleWriteDebug in a color from
 * GetConsoleColor and then writes to Serilog. LogClientMessage and ScheduleLogCleanupTask report
 * their own failures through LogEvent instead of throwing.
 */
using Serilog;
using Serilog.Events;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using System.Security.Cryptography;


using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Data.SqlClient;
using static Symbol.RFID3.GPIs;
using static Symbol.RFID3.GPOs;
using Symbol.RFID3;
using System.Threading.Tasks;

namespace TrackIS.SharedMethods
{
    public class SharedFunctions
    {
        /// <summary>
        /// A null exception, or a failure in the console or Serilog output, is caught and written
        /// only to Debug output, so logging never throws to the caller.
        /// </summary>
        public static void LogEvent(string FunctionName, Exception exception, string programVersion, LogEventLevel logEventLevel = LogEventLevel.Fatal)
        {
            try
            {
                string outputMessage = $"Verzija: {programVersion};Funkcija: {FunctionName};Message:{exception.Message};Stack trace:{exception.StackTrace}";

                ConsoleWriteDebug(outputMessage, $"{logEventLevel}", SharedFunctions.GetConsoleColor(logEventLevel));
                Log.Write(logEventLevel, exception, outputMessage);
            }
            catch (Exception serilogEx)
            {
                Debug.WriteLine(serilogEx.Message);
            }
        }

        /// <summary>
        /// The console shows the message plus, when optionalException is given, its message and
        /// stack trace. Serilog receives that same text as the message template, with outputMessage
        /// as its argument.
        /// </summary>
        public static void LogEvent(string FunctionName, string message, string programVersion, LogEventLevel logEventLevel = LogEventLevel.Fatal, Exception optionalException = null)
        {
            try
            {
                string outputMessage = $"Verzija: {programVersion};Funkcija: {FunctionName};Message:{message}";
                string message_part2 = message + (optionalException!=null ? $" Exception: {optionalException.Message} StackTrace: {optionalException.StackTrace}" : "");

                ConsoleWriteDebug(message_part2, $"{logEventLevel}", SharedFunctions.GetConsoleColor(logEventLevel));
                Log.Write(logEventLevel, message_part2, outputMessage);
            }
            catch (Exception serilogEx)
            {
                Debug.WriteLine(serilogEx.Message);
            }
        }

        /// <summary>
        /// Logs with the program version from CommonVariables, for callers that don't pass it.
        /// </summary>
        public static void LogEvent(string FunctionName, string message, LogEventLevel _Level = LogEventLevel.Information)
        {
            LogEvent(FunctionName, message, CommonVariables.Instance.ProgramVersion, _Level);
        }

        /// <summary>
        /// NoInlining keeps this method in its own stack frame, so frame 1 is its direct caller; if
        /// it were inlined, frame 1 would be the caller's caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethod()
        {
            StackTrace st = new StackTrace();
            StackFrame sf = st.GetFrame(1);

            return sf.GetMethod().Name;
        }

        /// <summary>
        /// Verbose, Debug and Information share green; the default branch only covers values
        /// outside the named levels.
        /// </summary>
        public static ConsoleColor GetConsoleColor(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Verbose:
                case LogEventLevel.Debug:
                case LogEventLevel.Information:
                    return ConsoleColor.Green;
                case LogEventLevel.Warning:
                    return ConsoleColor.DarkYellow;
                case LogEventLevel.Error:
                case LogEventLevel.Fatal:
                    return ConsoleColor.Red;
                default:
                    return ConsoleColor.White; // Default color if the log level is not recognized
            }
        }

        /// <summary>
        /// Opens a real TCP connection to the port rather than sending ICMP. Success returns true
        /// and a socket error throws PingException, so false is never returned. Other errors, such
        /// as a null host, propagate unchanged.
        /// </summary>
        public static bool PingHost(string hostUri, int portNumber)
        {
            try
            {
                using (var client = new TcpClient(hostUri, portNumber))
                    return true;
            }
            catch (SocketException ex)
            {
                Debug.WriteLine(ex.Message);
                throw new PingException(string.Format("Gostitelj ni na voljo ({0}:{1}) - {2}", hostUri, portNumber, ex.Message));
            }
        }

        /// <summary>
        /// Returns the index of the first entry that is not below value, so powerRange is expected
        /// in ascending order. For [100, 150, 200], 160 gives 2 and 50 gives 0, while 250 matches
        /// nothing and gives the last index, 2. An empty array gives 0.
        /// </summary>
        public static ushort FindClosestPowerIndex(int[] powerRange, int value)
        {
            if (powerRange.Length > 0)
            {
                ushort i = 0;

                foreach (int p in powerRange)
                {
                    if (powerRange[i] >= value)
                        return i;

                    i++;
                }
            }

            return (ushort)(powerRange.Length > 0 ? (ushort)(powerRange.Length - 1) : (ushort)0);
        }
        /// <summary>
        /// Encrypts the text with AesOperation.EncryptString under a fixed key and returns the
        /// result as Base64.
        /// </summary>
        public static string EncryptNumber(string licCount)
        {
            return AesOperation.EncryptString("YOUR-16-BYTE-KEY", licCount);
        }
        /// <summary>
        /// Passes AESInput to AesOperation.DecryptString with a fixed key string and returns the
        /// resulting text.
        /// </summary>
        public static string DecryptNumber(string AESInput)
        { 
            return AesOperation.DecryptString("", AESInput);
        }

        /// <summary>
        /// Uses the platform AES defaults, CBC mode with PKCS7 padding. The UTF-8 bytes of the key
        /// string become the AES key, so the key must encode to 16, 24 or 32 bytes or setting Key
        /// throws.
        /// </summary>
        public class AesOperation
        {
            public static string EncryptString(string key, string plainText)
            {
                byte[] iv = new byte[16];
                byte[] array;

                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = iv;

                    ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream((Stream)memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter streamWriter = new StreamWriter((Stream)cryptoStream))
                            {
                                streamWriter.Write(plainText);
                            }

                            // Taken only after the writer's using block, because disposing the
                            // writer closed the CryptoStream, which wrote the final padded block.
                            array = memoryStream.ToArray();
                        }
                    }
                }

                return Convert.ToBase64String(array);
            }

            public static string DecryptString(string key, string cipherText)
            {
                byte[] iv = new byte[16];
                byte[] buffer = Convert.FromBase64String(cipherText);

                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = iv;
                    ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                    using (MemoryStream stream = new MemoryStream(buffer))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream((Stream)stream, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader((Stream)cryptoStream))
                            {
                                // Invalid Base64 has already thrown FormatException above. A wrong
                                // key or damaged data usually throws CryptographicException here,
                                // when the padding is checked.
                                return streamReader.ReadToEnd();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens a fresh connection for each call and binds the message as a parameter. Any failure
        /// is logged as a warning and not rethrown.
        /// </summary>
        public static void LogClientMessage(string trackISSQLConnectionString, string message)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand comm = new SqlCommand("", conn))
                    {
                        conn.Open();
                        comm.CommandText = "INSERT INTO client_message_history(message) VALUES(@message)";
                        comm.Parameters.AddWithValue("@message", message);
                        comm.ExecuteNonQuery();
                    }

                }
            }
            catch (Exception ex)
            {
                LogEvent(SharedFunctions.GetCurrentMethod(), ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
            }

        }

        /// <summary>
        /// Runs one cleanup pass after a 61-second delay. It returns false only when cancelled
        /// before or during the delay, and true otherwise, even after a logged error. The SQL calls
        /// take no token, so cancelling after the delay does not stop them.
        /// </summary>
        public static async Task<bool> ScheduleLogCleanupTask(string trackISSQLConnectionString, CancellationTokenSource cts)
        {
            try
            {
                cts.Token.ThrowIfCancellationRequested();
                await Task.Delay(61000, cts.Token).ConfigureAwait(true);

                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand comm = new SqlCommand("", conn))
                    {
                        conn.Open();
                        comm.CommandText = "SELECT COUNT(id) FROM client_message_history";
                        Int32 records = Convert.ToInt32(comm.ExecuteScalar());

                        int retainRecordNumber = 15000;
                        // Trims only above 20,000 rows, back to the newest 15,000 ids. At 20,001
                        // rows, 5,001 are deleted, while exactly 20,000 are left alone, so a
                        // delete needs at least 5,001 new rows since the last trim.
                        if (records > retainRecordNumber+5000)
                        {
                            comm.CommandText = string.Format(@"DELETE FROM client_message_history
                                                WHERE id NOT IN (
                                                  SELECT TOP {0} id
                                                  FROM client_message_history
                                                  ORDER BY id DESC
                                                )", retainRecordNumber);
                            comm.ExecuteNonQuery();
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                                $"Client history cleanup executed because of threshold value of records was reached ({records})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                        }

                        //cleanup system log
                        comm.CommandText = @"DELETE FROM system_log WHERE Id < (
                                                SELECT TOP 1 ID
                                                FROM system_log
                                                WHERE TimeStamp < DATEADD(MONTH, -3, GETDATE())
                                                ORDER BY TimeStamp DESC
                                            )";
                        // Deletes rows whose id is below that of the newest row older than three
                        // months, which assumes ids grow with time; that row itself is kept. If no
                        // row is that old, the subquery is NULL, the comparison is never true and
                        // nothing is deleted.
                        int affected = 0;
                        if ((affected = comm.ExecuteNonQuery()) > 0)
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                                $"System_log cleanup executed for records older than 3 months (Deleted {affected} records)", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (Exception exNapaka)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Client history cleanup FAILED with error: " + exNapaka.Message,
                    CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);
            }

            return true;
        }


        /// <summary>
        /// The delay does not block the thread and takes no token, so once started the pulse always
        /// runs its full length.
        /// </summary>
        public static async Task SetGPOtoTrueForXms(Symbol.RFID3.GPOs.Port gpoPort, int timeInms)
        {
            gpoPort.PortState = Symbol.RFID3.GPOs.GPO_PORT_STATE.TRUE;
            await Task.Delay(timeInms);
            gpoPort.PortState = Symbol.RFID3.GPOs.GPO_PORT_STATE.FALSE;
        }

        /// <summary>
        /// Pulses green, yellow and red one after another, each for timeInms. With the defaults the
        /// run lasts about 750 ms, and only one output is high at a time.
        /// </summary>
        public static async Task TestSemaphore(RFIDReader parentReader, int redPin = 3, int yellowPin = 2, int greenPin = 1 , int timeInms = 250)
        {
            Symbol.RFID3.GPOs.Port gpoGreen = parentReader.Config.GPO[(greenPin)];
            Symbol.RFID3.GPOs.Port gpoYellow = parentReader.Config.GPO[(yellowPin)];
            Symbol.RFID3.GPOs.Port gpoRed = parentReader.Config.GPO[(redPin)];

            await SetGPOtoTrueForXms(gpoGreen, timeInms);
            await SetGPOtoTrueForXms(gpoYellow, timeInms);
            await SetGPOtoTrueForXms(gpoRed, timeInms);
        }

        /// <summary>
        /// Whitespace-only input and IPv6 addresses give false. Any text that IPAddress.TryParse
        /// reads as IPv4 passes, including shorthand forms with fewer than four parts.
        /// </summary>
        public static bool IsValidIPv4(string ipString)
        {
            if (string.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            if (IPAddress.TryParse(ipString, out var address))
            {
                // Ensure it is IPv4 (not IPv6 or anything else)
                return address.AddressFamily == AddressFamily.InterNetwork;
            }

            return false;
        }

        /// <summary>
        /// The range check comes before truncation, so 2147483647.5 returns null even though its
        /// whole part fits in an int.
        /// </summary>
        public static int? SafeDecimalToInt(decimal? value)
        {
            const int max = int.MaxValue;
            const int min = int.MinValue;

            if (value.HasValue && value.Value >= min && value.Value <= max)
            {
                // Here we truncate toward zero (e.g., 5.99 -> 5, -5.99 -> -5)
                return (int)Math.Truncate(value.Value);
            }

            // The value is out of range or null
            return null;
        }

        // Attempt to parse string input to int. If parsing fails, return fallback.
        public static int SafeParseInt(string input, int fallback = 0)
        {
            // Null, non-numeric text, decimals such as "12.5" and values beyond the int range all
            // give fallback.
            return int.TryParse(input, out var result) ? result : fallback;
        }
        /// <summary>
        /// Prints "tag: " in tagcolor and then the text in yellow on the same line, and afterwards
        /// resets the colors so later output is unaffected.
        /// </summary>
        public static void ConsoleWriteDebug(string text, string tag = "", ConsoleColor tagcolor = ConsoleColor.Red, ConsoleColor textColor = ConsoleColor.Yellow)
        {
            Console.ForegroundColor = tagcolor;
            Console.Write(tag + ": ");
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine(text);

            Console.ResetColor();
        }
    }
}
