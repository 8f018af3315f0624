// Replacement for ZETAHID's ZETAHIDControl, which no registry serves: only the members the Z1 library
// calls, written from how it calls them, reaching a real USB HID device by handing on to HidSharp.
using System;
using HidSharp;

namespace ZETAHID
{
    public class ZETAHIDControl
    {
        private int reportLength;
        private HidStream stream;

        public ZETAHIDControl(int reportLength)
        {
            this.reportLength = reportLength;
        }

        public bool Connected
        {
            get { return this.stream != null; }
        }

        public void Connect(ushort vendorId, ushort productId)
        {
            if (this.stream != null)
            {
                this.stream.Dispose();
                this.stream = null;
            }
            HidDevice device = DeviceList.Local.GetHidDeviceOrNull(vendorId, productId);
            if (device != null)
            {
                device.TryOpen(out this.stream);
            }
        }

        public byte[] WriteRead(byte[] report)
        {
            // The reports carry no report id: HidSharp's report-id byte 0 goes before each.
            byte[] output = new byte[this.reportLength + 1];
            Array.Copy(report, 0, output, 1, Math.Min(report.Length, this.reportLength));
            this.stream.Write(output);

            byte[] input = new byte[this.reportLength + 1];
            int count = this.stream.Read(input);
            byte[] answer = new byte[Math.Max(count - 1, 0)];
            Array.Copy(input, 1, answer, 0, answer.Length);
            return answer;
        }
    }
}
