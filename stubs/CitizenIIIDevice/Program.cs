// Starts the Citizen III stand-in (see CitizenIIIDevice.cs) from the command line:
// dotnet run --project stubs/CitizenIIIDevice -- [--port N] [--open-table N] [--last-z N]
using System;
using System.Threading;

namespace CitizenIIIDevice
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            int port = 9101, lastZ = 0;
            int? openTable = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                int value = int.Parse(args[i + 1]);
                switch (args[i])
                {
                    case "--port":
                        port = value;
                        break;
                    case "--open-table":
                        openTable = value;
                        break;
                    case "--last-z":
                        lastZ = value;
                        break;
                    default:
                        throw new ArgumentException("Unknown option " + args[i]);
                }
            }
            using (var device = new CitizenIIIDevice(port, openTable, lastZ))
            {
                device.Start();
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
