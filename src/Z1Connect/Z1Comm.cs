/*
 * Transport a device uses to check its link and exchange byte messages.
 */
namespace Z1Connect
{

    public interface Z1Comm
    {
        bool Initialize();

        bool IsValid();

        bool SendMessage(byte[] msg, out byte[] retMsg);

        byte[] WriteRead(byte[] msg);

        bool Reconnect(object o);

    }

}
