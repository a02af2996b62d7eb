// Stand-in for a Zebra FS camera: console front end of CameraSimulator.
// Usage: dotnet CameraSimulator.dll [port] (default 107); then type lines (see "help").
using System;
using System.Threading;

namespace ZebraFSCamera.Simulator
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (CameraSimulator simulator = CameraSimulator.Start(args.Length > 0 ? int.Parse(args[0]) : 107, Console.Out))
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
