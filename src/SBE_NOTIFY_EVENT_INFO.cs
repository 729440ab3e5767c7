/*
 * Carries one device notification event: the event code, two int parameters, and an MP4 flag that
 * defaults to true.
 */
namespace Controllayer
{
    public class SBE_NOTIFY_EVENT_INFO
    {
        public string strDisplayName;
        public int nEvent;
        public int nwParam;
        public int nlParam;
        public bool bIsMP4 = true;
    }
}
