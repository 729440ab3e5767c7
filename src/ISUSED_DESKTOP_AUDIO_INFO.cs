/*
 * Pairs a device display name with a used flag that starts false.
 */
namespace Controllayer
{
    public class ISUSED_DESKTOP_AUDIO_INFO
    {
        public string strDeviceDisplayName = string.Empty;
        public bool bUsed = false;
    }
}
