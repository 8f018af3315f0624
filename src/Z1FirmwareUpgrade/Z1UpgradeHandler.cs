/*
 * Drives a device firmware upgrade and wraps it with a save and restore of the device database,
 * reporting progress and status through the device handler's listener. A caller builds it, calls
 * Initialize to look for the device, can call SaveDb, which stores the created file's path in
 * dbFile, and then calls StartUpgrade. StartUpgrade asks the device to begin, builds the image and
 * its version bytes through HexToBin, waits for the flash erase and starts UpgradeTask in the
 * background. UpgradeTask sends the image in 32-byte packets, asks the device to verify, waits for
 * it to come back, resets its database, calls RestoreDb with dbFile and compares the device
 * version with the image's.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Z1Connect;
using Z1FirmwareUpgrade.Util;
using PCLStorage;

namespace Z1FirmwareUpgrade
{
    public class Z1UpgradeHandler
    {
        private Z1DeviceHandler deviceHandler;
        private AppImage upgradeImage;
        /// <summary>
        /// Milliseconds to wait after the start command before the first packet is sent.
        /// </summary>
        private const Int16 FlashEraseDelayTime = 3000;

        /// <summary>
        /// Four version bytes of the new image, filled by HexToBin in StartUpgrade and compared
        /// byte by byte with the device's reply once the upgrade ends.
        /// </summary>
        private byte[] z1Version;


        private Z1MessageHandler MessageHandler { get; set; }

        private Version z1MinVersion = new Version("2.1.0.4");
        private string dbFolderPath;

        /// <summary>
        /// The message handler is built on the same device handler, so both use one device and one
        /// listener.
        /// </summary>
        public Z1UpgradeHandler(Z1DeviceFinder deviceFinder, Z1Connect.Listener.Z1DeviceEventListener listener)
        {
            this.deviceHandler = new Z1DeviceHandler(deviceFinder, listener);
            MessageHandler = new Z1MessageHandler(deviceHandler);
        }

        public void Initialize()
        {
            this.deviceHandler.FindDevice();
        }

        public Z1Device GetDevice()
        {
            return deviceHandler.Device;
        }


        public bool DeviceConnected()
        {
            return deviceHandler.DeviceConnected();
        }
        public bool SendDate()
        {
            return MessageHandler.SendDate();
        }

        /// <summary>
        /// Returns true as soon as the background task has started, not when the upgrade finishes;
        /// the outcome only reaches the listener. The Wait below blocks the calling thread for four
        /// seconds. Returns false if the device refuses the start command or no image is built.
        /// </summary>
        public async Task<bool> StartUpgrade()
        {
            Task.Delay(4000).Wait(); //wait for backlight of device to stop red flashing
            if (this.MessageHandler.StartFirmwareUpgrade())
            {
                // z1Version has to be set here before UpgradeTask compares against it.
                this.upgradeImage = HexToBin.CreateAppImageFromDataClass(out this.z1Version);
                await Task.Delay(FlashEraseDelayTime);
                if (this.upgradeImage != null)
                {
                    // The task runs on the thread pool and is not awaited, so the caller never
                    // sees its result.
                    new Task(UpgradeTask).Start();
                    return true;
                }
            }
            return false;
        }

        async private void UpgradeTask()
        {
            // Turned off for the whole upgrade and set back to true only at the end of the
            // last-packet branch, not on the early failure breaks.
            deviceHandler.Reconnect = false;
            int index;

            // index only moves forward at the bottom of the loop, so a continue after a Nak sends
            // the same packet again.
            for (index = 0; index < upgradeImage.appDataForUpgrade.Length;)
            {
                // With >=, a remaining block of exactly 32 bytes is also sent as the last packet.
                // For a 100-byte image the packets start at 0, 32 and 64, then 96 sends 4 bytes;
                // for 96 bytes the one at 64 is the last. An empty image sends nothing.
                if ((index + 32) >= upgradeImage.appDataForUpgrade.Length)
                {
                    byte[] end = new byte[upgradeImage.appDataForUpgrade.Length - index];
                    Array.Copy(upgradeImage.appDataForUpgrade, index, end, 0, end.Length);
                    byte[] ackEnd;
                    if (!this.MessageHandler.SendUpgradePacket(index, end, out ackEnd))
                    {
                        deviceHandler.Listener.OnUpdateProgress(0);
                        deviceHandler.Listener.OnStatusUpdate("Failed: Power Cycle Z1 and Try Again!");
                        this.MessageHandler.ResetDevice();
                        break;
                    }
                    // A Nak for the last packet resends it, because index is unchanged.
                    if (ackEnd[0] == Z1Messages.MSG_Nak)
                        continue;
                    /* verify */
                    deviceHandler.Listener.OnStatusUpdate("Verifying Program.");
                    await Task.Delay(4000);
                    byte[] ackOutVerify;
                    if (!this.MessageHandler.Z1FirmwareUpgradeComplete(out ackOutVerify))
                    {
                        deviceHandler.Listener.OnUpdateProgress(0);
                        deviceHandler.Listener.OnStatusUpdate("Verify Message Failed: Power Cycle Z1 and Try Again!");
                        this.MessageHandler.ResetDevice();
                        break;
                    }
                    deviceHandler.Listener.OnUpdateProgress(0);
                    // An Ack whose third byte asks for the next packet counts as a failed verify,
                    // and so does a Nak; any other reply goes on to programming.
                    if (ackOutVerify[0] == Z1Messages.MSG_Ack && ackOutVerify[2] == Z1Messages.MSG_FirmwareUpgrade_NextPacket)
                    {
                        deviceHandler.Listener.OnStatusUpdate("Verify Failed-Bad RC: Power Cycle Z1 and Try Again!");
                        this.MessageHandler.ResetDevice();
                        break;
                    }
                    else if (ackOutVerify[0] == Z1Messages.MSG_Nak)
                    {
                        deviceHandler.Listener.OnUpdateProgress(0);
                        deviceHandler.Listener.OnStatusUpdate("Verify Failed: Power Cycle Z1 and Try Again!");
                        this.MessageHandler.ResetDevice();
                        break;
                    }

                    deviceHandler.Listener.OnUpdateProgress(0);
                    await Task.Delay(1000);

                    deviceHandler.Listener.OnStatusUpdate("Programming the Device.");

                    // Each pass waits about six seconds and adds 3 percent, ending when the device
                    // is valid again or per reaches 100. After 33 passes per is 99; the 34th makes
                    // 102 and stops without reporting it.
                    bool pgflag = true;
                    int per = 0;
                    while (pgflag)
                    {
                        await Task.Delay(1000);
                        per = per + 3;
                        if (per >= 100) { pgflag = false; }
                        else { deviceHandler.Listener.OnUpdateProgress(per); }
                        Task.Delay(5000).Wait();
                        if (deviceHandler.Device.DeviceFinder.DeviceValid())
                        {
                            pgflag = false;
                        }
                    }
                    // The database reset and restore only run if the device answered again after
                    // programming.
                    if (deviceHandler.Device.DeviceFinder.DeviceValid())
                    {
                        deviceHandler.Device.DeviceFinder.Reconnect();
                        await Task.Delay(1000);
                        this.MessageHandler.ResetDB();
                        // Runs six times (j from 0 to 5), adding 18 percent over about six
                        // seconds.
                        for (int j = 0; j <= 5; j++)
                        {
                            await Task.Delay(1000);
                            per = per + 3;
                            deviceHandler.Listener.OnUpdateProgress(per);
                        }

                        // Polls up to eleven times one second apart and stops early once the
                        // device is valid.
                        for (int k = 0; k <= 10; k++)
                        {
                            if (deviceHandler.Device.DeviceFinder.DeviceValid())
                                break;
                            await Task.Delay(1000);
                            per = per + 3;
                            deviceHandler.Listener.OnUpdateProgress(per);
                        }
                        if (deviceHandler.Device.DeviceFinder.DeviceValid())
                        {
                            // per is not capped, so the reported value can pass 100.
                            per = per + 15;
                            deviceHandler.Listener.OnUpdateProgress(per);
                            // dbFile comes from SaveDb; if SaveDb never ran it is null and
                            // RestoreDb reports that there is no db file. The failure messages
                            // come from RestoreDb.
                            if (await RestoreDb(dbFile))
                            {
                                deviceHandler.Listener.OnStatusUpdate("Upgrade Completed Successfully!");
                            }
                        }
                        else
                        {
                            deviceHandler.Listener.OnUpdateProgress(0);
                            deviceHandler.Listener.OnStatusUpdate("Failed(device not connected in db reset): Power Cycle Z1 and Try Again!");
                            this.MessageHandler.ResetDevice();
                        }
                    }
                    else
                    {
                        deviceHandler.Listener.OnUpdateProgress(0);
                        deviceHandler.Listener.OnStatusUpdate("Failed(device not connected after programming): Power Cycle Z1 and Try Again!");
                        this.MessageHandler.ResetDevice();

                    }
                    // Reached after both success and failure of the steps above, so the version is
                    // read in every case that got this far.
                    deviceHandler.Device.DeviceFinder.Reconnect();
                    byte[] checkver;
                    // The upgrade counts as matching only if all four bytes equal z1Version.
                    if (!(this.MessageHandler.GetFirmwareVersion(out checkver)))
                    {
                        deviceHandler.Listener.OnUpdateProgress(0);
                        deviceHandler.Listener.OnStatusUpdate("Failed(version error): Power Cycle Z1 and Try Again!");
                    }
                    else if ((this.z1Version[0] != checkver[0]) || (this.z1Version[1] != checkver[1]) || (this.z1Version[2] != checkver[2]) || (this.z1Version[3] != checkver[3]))
                    {
                        deviceHandler.Listener.OnUpdateProgress(0);
                        deviceHandler.Listener.OnStatusUpdate("Failed: Version Mismatch!");
                    }


                    deviceHandler.Reconnect = true;
                    deviceHandler.Listener.OnUpdateProgress(0);

                    // Leaves the packet loop after the last packet, whatever the outcome.
                    break;
                }
                else
                {
                    byte[] data = new byte[32];
                    Array.Copy(upgradeImage.appDataForUpgrade, index, data, 0, data.Length);
                    byte[] ackOut ;
                    if (!this.MessageHandler.SendUpgradePacket(index, data, out ackOut))
                    {
                        deviceHandler.Listener.OnUpdateProgress(0);
                        deviceHandler.Listener.OnStatusUpdate("Download Failed: Power Cycle Z1 and Try Again");
                        this.MessageHandler.ResetDevice();
                        break;
                    }

                    if (ackOut[0] == Z1Messages.MSG_Nak)
                        continue;
                    // Percent is taken from the offset before this packet, e.g. index 3200 of 6400
                    // gives 50.
                    int percentComplete = (int)((double)index / upgradeImage.appDataForUpgrade.Length * 100);
                    deviceHandler.Listener.OnUpdateProgress( percentComplete);

                    deviceHandler.Listener.OnStatusUpdate("Writing address: " + index.ToString());
                }
                // Step equals the 32-byte packet size used above.
                index += 32;
            }

        }
        //
        //STEP 1 - SAVE DATABASE FROM DEVICE TO FILE
        //
        public async Task<bool> SaveDb(String tFilePath)
        {
            deviceHandler.Listener.OnUpdateProgress(0);
            // Folder of the saved database.
            dbFolderPath = tFilePath;
            IFolder folder = await FileSystem.Current.GetFolderFromPathAsync(tFilePath);
            // Name built from local time to the second; ReplaceExisting overwrites a file created
            // in the same second.
            string name = "NitelogData_" + DateTime.Now.ToString("MM-dd-yyyy-HH.mm.ss") + ".zdb";
            IFile file = await folder.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting);
            // dbFile is set before the device is asked for records, so it holds this path even
            // when the steps below fail.
            dbFile = file.Path;
            // Permission check, record download and file write run in that order, each only if the
            // previous one succeeded; progress goes 33, 66, then back to 0 on success.
            if (this.MessageHandler.checkOkToGetRecordsFromZ1())
            {
                deviceHandler.Listener.OnUpdateProgress(33);
                if (this.MessageHandler.getRecordsFromZ1())
                {
                    deviceHandler.Listener.OnUpdateProgress(66);
                    if (await this.MessageHandler.WriteToFile(dbFile))
                    {
                        this.deviceHandler.Listener.OnUpdateProgress(0);
                        return true;
                    }
                }
            }
            return false;
        }
        //
        //STEP 2 - RESTORE DATABASE FROM FILE TO DEVICE
        //
        public async Task<bool> RestoreDb(String filePath)
        {
            // A null path fails at once with its own status message.
            if (filePath != null)
            {
                deviceHandler.Listener.OnUpdateProgress(0);
                // File contents are loaded into the message handler first, then the device
                // database is reset, then the loaded records are sent; each failure gives a
                // distinct status.
                if (await this.MessageHandler.ReadfromFile(filePath))
                {
                    deviceHandler.Listener.OnUpdateProgress(33);
                    // These Wait calls block the running thread five seconds each instead of
                    // yielding.
                    Task.Delay(5000).Wait();
                    deviceHandler.Listener.OnUpdateProgress(66);

                    if (this.MessageHandler.ResetDB())
                    {
                        Task.Delay(5000).Wait();
                        if (this.MessageHandler.transferDbToZ1())
                        {
                            deviceHandler.Listener.OnUpdateProgress(0);
                            return true;
                        }
                        else
                        {
                            deviceHandler.Listener.OnStatusUpdate("Failed(couldn't upload to device): Power Cycle Z1 and Try Again!");
                            return false;
                        }
                    }
                    else
                    {
                        deviceHandler.Listener.OnStatusUpdate("Failed(couldn't reset DB): Power Cycle Z1 and Try Again!");
                        return false;
                    }
                }
                else
                {
                    deviceHandler.Listener.OnStatusUpdate("Failed(couldn't read from file): Power Cycle Z1 and Try Again!");
                    return false;
                }
            }
            else
            {
                deviceHandler.Listener.OnStatusUpdate("Failed(no db file): Please try again");
                return false;
            }
        }
        /// <summary>
        /// Builds a Version from the device's four bytes and compares it with z1MinVersion; equal
        /// counts as high enough.
        /// </summary>
        public bool checkVersion()
        {
            byte[] Ver;
            this.MessageHandler.GetFirmwareVersion(out Ver);
            if (getVersion(Ver).CompareTo(z1MinVersion) < 0)
            {
                return false;
            }
            return true;

        }
        private Version getVersion(byte[] version)
        {
            // Bytes 2, 1, 0, 4 give the text 2.1.0.4.
            String v = version[0].ToString() + "." + version[1].ToString() + "." + version[2].ToString() + "." + version[3].ToString();
            return new Version(v);
        }

        /// <summary>
        /// Path of the last database file from SaveDb, used by UpgradeTask when it calls RestoreDb.
        /// </summary>
        public String dbFile;
    }
}
