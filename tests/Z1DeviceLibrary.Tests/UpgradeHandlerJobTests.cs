using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Z1Connect;

namespace Z1DeviceLibrary.Tests
{
    [Collection("Z1")]
    public class UpgradeHandlerJobTests
    {
        private Z1Fixture z1;

        public UpgradeHandlerJobTests(Z1Fixture z1)
        {
            this.z1 = z1;
        }

        /// <summary>
        /// Builds a 16-byte record with type first, number second and the number again at byte 13,
        /// so records stay distinct. Z1DatabaseTests shows bytes 8 to 13 holding the date and time,
        /// which makes byte 13 the second.
        /// </summary>
        private static byte[] Record(byte type, byte number)
        {
            return new byte[] { type, number, 1, 2, 3, 4, 5, 6, 12, 10, 26, 22, 53, number, 0, 0 };
        }

        [Fact]
        public void ConnectsTellsOfDisconnectAndConnectsAgain()
        {
            // Connects is read first because earlier tests may already have moved it past 1. The
            // later check that Disconnects equals 1 assumes no other test unplugs the device.
            int connects = this.z1.Listener.Connects;
            Assert.True(this.z1.Handler.DeviceConnected());
            Assert.NotNull(this.z1.Handler.GetDevice());

            this.z1.Device.PluggedIn = false;
            // Only the PluggedIn flag changes, and the handler's own loop has to notice it. The
            // test therefore polls for up to 10 seconds instead of checking at once.
            Assert.True(SpinWait.SpinUntil(() => this.z1.Listener.Disconnects == 1, 10000));
            Assert.False(this.z1.Handler.DeviceConnected());
            Assert.Null(this.z1.Handler.GetDevice());

            this.z1.Device.PluggedIn = true;
            Assert.True(SpinWait.SpinUntil(() => this.z1.Listener.Connects == connects + 1, 10000));
            Assert.True(this.z1.Handler.DeviceConnected());
            Assert.NotNull(this.z1.Handler.GetDevice());
        }

        [Fact]
        public void CheckVersionIsFalseBelow2104()
        {
            this.z1.Device.FirmwareVersion = new byte[] { 2, 1, 0, 3 };
            Assert.False(this.z1.Handler.checkVersion());
            this.z1.Device.FirmwareVersion = new byte[] { 2, 1, 0, 4 };
            Assert.True(this.z1.Handler.checkVersion());
            this.z1.Device.FirmwareVersion = new byte[] { 3, 0, 0, 0 };
            Assert.True(this.z1.Handler.checkVersion());
        }

        [Fact]
        public async Task SaveDbWritesTheDeviceRecordsToTheFileDbFileNames()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            this.z1.Device.Records = new[] { Record(10, 0), Record(11, 1), Record(100, 2) }.ToList();
            // Progress is cleared so that only this save's reports are compared below.
            this.z1.Listener.Progress.Clear();

            Assert.True(await this.z1.Handler.SaveDb(folder));

            Assert.Equal(folder, Path.GetDirectoryName(this.z1.Handler.dbFile));
            // The name is NitelogData_, then two two-digit fields, a four-digit year and a dotted
            // time, with the .zdb extension.
            Assert.Matches(@"^NitelogData_\d\d-\d\d-\d{4}-\d\d\.\d\d\.\d\d\.zdb$", Path.GetFileName(this.z1.Handler.dbFile));
            // The file must be the device records laid end to end in order, with no header.
            Assert.Equal(this.z1.Device.Records.SelectMany(r => r), File.ReadAllBytes(this.z1.Handler.dbFile));
            // With three records the reports are 0, 33 and 66, which is i * 100 / 3 truncated for
            // i = 0, 1, 2, followed by a final 0.
            Assert.Equal(new[] { 0, 33, 66, 0 }, this.z1.Listener.Progress);
        }

        [Fact]
        public async Task RestoreDbReplacesTheDeviceRecordsWithTheFiles()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "saved.zdb");
            File.WriteAllBytes(file, Record(9, 0).Concat(Record(12, 1)).ToArray());
            this.z1.Device.Records = new[] { Record(10, 5) }.ToList();

            Assert.True(await this.z1.Handler.RestoreDb(file));
            Assert.Equal(new[] { Record(9, 0), Record(12, 1) }, this.z1.Device.Records);

            // A null path and a missing file each fail with their own status. Statuses.Last()
            // reads the latest status, since the queue keeps everything earlier.
            Assert.False(await this.z1.Handler.RestoreDb(null));
            Assert.Equal("Failed(no db file): Please try again", this.z1.Listener.Statuses.Last());
            Assert.False(await this.z1.Handler.RestoreDb(file + ".missing"));
            Assert.Equal("Failed(couldn't read from file): Power Cycle Z1 and Try Again!", this.z1.Listener.Statuses.Last());
        }

        private void WaitForStatus(string status)
        {
            // The limit is 120 seconds because the whole image goes over one packet at a time.
            Assert.True(SpinWait.SpinUntil(() => this.z1.Listener.Statuses.Contains(status), 120000));
            Thread.Sleep(1000); // the upgrade's last steps follow the status
        }

        [Fact]
        public async Task StartUpgradeWritesTheImageRestoresTheRecordsAndChecksTheVersion()
        {
            byte[][] saved = { Record(10, 0), Record(11, 1) };
            this.z1.Device.Records = saved.ToList();
            this.z1.Device.FirmwareVersion = new byte[] { 2, 1, 0, 4 };
            // The upgrade puts back the records that SaveDb wrote, so they are saved first and
            // checked again at the end.
            Assert.True(await this.z1.Handler.SaveDb(Directory.CreateTempSubdirectory().FullName));
            this.z1.Listener.Statuses.Clear();
            this.z1.Device.RejectPacketAt = 32;

            Assert.True(await this.z1.Handler.StartUpgrade());
            this.WaitForStatus("Upgrade Completed Successfully!");

            Assert.DoesNotContain(this.z1.Listener.Statuses, s => s.StartsWith("Failed"));
            byte[] image = new ProgramData().appDataForUpgrade;
            // Matching the count as well means nothing was written past the image's addresses.
            Assert.Equal(image.Length, this.z1.Device.Flash.Count);
            Assert.Equal(image, Enumerable.Range(0, image.Length).Select(a => this.z1.Device.Flash[a]));
            Assert.Equal(saved, this.z1.Device.Records);

            this.z1.Device.FirmwareVersion = new byte[] { 2, 1, 0, 3 };
            this.z1.Device.RejectPacketAt = 96;
            Assert.True(await this.z1.Handler.StartUpgrade());
            this.WaitForStatus("Failed: Version Mismatch!");
            Assert.Equal(image, Enumerable.Range(0, image.Length).Select(a => this.z1.Device.Flash[a]));
        }
    }
}
