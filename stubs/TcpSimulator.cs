// Shared by the device simulators in stubs/ (PLC, ioLogik module, camera, and the reader's console): a TCP
// listener on 127.0.0.1:<port> that serves each client on its own thread, the lines the simulator prints, and
// the console front end that feeds typed lines to the simulator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TrackIS.Stubs
{
    public abstract class TcpSimulator : IDisposable
    {
        private readonly TcpListener listener;
        protected readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly TextWriter output;

        /// <summary>Listens on 127.0.0.1:port (0 = a free port, see Port).</summary>
        protected TcpSimulator(int port, TextWriter output)
        {
            this.output = output ?? TextWriter.Null;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = GetType().Name + " accept" }.Start();
        }

        public int Port { get; }

        /// <summary>Serves one client until its connection ends; the client is then removed and closed.</summary>
        protected abstract void Serve(TcpClient tcp);

        public void Dispose()
        {
            listener.Stop();
            lock (clients) clients.ForEach(c => c.Dispose());
        }

        protected void Print(string text)
        {
            lock (output) output.WriteLine(text);
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (clients) clients.Add(tcp);
                new Thread(() =>
                {
                    try
                    {
                        Serve(tcp);
                    }
                    catch (Exception)
                    {
                        // Connection closed.
                    }
                    lock (clients) clients.Remove(tcp);
                    tcp.Dispose();
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// The console front end: shows the help, hands each typed line to handleInput until it returns false
        /// (quit); with no console input (started in the background) it keeps serving.
        /// </summary>
        public static void RunConsole(Func<string, bool> handleInput)
        {
            handleInput("help");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!handleInput(line))
                {
                    return;
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
