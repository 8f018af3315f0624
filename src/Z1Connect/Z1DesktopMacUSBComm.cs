/*
 * Talks to a HID device over HidSharp. Initialize opens the stream that IsValid, SendMessage and
 * WriteRead then use, so it must run first. SendMessage pads a request to the device's output
 * report size and hands it to WriteRead, which writes it and reads back one input report.
 * Reconnect swaps in a new device and reopens the stream.
 */
using System;
using Z1Connect;

using HidSharp;

namespace Z1Connect
{
    public class Z1DesktopMacUSBComm : Z1Comm
    {

        private const int HID_BUF_SIZE = 64;

        private HidDevice device;
        private HidStream stream;

        public Z1DesktopMacUSBComm(HidDevice device)
        {
            this.device = device;
        }

        public bool Initialize()
        {
            // TryOpen sets stream only on success; on false, stream is left unusable for later
            // calls.
            return device.TryOpen(out stream);
        }

        public bool IsValid()
        {
            return stream.CanWrite;
        }

        public bool SendMessage(byte[] msg, out byte[] retMsg)
        {

            // Unused tail bytes stay zero, so a 3-byte msg with a 65-byte report length is sent as
            // 3 bytes plus 62 zeros.
            byte[] deviceMsg = new byte[device.MaxOutputReportLength];
            for (int i = 0; i < msg.Length; i++)
            {
                deviceMsg[i] = msg[i]; 
            }


            // Any failure in the write or read is turned into false with a null retMsg instead of
            // an exception.
            try
            {
                retMsg = WriteRead(deviceMsg);
                return true;
            }
            catch
            {
                retMsg = null;
                return false;
            }
        }

        public byte[] WriteRead(byte[] msg)
        {
            stream.Write(msg, 0, msg.Length);
            byte[] resultFromDevice = new byte[device.MaxInputReportLength];

            // Read returns the byte count actually received, so if it returns 10 the result is
            // trimmed to those 10 bytes.
            byte[] result = new byte[stream.Read(resultFromDevice)];
            Array.Copy(resultFromDevice, result, result.Length);
            return result;
        }

        public bool Reconnect(object o)
        {
            device = o as HidDevice;
            return Initialize();
        }
    }
}
