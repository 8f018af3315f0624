/*
 * Runs the real USB finder, not Z1StandIn, so it passes only on a machine with no Z1 attached.
 */
using Xunit;
using Z1Connect;

namespace Z1DeviceLibrary.Tests
{
    public class TransportTests
    {
        [Fact]
        public void HidSharpFinderFindsNoZ1WhereNoneIsPluggedIn()
        {
            Z1DesktopMacUSBDeviceFinder finder = new Z1DesktopMacUSBDeviceFinder();

            Assert.Null(finder.FindDevice());
            Assert.False(finder.DeviceValid());
        }
    }
}
