// Starts the ICS Micro III / AlgoBox III stand-in (see IcsMicroIIIDevice.cs) from the command line:
// dotnet run --project stubs/IcsMicroIIIDevice -- <command file path>
using System.Threading;

namespace IcsMicroIIIDevice
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            using (var device = new IcsMicroIIIDevice(args[0]))
            {
                device.Start();
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
