/*
 * Callbacks through which device connect, disconnect, progress and status changes are reported.
 */
namespace Z1Connect.Listener
{

    public interface Z1DeviceEventListener
    {

        void OnDeviceConnected();

        void OnDeviceDisconnected();

        void OnUpdateProgress(int progress);

        void OnStatusUpdate(string status);

    }

}
