using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PCLStorage;

namespace Z1FirmwareUpgrade.Util
{
    class BinToHex
    {

        /// <summary>
        /// Builds an Intel hex type 04 record, which sets the upper 16 address bits for the data
        /// lines that follow. Example: 0x0001 gives ":020000040001F9", because 02+00+00+04+00+01 =
        /// 07 and 0x100 - 07 = F9.
        /// </summary>
        private static string GenerateExtendedAddressLine(ushort extendedAddress)
        {
            //EX: :020000040000FA
            // ":" length 00 00 04 extendedAddress Checksum
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(":");
            List<byte> list = new List<byte>();
            list.Add(0x02);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x04);
            list.Add((byte)((extendedAddress >> 8) & 0xFF));
            list.Add((byte)((extendedAddress) & 0xFF));
            byte checksum = CalculateChecksum(list.ToArray());
            list.Add(checksum);
            foreach (byte value in list)
            {
                stringBuilder.AppendFormat("{0:X2}", value);
            }
            return stringBuilder.ToString();
        }
        //final data line of .hex file
        private static string GenerateEndOfFile()
        {
            return ":00000001FF";
        }
        //Generates a hex data line with length and startindex
        private static string GenerateHexDataLine(byte[] data, int startInArray, ushort address, byte length)
        {
            //EX: :20C08000F02056414F5F41534952444F4E4F5F43432056455253494F4E203D2 ...
            //":"	Start code
            //"20"	Byte count
            //"C080"	Address
            //"00"	Record type
            //"F02056……024544F533D32"	Data
            //"C8"	Checksum
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(":");
            List<byte> list = new List<byte>();
            // Only the low 16 address bits go on a data line. Higher bits must come from a
            // preceding extended address line.
            list.Add(length);
            list.Add((byte)((address >> 8) & 0xFF));
            list.Add((byte)((address) & 0xFF));
            list.Add(0x00);
            // data must hold startInArray + length bytes. Since length is a byte, one line carries
            // at most 255 data bytes.
            for (int i = startInArray; i < (startInArray + length); i++)
            {
                list.Add(data[i]);
            }
            byte checksum = CalculateChecksum(list.ToArray());
            list.Add(checksum);
            foreach (byte value in list)
            {
                stringBuilder.AppendFormat("{0:X2}", value);
            }
            return stringBuilder.ToString();
        }
        //Intel Hex Spec: The sum of all bytes on the line added to the checksum should equal 0x00 
        private static byte CalculateChecksum(byte[] data)
        {
            byte checksum = 0x00;
            for (int i = 0; i < data.Length; i++)
            {
                checksum += data[i];
            }
            // Inverting and adding one gives the two's complement, so the line's bytes plus the
            // checksum sum to 0 mod 256.
            checksum ^= 0xFF;
            checksum += 0x01;
            checksum = (byte)(checksum % 256);
            return checksum;
        }
    }
}
