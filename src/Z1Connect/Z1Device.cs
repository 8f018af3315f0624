/*
 * Builds framed command messages for a device and sends them over a Z1Comm link. Each frame starts
 * with a command code and a byte holding the total frame length, and ends with a checksum byte.
 * SendMessage fills in that checksum before handing the frame to the link; the command methods
 * only set the leading bytes. Replies come back as raw arrays, and only the record-count query
 * parses one.
 */
using System.Linq;

namespace Z1Connect
{
    public class Z1Device
    {
        private Z1Comm comm;

        public Z1DeviceFinder DeviceFinder { get; set; }

        public Z1Device(Z1DeviceFinder deviceFinder, Z1Comm comm)
        {
            this.comm = comm;
            this.DeviceFinder = deviceFinder;
        }

        public bool Initialize()
        {
            return this.comm.Initialize();
        }

        public bool SendMessage(byte[] msg, out byte[] retMsg)
        {
            // Overwrites the caller's last byte with a checksum that makes all bytes sum to 0
            // modulo 256: for {0x99, 3, _} the sum 0x9C gives checksum 0x64, and 0x99 + 0x03 +
            // 0x64 = 0x100. An empty array throws when its last index is written.
            byte checkSum = 0;
            //Make checksum
            for (int i = 0; i < (msg.Length - 1); i++)
            {
                checkSum = (byte)(checkSum - msg[i]);
            }
            //Set checksum
            msg[msg.Length - 1] = checkSum;

            if (this.comm.IsValid())
            {
                return this.comm.SendMessage(msg, out retMsg);
            }
            // When the link reports invalid, nothing is sent and the caller gets a one-byte reply
            // with false.
            retMsg = new byte[1];
            return false;
        }

        public bool Z1_EventsUpload_GetNumberOfRecords(out int tNumOfRecords)
        {
            byte[] bTx = new byte[3];

            bTx[0] = Z1Connect.Z1Messages.MSG_FirmwareUpgrade_NumberOfRecords;
            bTx[1] = 3;

            byte[] bRx;

            bool sent = this.SendMessage(bTx, out bRx);
            // A reply shorter than five bytes, including the one-byte array returned for an
            // invalid link, yields a count of 0 and false.
            if (bRx == null || bRx.Length < 5)
            {
                tNumOfRecords = 0;
                return false;
            }
            // Bytes 3 and 4 form a big-endian count, e.g. 0x01 and 0x2C give 300; the count is set
            // even when the send reported failure, and that failure is still returned.
            tNumOfRecords = ((bRx[3] << 8) + bRx[4]);
            return sent;
        }

        public bool Z1_EventsUpload_Start(System.DateTime tDT, out byte[] tRetMessage)
        {
            byte[] bTx = new byte[9];

            bTx[0] = Z1Connect.Z1Messages.MSG_EventsUpload_Start;
            bTx[1] = 9;

            // Only the last three digits of the year are sent, e.g. 2024 becomes 24; a remainder
            // above 255 makes Convert.ToByte throw OverflowException. Byte 8 is left for the
            // checksum.
            bTx[2] = System.Convert.ToByte(tDT.Year % 1000);
            bTx[3] = System.Convert.ToByte(tDT.Month);
            bTx[4] = System.Convert.ToByte(tDT.Day);
            bTx[5] = System.Convert.ToByte(tDT.Hour);
            bTx[6] = System.Convert.ToByte(tDT.Minute);
            bTx[7] = System.Convert.ToByte(tDT.Second);

            return this.SendMessage(bTx, out tRetMessage);
        }

        public bool Z1_EventsUpload_Next(out byte[] tRetMessage)
        {
            byte[] bTx = new byte[3];

            bTx[0] = Z1Connect.Z1Messages.MSG_EventsUpload_Next;
            bTx[1] = 3;

            return this.SendMessage(bTx, out tRetMessage);
        }


        public bool Z1_EventDownload_Start()
        {
            byte[] bTx = new byte[3];

            bTx[0] = Z1Connect.Z1Messages.MSG_EventsDownload_Start;
            bTx[1] = 3;

            byte[] bRx;

            // The reply is discarded; only the send result is returned.
            if (!this.SendMessage(bTx, out bRx))
            {
                return false;
            }

            return true;
        }

        public bool Z1_EventDownload_NextRecord(byte[] tRecdata)
        {
            // The frame is code, length, payload, checksum, so a 4-byte record gives a 7-byte
            // frame with the payload in bytes 2 to 5 and the checksum in byte 6. Payloads over 252
            // bytes push the length past 255 and Convert.ToByte throws.
            byte[] bTx = new byte[tRecdata.Count() + 3];
            bTx[0] = Z1Connect.Z1Messages.MSG_EventsDownload_Next;
            bTx[1] = System.Convert.ToByte(tRecdata.Count() + 3);

            byte[] bRx;

            for (int i = 0; i < tRecdata.Count(); i++)
            {
                bTx[2 + i] = tRecdata[i];
            }

            if (!this.SendMessage(bTx, out bRx))
            {
                return false;
            }

            return true;
        }

        public bool Z1_EventDownload_Done()
        {
            byte[] bTx = new byte[3];

            bTx[0] = Z1Connect.Z1Messages.MSG_EventsDownload_Done;
            bTx[1] = 3;

            byte[] bRx;

            // As with the start message, only success matters.
            if (!this.SendMessage(bTx, out bRx))
            {
                return false;
            }

            return true;
        }

    }
}
