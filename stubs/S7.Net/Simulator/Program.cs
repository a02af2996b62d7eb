// Stand-in for a Siemens S7 PLC: console front end of PlcSimulator.
// Usage: dotnet PlcSimulator.dll [port] (default 102); then type lines (see "help").
using System;
using System.Threading;

namespace S7.Net.Simulator
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (PlcSimulator simulator = PlcSimulator.Start(args.Length > 0 ? int.Parse(args[0]) : 102, Console.Out))
            {
                simulator.HandleInput("help");
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (!simulator.HandleInput(line))
                    {
                        return;
                    }
                }
                // No console input (started in the background): keep serving.
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
