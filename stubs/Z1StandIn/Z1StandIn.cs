// Stand-in Z1: no Z1 is plugged into these machines, so this simulated one answers for the device.
// It is both the Z1DeviceFinder and the Z1Comm of one Z1 and answers each request from its own state,
// as ../shared/JOBS.md specifies. Its state is public for the caller that sets up a run; RejectPacketAt
// makes it reject the upgrade packet at that address once with NAK, as a Z1 does one that came in damaged.
using System;
using System.Collections.Generic;

namespace Z1Connect
{
    public class Z1StandIn : Z1DeviceFinder, Z1Comm
    {
        private const int REPORT_SIZE = 64;

        public volatile bool PluggedIn;
        public byte[] FirmwareVersion = new byte[4];
        public List<byte[]> Records = new List<byte[]>();
        public Dictionary<int, byte> Flash = new Dictionary<int, byte>();
        public int RejectPacketAt = -1;

        private TimeSpan clockOffset;
        private int uploadIndex;

        public DateTime Clock
        {
            get { return DateTime.Now + this.clockOffset; }
            set { this.clockOffset = value - DateTime.Now; }
        }

        public Z1Device FindDevice()
        {
            return this.PluggedIn ? new Z1Device(this, this) : null;
        }

        public bool DeviceValid()
        {
            return this.PluggedIn;
        }

        public bool Reconnect()
        {
            return this.PluggedIn;
        }

        public bool Initialize()
        {
            return this.PluggedIn;
        }

        public bool IsValid()
        {
            return this.PluggedIn;
        }

        public bool Reconnect(object o)
        {
            return this.PluggedIn;
        }

        public bool SendMessage(byte[] msg, out byte[] retMsg)
        {
            retMsg = this.WriteRead(msg);
            return true;
        }

        public byte[] WriteRead(byte[] msg)
        {
            byte[] reply = new byte[REPORT_SIZE];
            byte sum = 0;
            foreach (byte b in msg)
            {
                sum += b;
            }
            if (sum != 0)
            {
                reply[0] = Z1Messages.MSG_Nak;
                return reply;
            }

            byte command = msg[0];
            byte[] payload = new byte[msg[1] - 3];
            Array.Copy(msg, 2, payload, 0, payload.Length);
            byte[] data = new byte[0];
            switch (command)
            {
                case Z1Messages.MSG_UpdateDateTime:
                    this.Clock = new DateTime(2000 + payload[0], payload[1], payload[2], payload[3], payload[4], payload[5]);
                    break;
                case Z1Messages.MSG_GetDateTime:
                    DateTime now = this.Clock;
                    reply[0] = Z1Messages.MSG_Ack;
                    reply[1] = 8;
                    reply[2] = (byte)(now.Year - 2000);
                    reply[3] = (byte)now.Month;
                    reply[4] = (byte)now.Day;
                    reply[5] = (byte)now.Hour;
                    reply[6] = (byte)now.Minute;
                    reply[7] = (byte)now.Second;
                    return reply;
                case Z1Messages.MSG_GetFirmwareVersion:
                    data = this.FirmwareVersion;
                    break;
                case Z1Messages.MSG_FirmwareUpgrade_NumberOfRecords:
                    data = new byte[] { (byte)(this.Records.Count >> 8), (byte)this.Records.Count };
                    break;
                case Z1Messages.MSG_EventsUpload_Start:
                    this.uploadIndex = 0;
                    data = new byte[] { 1 };
                    break;
                case Z1Messages.MSG_EventsUpload_Next:
                    if (this.uploadIndex < this.Records.Count)
                    {
                        data = new byte[17];
                        data[0] = 1;
                        Array.Copy(this.Records[this.uploadIndex++], 0, data, 1, 16);
                    }
                    else
                    {
                        data = new byte[] { 0 };
                    }
                    break;
                case Z1Messages.MSG_EventsDownload_Start:
                case Z1Messages.MSG_ResetDatabase:
                    this.Records.Clear();
                    break;
                case Z1Messages.MSG_EventsDownload_Next:
                    this.Records.Add(payload);
                    break;
                case Z1Messages.MSG_FirmwareUpgrade_Start:
                    this.Flash.Clear();
                    break;
                case Z1Messages.MSG_FirmwareUpgrade_NextPacket:
                    int address = (payload[0] << 16) + (payload[1] << 8) + payload[2];
                    if (address == this.RejectPacketAt)
                    {
                        this.RejectPacketAt = -1;
                        reply[0] = Z1Messages.MSG_Nak;
                        return reply;
                    }
                    for (int i = 3; i < payload.Length; i++)
                    {
                        this.Flash[address + i - 3] = payload[i];
                    }
                    break;
            }
            reply[0] = Z1Messages.MSG_Ack;
            reply[1] = (byte)(3 + data.Length);
            reply[2] = command;
            Array.Copy(data, 0, reply, 3, data.Length);
            return reply;
        }
    }
}
