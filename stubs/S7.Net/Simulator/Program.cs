// Stand-in for a Siemens S7 PLC: console front end of PlcSimulator.
// Usage: dotnet PlcSimulator.dll [port] (default 102); then type lines (see "help").
using System;
using TrackIS.Stubs;

namespace S7.Net.Simulator
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (PlcSimulator simulator = PlcSimulator.Start(args.Length > 0 ? int.Parse(args[0]) : 102, Console.Out))
            {
                TcpSimulator.RunConsole(simulator.HandleInput);
            }
        }
    }
}
