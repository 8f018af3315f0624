using System.Collections.Concurrent;
using System.Threading;
using Xunit;
using Z1Connect;
using Z1Connect.Listener;
using Z1FirmwareUpgrade;

namespace Z1DeviceLibrary.Tests
{
    public class RecordingListener : Z1DeviceEventListener
    {
        /// <summary>
        /// These are public fields so that tests can poll them directly with SpinWait while the
        /// handler's threads update them.
        /// </summary>
        public int Connects;
        public int Disconnects;
        public ConcurrentQueue<int> Progress = new ConcurrentQueue<int>();
        public ConcurrentQueue<string> Statuses = new ConcurrentQueue<string>();

        public void OnDeviceConnected()
        {
            Interlocked.Increment(ref this.Connects);
        }

        public void OnDeviceDisconnected()
        {
            Interlocked.Increment(ref this.Disconnects);
        }

        public void OnUpdateProgress(int progress)
        {
            this.Progress.Enqueue(progress);
        }

        public void OnStatusUpdate(string status)
        {
            this.Statuses.Enqueue(status);
        }
    }

    // One stand-in Z1 and one initialised Z1UpgradeHandler, shared: each handler's discovery loop spins for good.
    public class Z1Fixture
    {
        public Z1StandIn Device = new Z1StandIn { PluggedIn = true };
        public RecordingListener Listener = new RecordingListener();
        public Z1UpgradeHandler Handler;

        public Z1Fixture()
        {
            this.Handler = new Z1UpgradeHandler(this.Device, this.Listener);
            this.Handler.Initialize();
            // Waiting here lets every test start with the device connected and Connects at 1. The
            // limit is 10 seconds.
            Assert.True(SpinWait.SpinUntil(() => this.Listener.Connects == 1, 10000));
        }
    }

    [CollectionDefinition("Z1")]
    public class Z1Collection : ICollectionFixture<Z1Fixture>
    {
    }
}
