// The caller's part: creates a finder and a listener and hands both to Z1UpgradeHandler.
// It plugs in the stand-in Z1; with a real Z1, pass new Z1DesktopMacUSBDeviceFinder() (macOS, Linux)
// or new Z1PCConnect.Z1DesktopPCUSBDeviceFinder() (Windows) instead.
using System;
using System.Threading;
using Z1Connect;
using Z1Connect.Listener;
using Z1FirmwareUpgrade;

namespace Z1Example
{
    class PrintingListener : Z1DeviceEventListener
    {
        public ManualResetEventSlim Connected = new ManualResetEventSlim();
        public ManualResetEventSlim Finished = new ManualResetEventSlim();

        public void OnDeviceConnected()
        {
            Console.WriteLine("OnDeviceConnected");
            this.Connected.Set();
        }

        public void OnDeviceDisconnected()
        {
            Console.WriteLine("OnDeviceDisconnected");
        }

        public void OnUpdateProgress(int progress)
        {
            Console.WriteLine("OnUpdateProgress: " + progress);
        }

        public void OnStatusUpdate(string status)
        {
            Console.WriteLine("OnStatusUpdate: " + status);
            // Only this exact success text or a status starting with "Failed" releases Main; any
            // other final wording leaves it blocked at the last wait.
            if (status == "Upgrade Completed Successfully!" || status.StartsWith("Failed"))
            {
                this.Finished.Set();
            }
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            Z1StandIn device = new Z1StandIn();
            device.FirmwareVersion = new byte[] { 2, 1, 0, 4 };
            for (byte i = 0; i < 3; i++)
            {
                // The three records differ only in bytes 1 and 13, which hold the index 0, 1 or 2.
                device.Records.Add(new byte[] { 10, i, 0, 0, 0, 0, 0, 0, 12, 10, 26, 22, 0, i, 0, 0 });
            }
            device.PluggedIn = true;

            PrintingListener listener = new PrintingListener();
            Z1UpgradeHandler handler = new Z1UpgradeHandler(device, listener);
            handler.Initialize();
            // If OnDeviceConnected never fires, Main hangs here.
            listener.Connected.Wait();

            Console.WriteLine("SendDate: " + handler.SendDate());
            Console.WriteLine("checkVersion: " + handler.checkVersion());
            // Needs a command-line argument; dbFile is read after Result returns, because
            // concatenation runs left to right.
            Console.WriteLine("SaveDb: " + handler.SaveDb(args[0]).Result + ", dbFile: " + handler.dbFile);
            Console.WriteLine("StartUpgrade: " + handler.StartUpgrade().Result);
            listener.Finished.Wait();
        }
    }
}
