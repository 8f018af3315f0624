using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using Z1Connect;
using Z1FirmwareUpgrade;

namespace Z1DeviceLibrary.Tests
{
    public class MessageHandlerJobTests
    {
        private Z1StandIn device = new Z1StandIn { PluggedIn = true };
        private Z1MessageHandler messages;

        public MessageHandlerJobTests()
        {
            // As Z1UpgradeHandler joins them, with the device set where discovery would set it.
            Z1DeviceHandler handler = new Z1DeviceHandler(this.device, new RecordingListener());
            handler.Device = this.device.FindDevice();
            this.messages = new Z1MessageHandler(handler);
        }

        [Fact]
        public void SendDateSetsTheDeviceClockToNow()
        {
            this.device.Clock = new DateTime(2001, 2, 3, 4, 5, 6);

            Assert.True(this.messages.SendDate());
            DateTime clock;
            Assert.True(this.messages.GetDateTimeFromDevice(out clock));

            Assert.InRange((DateTime.Now - clock).TotalSeconds, -1, 2);
        }

        [Fact]
        public void CountsTheRecordsAndGivesMinusOneWhenTheDeviceIsPulledOut()
        {
            for (int i = 0; i < 300; i++)
            {
                this.device.Records.Add(new byte[16]);
            }
            Assert.Equal(300, this.messages.getNumberRecordsFromZ1());

            this.device.PluggedIn = false;
            Assert.Equal(-1, this.messages.getNumberRecordsFromZ1());
        }

        [Fact]
        public async Task WriteToFileLeavesOnlyTheRecordsJustRead()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "saved.zdb");
            // The file starts with 48 zero bytes, three records' worth. It equals the single
            // 16-byte record afterwards only if WriteToFile truncates rather than overwriting in
            // place.
            File.WriteAllBytes(file, new byte[48]);
            byte[] record = { 10, 3, 1, 2, 3, 4, 5, 6, 12, 10, 26, 22, 53, 9, 8, 7 };
            this.device.Records.Add(record);

            Assert.True(this.messages.checkOkToGetRecordsFromZ1());
            Assert.True(this.messages.getRecordsFromZ1());
            Assert.True(await this.messages.WriteToFile(file));

            Assert.Equal(record, File.ReadAllBytes(file));
        }

        [Fact]
        public void ResetDBClearsTheDeviceRecords()
        {
            this.device.Records.Add(new byte[16]);

            Assert.True(this.messages.ResetDB());

            Assert.Empty(this.device.Records);
        }
    }
}
