/*
 * Builds command frames for a Z1 device, sends them through the device handler's SendMessage or
 * Z1_Events* calls, and decodes fixed byte positions from the replies. Most frames put a command
 * ID at byte 0 and a length at byte 1. Firmware packets add a 24-bit address and are wrapped in a
 * further upgrade frame. The shared DB instance carries event records between the device and a
 * file: getRecordsFromZ1 or ReadfromFile fill it, and WriteToFile and transferDbToZ1 read it, so
 * one of the fillers must run first for the others to have device or file data.
 */
using System;
using System.Threading.Tasks;



namespace Z1FirmwareUpgrade
{
    public class Z1MessageHandler
    {

        /// <summary>
        /// Handler whose Device performs every send; the constructor sets it once and this class
        /// never checks it for null.
        /// </summary>
        private Z1Connect.Z1DeviceHandler deviceHandler;
        
        /// <summary>
        /// Record list shared by the upload, file and download methods; it starts with the one
        /// header record that the Z1_Database constructor adds.
        /// </summary>
        private Z1_DatabaseHandler.Z1_Database DB = new Z1_DatabaseHandler.Z1_Database();

        public Z1MessageHandler(Z1Connect.Z1DeviceHandler handler)
        {
            this.deviceHandler = handler;
        }

        public bool GetDateTimeFromDevice(out DateTime dateTime)
        {
            // Three-byte request: command, length, and a byte left zero.
            byte[] sendData = new byte[3];
            dateTime = new DateTime();

            sendData[0] = (byte)Z1.Z1MessageID.CMD_GET_DATE_TIME;
            sendData[1] = (byte)Z1.Z1MessageID.SIZEOF_MSG_BASE;

            byte[] recieveArray;
            if (deviceHandler.Device.SendMessage(sendData, out recieveArray))
            {
                try
                {
                    // Reply bytes 2 to 7 hold years since 2000, month, day, hour, minute and
                    // second, so bytes 24,3,15,13,45,30 give 2024-03-15 13:45:30.
                    dateTime = new DateTime(2000 + recieveArray[2], recieveArray[3], recieveArray[4], recieveArray[5], recieveArray[6], recieveArray[7]);
                }
                catch
                {
                    // Out-of-range fields or a reply shorter than eight bytes land here, yet the
                    // method still returns true, so true means the exchange succeeded and callers
                    // then see DateTime.MinValue.
                    dateTime = new DateTime();
                }
                return true;
            }
            else
            {
                dateTime = new DateTime();
                return false;
            }
        }

        public bool SendDate()
        {
            DateTime dateTime = DateTime.Now;
            
            // Nine-byte frame whose length byte is 9; byte 8 stays zero.
            byte[] sendArray = new byte[9];

            sendArray[0] = (byte)Z1.Z1MessageID.CMD_SET_DATE_TIME;
            sendArray[1] = 9;
            // Two-digit year: 2024 % 1000 gives 24, the same 2000-based year that
            // GetDateTimeFromDevice reads back.
            sendArray[2] = Convert.ToByte(dateTime.Year%1000);
            sendArray[3] = Convert.ToByte(dateTime.Month);
            sendArray[4] = Convert.ToByte(dateTime.Day);
            sendArray[5] = Convert.ToByte(dateTime.Hour);
            sendArray[6] = Convert.ToByte(dateTime.Minute);
            sendArray[7] = Convert.ToByte(dateTime.Second);
            
            byte[] ba;
            return deviceHandler.Device.SendMessage(sendArray, out ba);
        }

        #region asbtractcopy
        public bool StartFirmwareUpgrade()
        {
            byte[] sendArray = new byte[3];
            sendArray[0] = (byte)Z1.Z1MessageID.CMD_START_FIRMWARE_UPDATE;
            sendArray[1] = (byte)Z1.Z1MessageID.SIZEOF_MSG_BASE;
            byte[] recieveArray;
            
            return deviceHandler.Device.SendMessage(sendArray, out recieveArray);
        }

        /// <summary>
        /// Prefixes the data with a 24-bit big-endian address and hands it to
        /// Z1FirmwareUpgradeSendPacket, which adds the command header; bits above 24 are dropped,
        /// so 0x012345 becomes 01 23 45.
        /// </summary>
        public bool SendUpgradePacket(int address, byte[] data, out byte[] tRetMessage)
        {
            byte[] sendArray = new byte[3 + data.Length];
            int index = 0;
            sendArray[index++] = (byte)(address >> 16 & 0x00FF); // MSB byte
            sendArray[index++] = (byte)(address >> 8 & 0x00FF);
            sendArray[index++] = (byte)(address & 0x00FF);
            // Then copy data
            Array.Copy(data, 0, sendArray, index, data.Length);

            return Z1FirmwareUpgradeSendPacket(sendArray, out tRetMessage);
        }

        /// <summary>
        /// Starts an event upload from the earliest possible timestamp and returns true only if the
        /// start call succeeds and reply byte 3 is nonzero.
        /// </summary>
        public bool checkOkToGetRecordsFromZ1()
        {
            bool retval = false;
            byte[] retBuffer;

            DateTime timestamp = new DateTime(1, 1, 1);
            if (deviceHandler.Device.Z1_EventsUpload_Start(timestamp, out retBuffer) == false)
            {
                retval = false;
            }
            else
            {
                if (Convert.ToBoolean(retBuffer[3]) == false)
                {
                    retval = false;
                }
                else
                {
                    retval = true;
                }
            }

            return retval;
        }

        public int getNumberRecordsFromZ1()
        {
            int retval = 0;

            // -1 marks a failed query, distinct from a device that reports zero records.
            if (false == deviceHandler.Device.Z1_EventsUpload_GetNumberOfRecords(out retval))
                retval = -1;

            return retval;

        }

        public bool getRecordsFromZ1()
        {
            // Init resets the record counter but also inserts a header record, which the Clear
            // below removes so DB holds only device records.
            DB.Init();
            bool contblock = true;
            byte[] ret;
            DB.Entries.Clear();

            while (contblock == true)
            {
                // A failed read returns at once, leaving the records gathered so far in DB.
                if (deviceHandler.Device.Z1_EventsUpload_Next(out ret) == false)
                {
                    return false;
                }
                else
                {
                    // Reply byte 3 is the more-records flag; zero ends the loop without adding a
                    // record.
                    contblock = Convert.ToBoolean(ret[3]);
                    if (contblock == true)
                    {
                        Z1_DatabaseHandler.Z1_DatabaseRecord dbr = new Z1_DatabaseHandler.Z1_DatabaseRecord();
                        dbr.Type = (Z1_DatabaseHandler.Z1_DatabaseRecordTypes)ret[4];
                        dbr.Number = ret[5];
                        // Reply bytes 6 to 19 fill the 14 data bytes, so each reply with the flag
                        // set must be at least 20 bytes long.
                        for (int i = 0; i<14; i++)
                        {
                            dbr.DataByte[i] = ret[6 + i];
                        }

                        // AddRecord clears the type's top bit before storing the record.
                        DB.AddRecord(dbr);
                    }

                }

            }

            return true;
        }

        public async Task<bool> WriteToFile(string tFilePath)
        {
            bool retval = false;

            try
            {
                var file = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(tFilePath).ConfigureAwait(false);

                // open the file
                using (var stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).ConfigureAwait(false))
                {
                    // Truncates the old contents so a shorter database leaves no stale trailing
                    // records.
                    stream.SetLength(0);
                    var writerF = new System.IO.BinaryWriter(stream);

                    // Each record is written as type, number and 14 data bytes, the 16-byte
                    // RecordSize layout that ReadfromFile expects.
                    foreach (Z1_DatabaseHandler.Z1_DatabaseRecord rec in DB.Entries)
                    {
                        writerF.Write(Convert.ToByte(rec.Type));
                        writerF.Write(rec.Number);
                        writerF.Write(rec.DataByte);
                        writerF.Flush();
                    }

                    writerF.Dispose();
                }

                retval = true;
            }
            catch (Exception ex)
            {
                // Any exception from opening or writing is reported as false; records written
                // before it stay in the file.
                retval = false;
            }
             
            return retval;
        }

        public async Task<bool> ReadfromFile(string tFilePath)
        {
            bool retval = false;

            try
            {


                var file = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(tFilePath).ConfigureAwait(false);

                // open the file
                using (var stream = await file.OpenAsync(PCLStorage.FileAccess.Read).ConfigureAwait(false))
                {
                    var reader = new System.IO.BinaryReader(stream);
                    byte[] buffer = new byte[Z1_DatabaseHandler.Z1_DatabaseRecord.RecordSize];
                    // Clears the entries but not the database's record counter.
                    DB.Entries.Clear();

                    int numRead = reader.Read(buffer, 0, Z1_DatabaseHandler.Z1_DatabaseRecord.RecordSize);
                    // Reading stops at the first short read, so a trailing partial record under 16
                    // bytes is ignored.
                    while (numRead == Z1_DatabaseHandler.Z1_DatabaseRecord.RecordSize)
                    {

                        Z1_DatabaseHandler.Z1_DatabaseRecord dbr = new Z1_DatabaseHandler.Z1_DatabaseRecord();
                        dbr.Type = (Z1_DatabaseHandler.Z1_DatabaseRecordTypes)(buffer[0]);
                        dbr.Number = buffer[1];
                        for (int d = 0; d < 14; d++)
                        {
                            dbr.DataByte[d] = buffer[d + 2];
                        }
                        DB.AddRecord(dbr);
                        numRead = reader.Read(buffer, 0, Z1_DatabaseHandler.Z1_DatabaseRecord.RecordSize);
                    }

                    reader.Dispose();
                }
                retval = true;
            }
            catch (Exception Ex)
            {
                // On failure DB keeps whatever records were read before the exception.
                retval = false;
            }

            return retval;
        }

        public bool transferDbToZ1()
        {

            if (false == deviceHandler.Device.Z1_EventDownload_Start())
            {
                return false;
            }
            else
            {
                // Wait() blocks the calling thread for the whole delay.
                Task.Delay(4000).Wait(); // we need this delay here to give the Z1 time to prepare the db for receiving..
                foreach (Z1_DatabaseHandler.Z1_DatabaseRecord rec in DB.Entries)
                {
                    byte[] tRecArray;
                    // Same 16-byte layout as the file format.
                    DB.RecordToByteArray(rec, out tRecArray);

                    // Stops at the first rejected record without calling Z1_EventDownload_Done.
                    if (false == deviceHandler.Device.Z1_EventDownload_NextRecord(tRecArray))
                    {
                        return false;
                    }
                }

                if (false == deviceHandler.Device.Z1_EventDownload_Done())
                {
                    return false;
                }

                return true;

            }

        }
        #endregion

        /// <summary>
        /// Wraps tData after a command byte and a length byte equal to tData.Length plus
        /// SIZEOF_MSG_BASE; the payload starts at index 2, so the last byte of the tData.Length + 3
        /// buffer stays zero.
        /// </summary>
        private bool Z1FirmwareUpgradeSendPacket(byte[] tData, out byte[] tRetMessage)
        {
            // messages must be minimum 3 bytes long

            byte[] sendArray = new byte[tData.Length + 3]; // allocate the right length
            int index = 0;

            sendArray[index++] = (byte)Z1.Z1MessageID.CMD_Z1_FIRMWARE_UPGRADE;
            // The cast keeps only the low 8 bits, so lengths above 255 wrap.
            sendArray[index++] = (byte)(tData.Length + Z1.Z1MessageID.SIZEOF_MSG_BASE);

            for (int i = 0; i <= tData.Length - 1; i++)
            {
                sendArray[index++] = tData[i];
            }
        
            return deviceHandler.Device.SendMessage(sendArray, out tRetMessage);
        }

        public bool Z1FirmwareUpgradeComplete(out byte[] tRetMessage)
        {
            byte[] sendArray = new byte[3];
            sendArray[0] = (byte)Z1.Z1MessageID.CMD_Z1_FIRMWARE_UPGRADE_COMPLETE;
            sendArray[1] = (byte)Z1.Z1MessageID.SIZEOF_MSG_BASE;

            return deviceHandler.Device.SendMessage(sendArray, out tRetMessage);
        }

        /// <summary>
        /// Copies reply bytes 3 to 6 into tVal; if the send fails, tVal stays four zero bytes.
        /// </summary>
        public bool GetFirmwareVersion(out byte[] tVal)
        {
            bool retval = false;
            byte[] sendArray = new byte[3];

            tVal = new byte[4];
            sendArray[0] = (byte)Z1.Z1MessageID.CMD_GET_PRODUCT_VERSION;
            sendArray[1] = (byte)Z1.Z1MessageID.SIZEOF_MSG_BASE;

            byte[] recieveArray;
            if (deviceHandler.Device.SendMessage(sendArray, out recieveArray))
            {
                tVal[0] = recieveArray[3];
                tVal[1] = recieveArray[4];
                tVal[2] = recieveArray[5];
                tVal[3] = recieveArray[6];

                retval = true;
            }
            else
            {
                retval = false;
            }
            return retval;
        }


        public bool ResetDevice()
        {

            byte[] sendArray = new byte[3];
            sendArray[0] = (byte)Z1.Z1MessageID.CMD_RESET_DEVICE;
            sendArray[1] = (byte)Z1.Z1MessageID.SIZEOF_MSG_BASE;
            byte[] recieveArray;


            // The send result is discarded, so callers always get true.
            deviceHandler.Device.SendMessage(sendArray, out recieveArray);
            return true;
        }

        public bool ResetDB()
        {
            // Unlike the other requests, this buffer is sized by SIZEOF_MSG_BASE rather than a
            // fixed 3.
            byte[] buffer = new byte[(int)Z1.Z1MessageID.SIZEOF_MSG_BASE];
            buffer[0] = (byte)Z1.Z1MessageID.CMD_Z1_RESET_EVENT_DATABASE;
            buffer[1] = (byte)Z1.Z1MessageID.SIZEOF_MSG_BASE;

            byte[] recieveArray;
            return deviceHandler.Device.SendMessage(buffer, out recieveArray);
        }
    }
}
