/*
 * Locates one USB HID device by fixed vendor and product IDs and builds a Z1Device around a
 * Z1DesktopMacUSBComm for it. FindDevice keeps that comm in currentComm, and Reconnect later
 * reuses it, so FindDevice must have returned a device before Reconnect is called. IsSupported
 * asks libc's uname for the kernel name and accepts only Darwin.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Z1Connect;

using HidSharp;

namespace Z1Connect
{
    public class Z1DesktopMacUSBDeviceFinder : Z1DeviceFinder
    {

        #region Constants
        public const UInt16 VALVIVO_VENDOR_ID = 0x2954;
        public const UInt16 VALVIVO_Z1CPAP_PRODUCT_ID = 0x0100;
        #endregion

        HidDeviceLoader deviceLoader;
        /// <summary>
        /// Set only by FindDevice; Reconnect dereferences it.
        /// </summary>
        Z1DesktopMacUSBComm currentComm;

        public Z1DesktopMacUSBDeviceFinder()
        {
            deviceLoader = new HidDeviceLoader();
        }

        [DllImport("libc")]
        private static extern int uname(IntPtr buf);

        public Z1Device FindDevice()
        {
            // Returns null when no matching device is attached.
            HidDevice device = deviceLoader.GetDeviceOrDefault(VALVIVO_VENDOR_ID, VALVIVO_Z1CPAP_PRODUCT_ID);

            if (device == null)
            {
                return null;
            }

            currentComm = new Z1DesktopMacUSBComm(device);

            return new Z1Device(this, currentComm);
        }

        public bool DeviceValid()
        {
            // Only checks that a matching device is present, without opening it.
            HidDevice device = deviceLoader.GetDeviceOrDefault(VALVIVO_VENDOR_ID, VALVIVO_Z1CPAP_PRODUCT_ID);
            return device != null;
        }

        public bool Reconnect()
        {
            HidDevice device;

            // Polls without delay and blocks the caller until the device shows up again.
            do
            {
                device = deviceLoader.GetDeviceOrDefault(VALVIVO_VENDOR_ID, VALVIVO_Z1CPAP_PRODUCT_ID);
            } while (device == null);


            return currentComm.Reconnect(device);
        }

        public static bool IsSupported()
        {
            IntPtr buf = IntPtr.Zero;
            try
            {
                // Oversized buffer for the utsname struct, whose first field is the
                // null-terminated sysname, so reading a string from the buffer start yields that
                // name.
                buf = Marshal.AllocHGlobal(8192);
                // This is a hacktastic way of getting sysname from uname ()
                if (uname(buf) == 0)
                {
                    string os = Marshal.PtrToStringAnsi(buf);
                    if (os == "Darwin")
                        return true;
                }
            }
            catch
            {
            }
            finally
            {
                if (buf != IntPtr.Zero)
                    Marshal.FreeHGlobal(buf);
            }
            return false;
        }
    }
}
