using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace TrackIS.SharedProperties
{
    class SharedFunctions
    {
        /// <summary>
        /// izpiše log včerje in tip napake, na message uroniva še program version in metodo
        /// </summary>
        /// <param name="FunctionName">Ime funkcije ali metode kjer pride do napake</param>
        /// <param name="exception">exeption zaradi katerega je prišlo do napake</param>
        /// <param name="programVersion">Version of the application</param>
        /// <param name="logEventLevel">Level of log event, default Fatal</param>
        public static void LogEvent(string FunctionName, Exception exception, string programVersion, LogEventLevel logEventLevel = LogEventLevel.Fatal)
        {
            try
            {
                string metadataMessage = "Verzija: " + programVersion + ";" +
                                                "Funkcija: " + FunctionName + ";" +
                                                "Message:" + exception.Message + ";" +
                                                "Stack trace:" + exception.StackTrace;
                Serilog.Log.Write(logEventLevel, exception, metadataMessage);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Logs a event to Serilog logger. It also appends metadata program version, exception to the message.
        /// </summary>
        /// <param name="FunctionName"></param>
        /// <param name="message"></param>
        /// <param name="programVersion"></param>
        /// <param name="logEventLevel"></param>
        /// <param name="optionalException"></param>
        public static void LogEvent(string FunctionName, string message, string programVersion, LogEventLevel logEventLevel = LogEventLevel.Fatal, Exception optionalException = null)
        {
            try
            {
                string metadataMessage = "Verzija: " + programVersion + ";" +
                                         "Funkcija: " + FunctionName + ";" +
                                         "Message:" + message;

                Serilog.Log.Write(logEventLevel, new MessageException(message + (optionalException != null ? " Exception: " + optionalException.Message + " StackTrace: " + optionalException.StackTrace : "")), metadataMessage);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetCurrentMethod()
        {
            StackTrace st = new StackTrace();
            StackFrame sf = st.GetFrame(1);

            return sf.GetMethod().Name;
        }
        /// <summary>
        /// Preveri, ali je gostitelj dosegljiv na podanem portu
        /// 
        /// </summary>
        /// <param name="hostUri">IP adress of  the reder</param>
        /// <param name="portNumber">port number (ussualy 5084)</param>
        /// <returns>True if the connection succeeds</returns>
        public static bool PingHost(string hostUri, int portNumber)
        {
            try
            {
                using (var client = new TcpClient(hostUri, portNumber))
                    return true;
            }
            catch (SocketException)
            {
                throw new PingException("Gostitelj ni na voljo");
            }
        }

        /// <summary>
        /// function searches for closest power level index for powerRange to value
        /// 
        /// </summary>
        /// <param name="powerRange">A range of Power levels()</param>
        /// <param name="value">The value of the power level to be searched for</param>
        /// <returns>Returns 0 if powerRange is empty, the last index if no power level reaches value</returns>
        public static ushort FindClosestPowerIndex(int[] powerRange, int value)
        {
            if (powerRange.Length != 0)
            {
                ushort powerRangeCounter = 0;
                foreach (int powerLevel in powerRange)
                {
                    if (powerRange[powerRangeCounter] >= value)
                    {
                        return powerRangeCounter;
                    }
                    powerRangeCounter++;
                }
            }
            if (powerRange.Length != 0)
            {
                return Convert.ToUInt16(powerRange.Length - 1);
            }
            return (ushort)0;
        }

        internal static string EncryptNumber(string licCount)
        {
            return AesOperation.EncryptString(Constants.AES, licCount);
        }
        internal static string DecryptNumber(string AESInput)
        {
            return AesOperation.DecryptString(Constants.AES, AESInput);
        }

        /// <summary>
        ///  This class is sharable between Aggregator and PortalAdmin and is used for encrypting and decrypting licence numbers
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
