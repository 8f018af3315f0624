/*
 * Holds one firmware image as byte arrays plus a configuration address. HexToBin builds it in one
 * of three ways: empty, by copying parsed buffers, or from ProgramData fields.
 */
using System;

namespace Z1FirmwareUpgrade.Util
{
    public class AppImage
    {
        public byte[] appDataForHex;
        public byte[] appDataForUpgrade;
        public int configAddress;
        public byte[] configData;

        public AppImage()
        {
        }
        
        /// <summary>
        /// Each array is copied into a new array of the same length, so later changes to the
        /// caller's buffers never reach the image. A null argument throws when its Length is read.
        /// </summary>
        public AppImage(byte [] applicationData, byte [] compressedAppData, byte [] configurationData, int configurationAddress)
        {
            appDataForHex = new byte[applicationData.Length];
            Array.Copy(applicationData, 0, appDataForHex, 0, applicationData.Length);
            configData = new byte[configurationData.Length];
            Array.Copy(configurationData, 0, configData, 0, configurationData.Length);
            appDataForUpgrade = new byte[compressedAppData.Length];
            Array.Copy(compressedAppData, 0, appDataForUpgrade, 0, appDataForUpgrade.Length);
            configAddress = configurationAddress;
        }
    }
}
