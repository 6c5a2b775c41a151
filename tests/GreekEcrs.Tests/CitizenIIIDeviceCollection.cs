using Xunit;
using Device = CitizenIIIDevice.CitizenIIIDevice;

namespace GreekEcrs.Tests
{
    /// <summary>
    /// The console program and CitizenIIIClient(string) use port 9101, so the tests that start the
    /// Citizen III stand-in there run one at a time, apart from the others.
    /// </summary>
    [CollectionDefinition("Citizen III device", DisableParallelization = true)]
    public class CitizenIIIDeviceCollection
    {
        public static Device Start(int? openTable = null, int lastZ = 0)
        {
            var device = new Device(9101, openTable, lastZ);
            device.Start();
            return device;
        }
    }
}
