/*
 * Triggers a camera read over TCP and reports every outcome as a VisionReadResult instead of
 * throwing. TiggerRead connects within connectTimeoutMs, sends one ASCII TRIGGER line, waits up to
 * readTimeoutMs for one reply and returns its trimmed text. A read timeout, a connection timeout
 * and any other exception map to error codes 1, 2 and 3, each with a message naming the IP and
 * port.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Threading;

namespace TrackIS.SharedMethods.Domain.Zebra
{
    /*! \file VisionFunctions.cs
    * 
    * Class for communication with inteligent camera
    * 
    */

    public class VisionFunctions
    {
        /// <summary>
        /// Method that sends trigger command to inteligent camera
        /// 
        /// Error codes:
        /// 
        /// 0 = ok
        /// 1 = Not read - timeout
        /// 2 = No connection - timout
        /// 3 = Error
        /// 
        /// </summary>
        /// <param name="ipAddress">
        /// IP Address
        /// </param>
        /// <param name="port">
        /// port to use
        /// </param>
        /// <param name="connectTimeoutMs">
        /// timeout for connection
        /// </param>
        /// <param name="readTimeoutMs">
        /// timeout for reading answer from device
        /// </param>
        /// <returns>VisionReadResult class with result</returns>
        public static async Task<VisionReadResult> TiggerRead(string ipAddress, int port = 107, int connectTimeoutMs = 1000, int readTimeoutMs = 10000)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    using (var connectCts = new CancellationTokenSource(connectTimeoutMs))
                    {
                        var connectTask = client.ConnectAsync(ipAddress, port);
                        // If the delay finishes first, the pending connect is abandoned and is
                        // closed when the TcpClient is disposed. The TimeoutException then lands
                        // in the outer handler as error 2.
                        if (await Task.WhenAny(connectTask, Task.Delay(connectTimeoutMs, connectCts.Token)) != connectTask)
                        {
                            throw new TimeoutException("Connection timeout");
                        }

                        // A connect that fails before the timeout is not awaited above. GetStream
                        // then throws on the unconnected client, and the result is error 3.
                        using (NetworkStream stream = client.GetStream())
                        {
                            string command = "TRIGGER\r\n";
                            byte[] sendData = Encoding.ASCII.GetBytes(command);

                            await stream.WriteAsync(sendData, 0, sendData.Length);

                            byte[] buffer = new byte[1024];
                            using (var readCts = new CancellationTokenSource(readTimeoutMs))
                            {
                                try
                                {
                                    // One read of up to 1024 bytes. A reply that arrives in
                                    // several pieces yields only what came in first, and a closed
                                    // connection gives 0 bytes, an empty result and error 0.
                                    int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, readCts.Token);
                                    return new VisionReadResult() { error = 0, errorMessage = "", readResult = Encoding.ASCII.GetString(buffer, 0, bytesRead).Trim() };
                                }
                                catch (OperationCanceledException)
                                {
                                    return new VisionReadResult() { error = 1, errorMessage = $"VisionFunctions -> TiggerRead(IP:{ipAddress}, port:{port}); Error: Read timeout after {readTimeoutMs} ms", readResult = "" };
                                }
                            }
                        }
                    }
                }
            }
            catch (TimeoutException ex)
            {
                return new VisionReadResult() { error = 2, errorMessage = $"VisionFunctions -> TiggerRead(IP:{ipAddress}, port:{port}); Error: Connection timeout after {connectTimeoutMs} ms. Original exception message:{ex.Message}", readResult = "" };
            }
            catch (Exception ex)
            {
                // Socket, I/O and other failures end here and report only the exception message.
                return new VisionReadResult() { error = 3, errorMessage = $"VisionFunctions -> TiggerRead(IP:{ipAddress}, port:{port}); GENERAL Error:  {ex.Message}", readResult = "" };
            }
        }

    }
}
