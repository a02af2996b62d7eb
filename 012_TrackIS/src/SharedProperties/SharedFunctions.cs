#region

using Serilog.Events;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;


#endregion

namespace TrackIS.SharedProperties
{
    class SharedFunctions
    {
        /// <summary>
        /// Log Events through the configured Serilog logger
        /// </summary>
        /// <param name="FunctionName"></param>
        /// <param name="exception"></param>
        /// <param name="programVersion"></param>
        /// <param name="logEventLevel">Default LogEventLevel.Fatal</param>
        public static void LogEvent(string FunctionName, Exception exception, string programVersion, LogEventLevel logEventLevel = LogEventLevel.Fatal)
        {
            try
            {
                string customMessage = "Verzija: " + programVersion + ";" +
                                         "Funkcija: " + FunctionName + ";" +
                                         "Message:" + exception.Message + ";" +
                                         "Stack trace:" + exception.StackTrace;

                Serilog.Log.Write(logEventLevel, exception, customMessage);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Log Event with just Message - usefull for informational events
        /// </summary>
        /// <param name="FunctionName"></param>
        /// <param name="message"></param>
        /// <param name="programVersion"></param>
        public static void LogEvent(string FunctionName, string message, string programVersion, LogEventLevel logEventLevel = LogEventLevel.Fatal, Exception optionalException = null)
        {
            try
            {
                string customMessage = "Verzija: " + programVersion + ";" +
                                         "Funkcija: " + FunctionName + ";" +
                                         "Message:" + message;

                Serilog.Log.Write(logEventLevel, new MessageException(message + (optionalException != null ? " Exception: " + optionalException.Message + " StackTrace: " + optionalException.StackTrace : "")), customMessage);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Vrne metodo funkcije s katero ga uporabimo
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethod()
        {
            StackTrace st = new StackTrace();
            StackFrame sf = st.GetFrame(1);

            return sf.GetMethod().Name;
        }

        /// <summary>
        /// Test listening port for responsiveness 
        /// </summary>
        /// <param name="hostUri"></param>
        /// <param name="portNumber"></param>
        /// <returns></returns>
        public static bool PingHost(string hostUri, int portNumber)
        {
            try
            {
                using (var client = new TcpClient(hostUri, portNumber))
                    return true;
            }
            catch (SocketException ex)
            { throw new System.Net.NetworkInformation.PingException("Gostitelj ni na voljo"); }
        }

        /// <summary>
        /// Find closest possible value in a set
        /// </summary>
        /// <param name="powerRange"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ushort FindClosestPowerIndex(int[] powerRange, int value)
        {
            if (powerRange.Length > 0)
            {
                ushort i = 0;
                foreach (int powerValue in powerRange)
                {
                    if (powerRange[i] >= value)
                    {
                        return i; //first value not below the requested one found
                    }
                    i++;
                }
                return Convert.ToUInt16(powerRange.Length - 1); //if value not found return maximum possible value
            }
            else
            {
                return 0;
            }
        }

        internal static string EncryptNumber(string licCount)
        {
            return AesOperation.EncryptString("KEY_PLACEHOLDER1", licCount);
        }

        internal static string DecryptNumber(string AESInput)
        {
            return AesOperation.DecryptString("", AESInput);
        }

        public class AesOperation
        {
            public static string EncryptString(string key, string plainText)
            {
                byte[] iv = new byte[16];
                byte[] array;

                //encryption in .NET Core has bug where ASP and backend service will get different encryption created, that is why IV is set to zeores
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = iv;

                    ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                            {
                                streamWriter.Write(plainText);
                            }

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

                //encryption in .NET Core has bug where ASP and backend service will get different encryption created, that is why IV is set to zeores
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = iv;
                    ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                    using (MemoryStream memoryStream = new MemoryStream(buffer))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader(cryptoStream))
                            {
                                return streamReader.ReadToEnd();
                            }
                        }
                    }
                }

            }
        }
    }
}
