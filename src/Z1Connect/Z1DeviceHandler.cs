/*
 * Watches on background tasks for a device to appear and disappear, reporting each change to the
 * listener. FindDevice starts the connect watcher. Once a device is found it is initialized, the
 * listener is told, and a disconnect watcher starts. On loss, that watcher clears Device and
 * restarts the connect watcher, so the two alternate indefinitely.
 */
using System.Threading.Tasks;
using Z1Connect.Listener;

namespace Z1Connect
{
    public class Z1DeviceHandler
    {

        private Z1DeviceFinder deviceFinder;

        public bool Reconnect { get; set; }

        public Z1DeviceEventListener Listener { get; set; }

        public Z1Device Device { get; set; }

        public Z1DeviceHandler(Z1DeviceFinder deviceFinder, Z1DeviceEventListener listener)
        {
            this.deviceFinder = deviceFinder;
            Listener = listener;
            Reconnect = true;
        }

        public void FindDevice()
        {

            Task.Factory.StartNew(() => ListenConnect());
        }

        public bool DeviceConnected()
        {
            return this.deviceFinder.DeviceValid();
        }

        private void ListenConnect()
        {

            //Start handling device discovery
            while (this.Device == null)
            {
                // Polls the finder without delay until it returns a non-null device.
                Device = this.deviceFinder.FindDevice();
            }

            Device.Initialize();
            Listener.OnDeviceConnected();

            Task.Factory.StartNew(() => ListenDisconnect());
        }

        private void ListenDisconnect()
        {

            //Start handling device disconnect
            var listen = true;
            while (listen)
            {
                // Exits only when the device is invalid and Reconnect is true; while Reconnect is
                // false the loop keeps spinning.
                if (!this.deviceFinder.DeviceValid() && this.Reconnect)
                {
                    listen = false;
                }
            }
            // Clearing Device lets the next connect watcher's loop search again.
            this.Device = null;

            Listener.OnDeviceDisconnected();

            Task.Factory.StartNew(() => ListenConnect());
        }

    }

}
