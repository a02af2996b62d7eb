// Stand-in for a MOXA ioLogik E1200 I/O module with 8 digital outputs (coils 0-7), the device the
// MXIO stand-in talks to. It listens on 127.0.0.1:<port> and serves Modbus/TCP read coils (function
// 1) and write multiple coils (function 15), printing every change. The user (HandleInput) or a
// test (SetCoil, GetCoil) reads and sets the coils.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TrackIS.Stubs;

namespace MOXA_CSharp_MXIO.Simulator
{
    public sealed class IoLogikSimulator : TcpSimulator
    {
        public const int CoilCount = 8;
        private readonly bool[] coils = new bool[CoilCount];

        private IoLogikSimulator(int port, TextWriter output) : base(port, output)
        {
        }

        /// <summary>Starts a module on 127.0.0.1:port (0 = a free port, see Port).</summary>
        public static IoLogikSimulator Start(int port, TextWriter output = null) => new IoLogikSimulator(port, output);

        public bool GetCoil(int coil) { lock (coils) return coils[coil]; }

        public void SetCoil(int coil, bool on)
        {
            lock (coils) coils[coil] = on;
            Print($"DO{coil} -> {(on ? "ON" : "OFF")}   {State()}");
        }

        /// <summary>One typed line; returns false for quit.</summary>
        public bool HandleInput(string line)
        {
            string[] p = (line ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (p.Length == 0) return true;
                switch (p[0].ToLowerInvariant())
                {
                    case "quit":
                    case "exit":
                        return false;
                    case "set":
                        SetCoil(int.Parse(p[1]), p[2] == "1" || p[2].Equals("on", StringComparison.OrdinalIgnoreCase));
                        return true;
                    case "status":
                        Print(State());
                        return true;
                    default:
                        Print($"ioLogik E1200 simulator on 127.0.0.1:{Port}, coils 0-{CoilCount - 1}. Type:\n  set <coil> <0|1> | status | quit");
                        return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is OverflowException)
            {
                Print($"can't use '{line}': {ex.Message} (type help)");
                return true;
            }
        }

        private string State()
        {
            lock (coils) return "DO0..7: " + string.Join(" ", coils.Select(c => c ? "1" : "0"));
        }

        protected override void Serve(TcpClient tcp)
        {
            NetworkStream stream = tcp.GetStream();
            while (true)
            {
                byte[] header = ReadExactly(stream, 7);
                byte[] pdu = ReadExactly(stream, ((header[4] << 8) | header[5]) - 1);
                byte[] answer = Answer(pdu);
                byte[] frame = new byte[7 + answer.Length];
                Array.Copy(header, frame, 7);
                frame[4] = (byte)((answer.Length + 1) >> 8);
                frame[5] = (byte)(answer.Length + 1);
                Array.Copy(answer, 0, frame, 7, answer.Length);
                stream.Write(frame, 0, frame.Length);
            }
        }

        private byte[] Answer(byte[] pdu)
        {
            byte function = pdu[0];
            int start = pdu.Length >= 5 ? (pdu[1] << 8) | pdu[2] : -1;
            int count = pdu.Length >= 5 ? (pdu[3] << 8) | pdu[4] : 0;
            if ((function != 1 && function != 15) || start < 0 || count < 1 || start + count > CoilCount || (function == 15 && pdu.Length < 6 + (count + 7) / 8))
            {
                // Code 2 is also given for a zero count or too few data bytes, where the Modbus
                // specification gives 3 (illegal data value).
                return new byte[] { (byte)(function | 0x80), (byte)(function == 1 || function == 15 ? 2 : 1) };
            }
            lock (coils)
            {
                if (function == 1)
                {
                    byte[] answer = new byte[2 + (count + 7) / 8];
                    answer[0] = 1;
                    answer[1] = (byte)((count + 7) / 8);
                    for (int i = 0; i < count; i++)
                    {
                        if (coils[start + i]) answer[2 + i / 8] |= (byte)(1 << (i % 8));
                    }
                    return answer;
                }
                for (int i = 0; i < count; i++)
                {
                    bool on = (pdu[6 + i / 8] & (1 << (i % 8))) != 0;
                    if (coils[start + i] != on)
                    {
                        coils[start + i] = on;
                        Print($"DO{start + i} -> {(on ? "ON" : "OFF")}");
                    }
                }
                Print(State());
                return pdu.Take(5).ToArray();
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) throw new IOException("connection closed");
                read += n;
            }
            return buffer;
        }
    }
}
