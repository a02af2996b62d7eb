// Stand-in for a MOXA ioLogik E1200: console front end of IoLogikSimulator.
// Usage: dotnet IoLogikSimulator.dll [port] (default 502); then type lines (see "help").
using System;
using TrackIS.Stubs;

namespace MOXA_CSharp_MXIO.Simulator
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (IoLogikSimulator simulator = IoLogikSimulator.Start(args.Length > 0 ? int.Parse(args[0]) : 502, Console.Out))
            {
                TcpSimulator.RunConsole(simulator.HandleInput);
            }
        }
    }
}
