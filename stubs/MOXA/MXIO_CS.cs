// Stand-in for MOXA's MXIO .NET library (MOXA_CSharp_MXIO.MXIO_CS) for ioLogik E1200 modules:
// connect, read coils, write coils, disconnect. Speaks Modbus/TCP (function codes 1 and 15, as
// the E1200 itself does) to the module at ip:port; "ip:port" in the address overrides the port,
// so Simulator/IoLogikSimulator can listen on a free port. Every call returns 0 on success.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MOXA_CSharp_MXIO
{
    public static class MXIO_CS
    {
        public const int MXIO_OK = 0;
        public const int ILLEGAL_HANDLE = 2001;
        public const int CONNECT_FAILED = 2003;
        public const int MODBUS_EXCEPTION = 2010;
        public const int IO_FAILED = 2011;
        public const int ILLEGAL_PARAMETER = 2012;

        private static readonly ConcurrentDictionary<int, Connection> connections = new ConcurrentDictionary<int, Connection>();
        private static int lastHandle;

        private sealed class Connection
        {
            public TcpClient Client;
            public ushort TransactionId;
        }

        /// <summary>
        /// szPassword is ignored here, whereas the MXIO library passes it to the module to log in
        /// when a password is set.
        /// </summary>
        public static int MXEIO_E1K_Connect(byte[] szIP, ushort wPort, uint dwTimeOut, int[] hConnection, byte[] szPassword)
        {
            if (szIP == null || hConnection == null || hConnection.Length < 1)
            {
                return ILLEGAL_PARAMETER;
            }
            string host = Encoding.UTF8.GetString(szIP).TrimEnd('\0').Trim();
            int port = wPort;
            int colon = host.LastIndexOf(':');
            if (colon > 0 && int.TryParse(host.Substring(colon + 1), out int hostPort))
            {
                port = hostPort;
                host = host.Substring(0, colon);
            }
            var client = new TcpClient();
            try
            {
                if (!client.ConnectAsync(host, port).Wait((int)Math.Max(dwTimeOut, 100)))
                {
                    client.Dispose();
                    return CONNECT_FAILED;
                }
            }
            catch
            {
                client.Dispose();
                return CONNECT_FAILED;
            }
            client.ReceiveTimeout = (int)Math.Max(dwTimeOut, 100);
            int handle = Interlocked.Increment(ref lastHandle);
            connections[handle] = new Connection { Client = client };
            hConnection[0] = handle;
            return MXIO_OK;
        }

        public static int MXEIO_Disconnect(int hConnection)
        {
            if (!connections.TryRemove(hConnection, out Connection connection))
            {
                return ILLEGAL_HANDLE;
            }
            connection.Client.Dispose();
            return MXIO_OK;
        }

        /// <summary>Reads wCount coils from wStartCoil into bytCoilValue, coil n in bit n % 8 of byte n / 8.</summary>
        public static int MXIO_ReadCoils(int hConnection, byte bytCoilType, ushort wStartCoil, ushort wCount, byte[] bytCoilValue)
        {
            int byteCount = (wCount + 7) / 8;
            if (bytCoilValue == null || bytCoilValue.Length < byteCount)
            {
                return ILLEGAL_PARAMETER;
            }
            int result = Exchange(hConnection, new byte[] { 1, (byte)(wStartCoil >> 8), (byte)wStartCoil, (byte)(wCount >> 8), (byte)wCount }, out byte[] answer);
            if (result == MXIO_OK)
            {
                if (answer.Length < 2 + byteCount)
                {
                    return IO_FAILED;
                }
                Array.Copy(answer, 2, bytCoilValue, 0, byteCount);
            }
            return result;
        }

        /// <summary>Writes wCount coils from wStartCoil, packed as in MXIO_ReadCoils.</summary>
        public static int MXIO_WriteCoils(int hConnection, ushort wStartCoil, ushort wCount, byte[] bytCoilValue)
        {
            int byteCount = (wCount + 7) / 8;
            if (bytCoilValue == null || bytCoilValue.Length < byteCount)
            {
                return ILLEGAL_PARAMETER;
            }
            var request = new byte[6 + byteCount];
            request[0] = 15;
            request[1] = (byte)(wStartCoil >> 8);
            request[2] = (byte)wStartCoil;
            request[3] = (byte)(wCount >> 8);
            request[4] = (byte)wCount;
            request[5] = (byte)byteCount;
            Array.Copy(bytCoilValue, 0, request, 6, byteCount);
            return Exchange(hConnection, request, out _);
        }

        /// <summary>One Modbus/TCP request and answer (PDU without the MBAP header).</summary>
        private static int Exchange(int hConnection, byte[] pdu, out byte[] answer)
        {
            answer = null;
            if (!connections.TryGetValue(hConnection, out Connection connection))
            {
                return ILLEGAL_HANDLE;
            }
            lock (connection)
            {
                try
                {
                    NetworkStream stream = connection.Client.GetStream();
                    ushort id = ++connection.TransactionId;
                    var frame = new byte[7 + pdu.Length];
                    frame[0] = (byte)(id >> 8);
                    frame[1] = (byte)id;
                    frame[4] = (byte)((pdu.Length + 1) >> 8);
                    frame[5] = (byte)(pdu.Length + 1);
                    frame[6] = 1;
                    Array.Copy(pdu, 0, frame, 7, pdu.Length);
                    stream.Write(frame, 0, frame.Length);

                    byte[] header = ReadExactly(stream, 7);
                    byte[] body = ReadExactly(stream, ((header[4] << 8) | header[5]) - 1);
                    if ((body[0] & 0x80) != 0)
                    {
                        return MODBUS_EXCEPTION;
                    }
                    answer = body;
                    return MXIO_OK;
                }
                catch (Exception)
                {
                    return IO_FAILED;
                }
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new IOException("connection closed");
                }
                read += n;
            }
            return buffer;
        }
    }
}
