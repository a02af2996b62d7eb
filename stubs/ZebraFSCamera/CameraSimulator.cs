// Stand-in for a Zebra FS fixed industrial camera (barcode reader) as TrackIS talks to it over plain TCP
// (VisionFunctions.TiggerRead and ZebraFSCameraStorage.ZebraFSCamera). It listens on 127.0.0.1:<port>.
// The code in front of the camera comes from the user (HandleInput) or a test (Read): each read is sent
// at once to every connected client, as the camera sends its results, and is the answer to every later
// "TRIGGER" a client sends, until another code is read ("NOREAD" before the first and after "noread").
// The "PING" heartbeat that clients send is ignored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TrackIS.Stubs;

namespace ZebraFSCamera.Simulator
{
    public sealed class CameraSimulator : TcpSimulator
    {
        public const string NoRead = "NOREAD";
        private string code = NoRead;

        private CameraSimulator(int port, TextWriter output) : base(port, output)
        {
        }

        /// <summary>Starts a camera on 127.0.0.1:port (0 = a free port, see Port).</summary>
        public static CameraSimulator Start(int port, TextWriter output = null) => new CameraSimulator(port, output);

        /// <summary>The camera reads a code: it is sent to every connected client and answers later triggers; returns how many clients got it.</summary>
        public int Read(string newCode)
        {
            lock (clients)
            {
                code = newCode;
                int sent = clients.Count(client => Send(client, code));
                Print($"read {code}, sent to {sent} client(s)");
                return sent;
            }
        }

        /// <summary>One typed line; returns false for quit.</summary>
        public bool HandleInput(string line)
        {
            string text = (line ?? "").Trim();
            switch (text.ToLowerInvariant())
            {
                case "":
                    return true;
                case "quit":
                case "exit":
                    return false;
                case "help":
                    Print($"Zebra FS camera simulator on 127.0.0.1:{Port}. Type:\n  <code> (the camera reads it) | noread | quit");
                    return true;
                case "noread":
                    Read(NoRead);
                    return true;
                default:
                    Read(text);
                    return true;
            }
        }

        protected override void Serve(TcpClient tcp)
        {
            string endPoint = tcp.Client.RemoteEndPoint.ToString();
            Print($"client {endPoint} connected");
            try
            {
                NetworkStream stream = tcp.GetStream();
                byte[] buffer = new byte[1024];
                string pending = "";
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending = (pending + Encoding.ASCII.GetString(buffer, 0, n)).Replace("PING", "");
                    int trigger;
                    while ((trigger = pending.IndexOf("TRIGGER", StringComparison.Ordinal)) >= 0)
                    {
                        pending = pending.Substring(trigger + "TRIGGER".Length);
                        lock (clients)
                        {
                            Send(tcp, code);
                            Print($"trigger from {endPoint} -> {code}");
                        }
                    }
                    pending = pending.Length > 7 ? pending.Substring(pending.Length - 7) : pending;
                }
            }
            catch (Exception)
            {
                // Connection closed.
            }
            Print($"client {endPoint} disconnected");
        }

        private static bool Send(TcpClient client, string text)
        {
            try
            {
                byte[] data = Encoding.ASCII.GetBytes(text + "\r\n");
                client.GetStream().Write(data, 0, data.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
