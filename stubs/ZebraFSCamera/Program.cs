// Stand-in for a Zebra FS camera: console front end of CameraSimulator.
// Usage: dotnet CameraSimulator.dll [port] (default 107); then type lines (see "help").
using System;
using TrackIS.Stubs;

namespace ZebraFSCamera.Simulator
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (CameraSimulator simulator = CameraSimulator.Start(args.Length > 0 ? int.Parse(args[0]) : 107, Console.Out))
            {
                TcpSimulator.RunConsole(simulator.HandleInput);
            }
        }
    }
}
