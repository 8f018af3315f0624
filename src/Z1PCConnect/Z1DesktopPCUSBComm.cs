/*
 * Adapts a ZETAHIDControl to Z1Comm using fixed 64-byte requests. Initialize and IsValid both just
 * report the control's Connected flag. SendMessage pads the request and passes it through
 * WriteRead, and Reconnect swaps in another control.
 */
using Z1Connect;
using ZETAHID;

namespace Z1PCConnect
{
    public class Z1DesktopPCUSBComm : Z1Comm
    {

        private const int HID_BUF_SIZE = 64;

        private ZETAHIDControl hid;

        public Z1DesktopPCUSBComm(ZETAHIDControl hid)
        {
            this.hid = hid;
        }

        public bool Initialize()
        {
            return hid.Connected;
        }

        public bool IsValid()
        {
            return hid.Connected;
        }

        public bool SendMessage(byte[] msg, out byte[] retMsg)
        {

            // Requests are zero-padded to 64 bytes, so a 5-byte msg goes out as 5 bytes plus 59
            // zeros.
            byte[] deviceMsg = new byte[HID_BUF_SIZE];
            for (int i = 0; i < msg.Length; i++)
            {
                deviceMsg[i] = msg[i];
            }


            // Exceptions from the exchange become false with a null retMsg.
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
            return hid.WriteRead(msg);
        }

        public bool Reconnect(object o)
        {
            // A non-ZETAHIDControl argument leaves hid null.
            hid = o as ZETAHIDControl;
            return Initialize();
        }
    }
}
