using Z1_DatabaseHandler;
using Z1FirmwareUpgrade.Util;

public class ProgramData
{
    public string pVersion = null;
    public byte[] tVers = null;
    public int configAddress = 0;
    public byte[] appDataForUpgrade = null;
    public byte[] appDataForHex = null;
    public byte[] configData = null;
}
