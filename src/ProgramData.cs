using Z1_DatabaseHandler;
using Z1FirmwareUpgrade.Util;

public class ProgramData
{
    // A blank placeholder image, version 2.1.0.4: a release build puts the real firmware here.
    public string pVersion = "2.1.0.4";
    public byte[] tVers = { 2, 1, 0, 4 };
    public int configAddress = 0;
    /// <summary>
    /// 3 * 32 + 16 = 112 bytes, sent as three 32-byte packets and then a 16-byte final one.
    /// </summary>
    public byte[] appDataForUpgrade = new byte[3 * 32 + 16];
    public byte[] appDataForHex = null;
    public byte[] configData = null;
}
