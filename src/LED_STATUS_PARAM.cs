/*
 * Pairs a device display name with an LED status, which defaults to AVLED_STATUS_DEVICE_READY.
 */
using Controllayer.GraphManagerParam;

namespace Controllayer
{
    public class LED_STATUS_PARAM
    {
        public string strDeviceDisplayName = string.Empty;
        public AVLED_STATUS eLEDStatus = AVLED_STATUS.AVLED_STATUS_DEVICE_READY;
    }
}
