/*
 * Contract for opening a device route into an SDK proxy and closing it again.
 */
using ten_lira_sdk_cs;

namespace Intel.GALDETRO.Hardware.TR
{
    public interface ITRDeviceInterface
    {
        ITenLiraLibSDKProxy Open();
        void Close();
    }
}
