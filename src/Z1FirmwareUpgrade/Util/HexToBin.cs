/*
 * Builds AppImage objects for a firmware upgrade. ParseDataStruct works through static fields that
 * every call shares: it clears the two byte lists, sets the word size, filler and configuration
 * bytes for the PIC24 layout, and scales the application addresses into byte offsets. It then
 * wraps the list contents and configuration bytes in a new AppImage, and returns null if any step
 * throws. CreateAppImageFromDataClass instead copies the fields of a new ProgramData, and
 * GetFileImage returns an image whose fields are unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PCLStorage;

namespace Z1FirmwareUpgrade.Util
{
    class HexToBin
    {
        private const double VERSION = 1.0;
        
        /// <summary>
        /// These fields are static, so values from one ParseDataStruct call stay until the next
        /// call overwrites them, and calls running at the same time would share them.
        /// </summary>
        static int numWords;
        static int configWordStartAddress;
        static int configWordStopAddress;
        static long DEST_FILE_SIZE = 0;
        static long ACTUAL_DEST_FILE_SIZE = 0;
        static long APP_OFFSET = 0;
        static long ACTUAL_APP_OFFSET = 0;
        static long ACTUAL_APP_STOP = 0;
        static long APP_STOP = 0;
        const byte TYPE_DATA = 0;
        const byte TYPE_EOF = 1;
        const byte TYPE_SETEXT = 2;
        const byte TYPE_OTHER = 3;
        const byte TYPE_UPPER_ADDRESS = 4;
        static bool useFiller = true;
        static string hexPath = "";
        static string picType = "";
        static byte upperAddress = 0;
		static int wordSize = 1;
        static bool keepBoot = true;
        static byte[] filler;
        static List<byte> file_data = new List<byte>();
        static List<byte> actualFileBuffer = new List<byte>();

        static byte[] configBytes;

        /// <summary>
        /// Returns an image with every array null and configAddress zero; nothing is parsed.
        /// </summary>
        public static AppImage GetFileImage()
        {
            return new AppImage();
        }

        /// <summary>
        /// The start and stop values are program-memory addresses, and programMemoryWordCount and
        /// configWords count words. keepDataBeforeStartOfApp is only stored in keepBoot.
        /// </summary>
        public static AppImage ParseDataStruct(long appStartAddress, long appStopAddress,
            int programMemoryWordCount, int configStartAddress, int configWords, bool keepDataBeforeStartOfApp = false)
        {
            AppImage appImagePtr = new AppImage();
                        
            // The lists are static, so without this clearing they would carry bytes from the
            // previous call into the new image.
            file_data.Clear();
            actualFileBuffer.Clear();

            ErrorCodes retVal;

            try
            {
                // Because picType is fixed to "24" here, only the "24" case of the switch runs,
                // and the later if always takes its first branch.
                picType = "24";   // for PIC24 for this version of hex to bin.
                ACTUAL_APP_OFFSET = appStartAddress;
                ACTUAL_APP_STOP = appStopAddress;
                numWords = programMemoryWordCount;
                useFiller = true;
                keepBoot = keepDataBeforeStartOfApp;
                // For example, a configStartAddress of 0x2AF0 gives 0x55E0.
                configWordStartAddress = configStartAddress * 2; // multiply by 2 because of 24 bit words
                configWordStopAddress = (configStartAddress + (configWords * 2)) * 2;

                switch (picType)
                {
                    case "12":
                        filler = new byte[2] { 0x00, 0x28 };
                        wordSize = 2;
                        break;
                    case "16":
                        filler = new byte[2] { 0x01, 0x00 };
                        wordSize = 2;
                        break;
                    case "18":
                        filler = new byte[2] { 0xFF, 0x00 };
                        wordSize = 2;
                        break;
                    // wordSize 4 makes each program word take four bytes, which the configuration
                    // fill below relies on.
                    case "24":
                        filler = new byte[4] { 0x00, 0x00, 0xfe, 0x00 };
                        wordSize = 4;
                        break;
                    case "30":
                        filler = new byte[4] { 0x00, 0x00, 0xfe, 0x00 };
                        wordSize = 4;
                        break;
                    case "33":
                        filler = new byte[4] { 0x00, 0x00, 0xfe, 0x00 };
                        wordSize = 4;
                        break;
                    case "18j":
                        filler = new byte[4] { 0x00, 0x00, 0xfe, 0x00 };
                        wordSize = 4;
                        break;
                }

                // The loop writes four bytes per step, so it stays in bounds only while the length
                // is a multiple of four, as it is with wordSize 4. For example, configWords 3
                // gives 12 bytes: FF FF 00 00 repeated three times.
                configBytes = new byte[configWords * wordSize];
                for (int i = 0; i < configBytes.Length; i += 4)
                {
                    configBytes[i] = 0xff;
                    configBytes[i + 1] = 0xff;
                    configBytes[i + 2] = 0;
                    configBytes[i + 3] = 0;
                }

                // For example, 0x15800 words at four bytes each gives 0x56000 bytes.
                ACTUAL_DEST_FILE_SIZE = wordSize * numWords;

                if (picType == "33" || picType == "30" || picType == "24" || picType == "18j")
                {
                    DEST_FILE_SIZE = ACTUAL_DEST_FILE_SIZE;
                    // Integer scaling by 3/2: a start of 0x1000 becomes byte offset 0x1800, and an
                    // odd address such as 0x1001 rounds down to 0x1801.
                    APP_OFFSET = ACTUAL_APP_OFFSET * 3 / 2;
                    APP_STOP = ACTUAL_APP_STOP * 3 / 2;
                }
                else
                {
                    DEST_FILE_SIZE = ACTUAL_DEST_FILE_SIZE;
                    APP_OFFSET = ACTUAL_APP_OFFSET;
                    APP_STOP = ACTUAL_APP_STOP;
                }

                retVal = ErrorCodes.EXITGOOD;


                if (retVal == ErrorCodes.EXITGOOD)
                {
                    byte[] all_hex_data = actualFileBuffer.ToArray();
                    // The upgrade data is everything from APP_OFFSET to the end of the buffer. If
                    // the offset exceeds the buffer length, the size is negative, the allocation
                    // throws, and the catch returns null.
                    byte[] appOnlyHexData = new byte[all_hex_data.Length - APP_OFFSET];
                    Array.Copy(all_hex_data, (int)APP_OFFSET, appOnlyHexData, 0, appOnlyHexData.Length);
                  
                    // The whole file_data list becomes the hex data, the trimmed bytes become the
                    // upgrade data, and the already doubled configWordStartAddress becomes
                    // configAddress.
                    appImagePtr = new AppImage(file_data.ToArray(), appOnlyHexData, configBytes, configWordStartAddress);
                }
            }
            catch (Exception ex)
            {
                // The exception is dropped, so the caller gets only a null image and no error
                // code.
                appImagePtr = null;
            }
            return appImagePtr;
        }

        /// <summary>
        /// tVers and the array fields are the references held by a freshly made ProgramData. With
        /// that class as shown, appDataForHex and configData come back null, appDataForUpgrade is
        /// 112 zero bytes, and configAddress is 0.
        /// </summary>
        public static AppImage CreateAppImageFromDataClass (out byte[] tVers)
        {
            var appImage = new AppImage();
            var data = new ProgramData();

            tVers = data.tVers;
            appImage.appDataForHex = data.appDataForHex;
            appImage.appDataForUpgrade = data.appDataForUpgrade;
            appImage.configAddress = data.configAddress;
            appImage.configData = data.configData;

            return appImage;
        }

        static string CRLF = "\r\n";
    }
}
