/*
 * Locates a device, reports whether it is still valid, and reconnects.
 */
namespace Z1Connect
{

    public interface Z1DeviceFinder
    {

        Z1Device FindDevice();

        bool DeviceValid();

        bool Reconnect();

    }

}
