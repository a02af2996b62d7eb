// Stand-in for a Zebra FX fixed RFID reader: console front end of ReaderSimulator.
// Usage: dotnet ReaderSimulator.dll [port [antennas [gpis [gpos]]]] (defaults 5084 4 4 4); then type lines (see "help").
using System;
using TrackIS.Stubs;

namespace Symbol.RFID3.Simulator
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int Arg(int i, int fallback) => args.Length > i ? int.Parse(args[i]) : fallback;
            using (ReaderSimulator simulator = ReaderSimulator.Start(Arg(0, 5084), Arg(1, 4), Arg(2, 4), Arg(3, 4), Console.Out))
            {
                TcpSimulator.RunConsole(simulator.HandleInput);
            }
        }
    }
}
